/*
 * Hosts a WPF editor over a background image, where pattern perimeters are confirmed point by
 * point and marks and paint layers are placed on the image. The constructor registers input
 * actions. Canvas change requests arrive as parameter objects and are routed by their runtime
 * type. Entering a tool sets CurrentState. ExitTool then picks the matching Finish method, which
 * builds an undoable operation on UndoRedoManager. The operation's callbacks (AddElementsAction,
 * RemoveElementsAction, ReplacePatternsAction, the notch actions) update Elements and the canvas
 * render descriptions, rebuild the hit-testing spatial grid and clear the cached element lookups.
 * Each editor mode keeps its own undo history. Input execution is blocked from Loaded until the
 * canvas raises its initial request.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Quaneren.CadShotVision.Composition;
using Quaneren.CadShotVision.Presentation.Actions;
using Quaneren.CadShotVision.Presentation.Helpers;
using Quaneren.CadShotVision.Presentation.Marking;
using Quaneren.CadShotVision.Presentation.Parameters;
using Quaneren.CadShotVision.Presentation.Perimeter;
using Quaneren.CadShotVision.Presentation.Perimeter.Notches;
using Quaneren.CadShotVision.Presentation.Perimeter.Points;
using Quaneren.CadShotVision.Presentation.Reports;
using Quaneren.CadShotVision.Presentation.States;
using Quaneren.CadShotVision.Presentation.Visuals;
using Quaneren.CadShotVision.Properties;
using Quaneren.CadShotVision.Tools.ColorPicking;
using Quaneren.CadShotVision.Tools.Corners;
using Quaneren.CadShotVision.Tools.Marks;
using Quaneren.CadShotVision.Tools.Notches;
using Quaneren.CadShotVision.Tools.Painting;
using Quaneren.CadShotVision.Tools.Points;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Notches;
using Quaneren.Core.Geometry;
using Quaneren.Core.Logging;
using Quaneren.Core.Mathematics;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.Imaging;
using Quaneren.Presentation.Core.Editors.Parameters;
using Quaneren.Presentation.Core.Editors.Visuals;
using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Actions;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Imaging;
using Quaneren.Presentation.Imaging.Actions;
using Quaneren.Presentation.Imaging.Actions.Reports;
using Quaneren.Presentation.Imaging.Extensions;
using Quaneren.Presentation.Imaging.States;
using Canvas = System.Windows.Controls.Canvas;
using Color = System.Windows.Media.Color;
using Point = System.Windows.Point;
using Rectangle2d = Quaneren.Core.Geometry.RectangularBounds;
using PointElement = Quaneren.CadShotVision.Presentation.Perimeter.Points.PerimeterPointElement;
using PointVisual = Quaneren.CadShotVision.Presentation.Perimeter.Points.PerimeterPointVisual;
using PatternElement = Quaneren.CadShotVision.Presentation.Perimeter.PatternElement;
using EmptyReport = Quaneren.CadShotVision.Presentation.Reports.EmptyReport;

namespace Quaneren.CadShotVision.Presentation
{
    /// <summary>
    /// Editor control whose template must supply the four named parts; OnApplyTemplate fetches each
    /// one and throws if a part is missing or is not of the requested type.
    /// </summary>
    [TemplatePart(Name = "PART_View", Type = typeof(Border))]
    [TemplatePart(Name = "PART_Canvas", Type = typeof(Quaneren.Presentation.Core.Rendering.Canvas))]
    [TemplatePart(Name = "PART_PaintSurface", Type = typeof(Canvas))]
    [TemplatePart(Name = "PART_Overlay", Type = typeof(Canvas))]
    public sealed class CadShotEditor : BackgroundImageEditor, ICadShotEditor
    {
        /// <summary>
        /// Maps a tool type to the state type that wraps it. EnterTool reflects over both: the
        /// state type needs a constructor taking exactly the tool type, and the tool needs one
        /// taking (editor type, Branch). A tool type missing from this map makes the indexer in
        /// EnterTool throw KeyNotFoundException.
        /// </summary>
        private static readonly Dictionary<Type, Type> ToolStateTypes;

        /// <summary>
        /// Handlers for canvas change requests, keyed by the exact runtime type of the parameter.
        /// Canvas_ChangesRequested indexes directly, so a parameter type not listed here (including
        /// a subclass of a listed one) throws KeyNotFoundException.
        /// </summary>
        private readonly Dictionary<Type, ParameterBuilder> _parameterBuilders;

        /// <summary>
        /// Non-null only while the spatial grid overlay is drawn; ToggleSpatialGridRendering and
        /// BuildSpatialGrid use this to decide whether to rebuild or remove the overlay.
        /// </summary>
        private SpatialGridVisual _spatialGridVisual;

        /// <summary>
        /// One history per mode, each created lazily by the UndoRedoManager getter, so switching
        /// Mode also switches which undo stack Undo and Redo act on.
        /// </summary>
        private Manager _elementSelectionUndoRedoManager;
        private Manager _perimeterConfirmationUndoRedoManager;

        /// <summary>
        /// Lazily built snapshots of Elements filtered by element type. They are not updated when
        /// Elements changes; they are set back to null by OnNotchesChanged, ResetPatternCollections
        /// and OnPaintChanged, and rebuilt on next read.
        /// </summary>
        private IReadOnlyDictionary<PatternElement, PatternVisual> _patterns;
        private IReadOnlyDictionary<PointElement, PointVisual> _pointVisuals;
        private IReadOnlyDictionary<NotchElement, NotchVisual> _notchVisuals;
        private IEnumerable<PaintLayer> _paintLayers;


        /// <summary>
        /// Fills the tool-to-state map once for all editors and points the default style key at
        /// this class, so the theme style that carries the template parts is applied.
        /// </summary>
        static CadShotEditor()
        {
            ToolStateTypes = new Dictionary<Type, Type>
                {
                    { typeof(ToggleCornersTool), typeof(ToggleCorners) },
                    { typeof(AddNotchesTool), typeof(States.AddNotches) },
                    { typeof(AddRemovePointsTool), typeof(States.AddRemovePoints) }
                };

            DefaultStyleKeyProperty.OverrideMetadata(typeof(CadShotEditor), new FrameworkPropertyMetadata(typeof(CadShotEditor)));
        }

        /// <summary>
        /// Builds the change-request routing table, registers every input action, and creates the
        /// element dictionary. The render thread cannot start here because template parts and view
        /// size are only known after OnApplyTemplate and Loaded.
        /// </summary>
        public CadShotEditor() : base(new Quaneren.Core.Plotting.ToolMap())
        {
            _parameterBuilders = new Dictionary<Type, ParameterBuilder>
                {
                    { typeof(AddBrushParameter), AddBrush },
                    { typeof(UpdateHitTestableElements), UpdateHitTestableElements },
                    { typeof(ChangeRenderingGroupsParameter), ChangeRenderingGroups },
                    { typeof(BuildSpatialGridVisualParameter), BuildSpatialGridVisual },
                    { typeof(RemoveSpatialGridVisualParameter), RemoveSpatialGridVisual }
                };

            // Each action receives this editor and is only instantiated here; from then on it is
            // reached through the input profile manager.
            foreach (var action in new Quaneren.Presentation.Imaging.Actions.Action[]
                {
                    new Zoom(this),
                    new ZoomIn(this),
                    new ZoomOut(this),
                    new EnablePanning(this),
                    new DisablePanning(this),
                    new Pan(this),
                    new ResizeElementSelectionMarquee(this),
                    new SelectElementsByMarquee(this),
                    new Undo(this),
                    new Redo(this),
                    new EnableZooming(this),
                    new DisableZooming(this),
                    new ZoomAll(this),
                    new ZoomSelected(this),
                    new DeselectAllElements(this),
                    new SelectElement(this),
                    new Quaneren.Presentation.Imaging.Actions.SelectMultipleElements(this),
                    new SelectAllElements(this),
                    new MoveElementUp(this),
                    new MoveElementDown(this),
                    new MoveElementLeft(this),
                    new MoveElementRight(this),
                    new MoveElementLeftFar(this),
                    new MoveElementRightFar(this),
                    new MoveElementUpFar(this),
                    new MoveElementDownFar(this),
                    new HoverOnVisual(this),
                    new RemoveMarks(this),
                    new RemovePerimeterElements(this),
                    new EnableStickyDrag(this),
                    new DisableStickyDrag(this),
                    new Actions.DragElements(this),
                    new Actions.DragNotches(this),
                    new CommitDraggedElements(this),
                    new MarkPatterns(this),
                    new MarkHoles(this),
                    new MarkBackground(this),
                    new PaintLine(this),
                    new PaintFreehand(this),
                    new PaintErase(this),
                    new ChangePointType(this),
                    new Actions.AddNotches(this),
                    new Actions.AddRemovePoints(this),
                    new Finish(this),
                    new PickColor(this)
                })
            {
                // An action may expose several input profiles (for example different key or mouse
                // combinations); each one is bound to the same Execute method.
                foreach (var profile in action.GetProfiles())
                {
                    InputEventManager.ProfileManager.AddProfile(profile, action.Execute);
                }
            }

            // Elements is the single source of truth for element-to-visual pairs; the cached
            // lookups, the spatial grid and the canvas render descriptions are all derived from
            // it.
            Elements = new CadShotVisualDictionary();

            // ImageEditor_Loaded unsubscribes itself only after it succeeds, so an early return
            // leaves it attached for a later Loaded.
            Loaded += ImageEditor_Loaded;
        }


        /// <summary>
        /// Set from PART_PaintSurface in OnApplyTemplate and cleared in ClearTemplateParts;
        /// FinishPainting renders this surface to a bitmap, so it must be non-null and laid out
        /// when painting finishes.
        /// </summary>
        public Canvas PaintSurface { get; private set; }


        /// <summary>
        /// The getter creates the history for the current mode on first use, seeded with a prime
        /// report; the setter replaces only the history of the current mode and leaves the other
        /// one untouched.
        /// </summary>
        public override Manager UndoRedoManager
        {
            get
            {
                return Mode == CadShotEditorMode.ElementSelection 
                        ? _elementSelectionUndoRedoManager ?? (_elementSelectionUndoRedoManager = new Manager(GetPrimeUndoReport()))
                        : _perimeterConfirmationUndoRedoManager ?? (_perimeterConfirmationUndoRedoManager = new Manager(GetPrimeUndoReport()));
            }
            set
            {
                if (Mode == CadShotEditorMode.ElementSelection)
                {
                    _elementSelectionUndoRedoManager = value;
                }
                else
                {
                    _perimeterConfirmationUndoRedoManager = value;
                }
            }
        }


        /// <summary>
        /// Snapshot of pattern elements and their visuals; reading it after Elements changed but
        /// before the cache is reset returns the earlier set.
        /// </summary>
        public IReadOnlyDictionary<PatternElement, PatternVisual> Patterns => _patterns ?? (_patterns = GetElements<PatternElement, PatternVisual>());

        public IReadOnlyDictionary<PointElement, PointVisual> PointVisuals => _pointVisuals ?? (_pointVisuals = GetElements<PointElement, PointVisual>());

        public IReadOnlyDictionary<NotchElement, NotchVisual> NotchVisuals => _notchVisuals ?? (_notchVisuals = GetElements<NotchElement, NotchVisual>());

        /// <summary>
        /// Only the layer keys are kept; the paint visuals themselves are reached through Elements.
        /// </summary>
        internal IEnumerable<PaintLayer> PaintLayers => _paintLayers ?? (_paintLayers = GetElements<PaintLayer, PaintVisual>().Keys);


        /// <summary>
        /// Builds a new dictionary of every element of type TKey with its visual cast to TValue.
        /// The cast goes through object so the generic conversion compiles; it throws
        /// InvalidCastException if a TKey element is stored with a visual of another type.
        /// </summary>
        private IReadOnlyDictionary<TKey, TValue> GetElements<TKey, TValue>() where TKey : CadShotElement where TValue : CadShotVisual
        {
            return Elements.Keys.OfType<TKey>().ToDictionary(e => e, e => (TValue)(object)Elements[e]);
        }


        /// <summary>
        /// Switching mode turns spatial-grid hit testing on only for PerimeterConfirmation, asks
        /// the canvas to refresh hit-testable flags and swap the old mode's rendering group for the
        /// new one, ends any active tool, and resets ElementsChanged. Because UndoRedoManager
        /// depends on this value, the active undo history changes as well.
        /// </summary>
        public CadShotEditorMode Mode
        {
            get { return _mode; }
            set
            {
                // Setting the same mode does nothing, so the tool in progress and ElementsChanged
                // are kept.
                if (_mode == value) return;

                // In PerimeterConfirmation, hit testing goes through the spatial grid built by
                // BuildSpatialGrid; in the other mode it does not.
                UseSpatialGridForHitTesting = value == CadShotEditorMode.PerimeterConfirmation;

                // The rendering group being removed is the current _mode, captured before the
                // field is assigned below; each mode's visuals are tagged with the mode value as
                // their rendering group, which ClearPerimeterElements also relies on.
                Canvas.RequestChanges(
                    new UpdateHitTestableElements(),
                    new ChangeRenderingGroupsParameter(new object[] { _mode }, new object[] { value }));

                (CurrentState as IToolState)?.CleanupTool();
                (CurrentState) = new None();

                // A new mode starts with no recorded changes; OnElementCollectionChanged and
                // OnPaintChanged set the flag again.
                ElementsChanged = false;
                _mode = value;
            }
        }
        /// <summary>
        /// Starts at the enum's default value, so the first assignment of that same value is
        /// ignored by the setter.
        /// </summary>
        private CadShotEditorMode _mode;


        public Action<PaintToolType> ActivatePaintTool { get; set; }


        /// <summary>
        /// Lazily filters the current keys; the sequence reflects Elements at the time it is
        /// enumerated.
        /// </summary>
        public IEnumerable<T> ElementsAs<T>() where T : Element => Elements.Keys.OfType<T>();

        /// <summary>
        /// Set by OnElementCollectionChanged and OnPaintChanged, cleared only when Mode changes.
        /// </summary>
        public bool ElementsChanged { get; private set; }


        /// <summary>
        /// Lets a tool release its resources before a new state replaces it; states that are not
        /// tool states are skipped.
        /// </summary>
        private void TryCleanupToolState()
        {
            (CurrentState as IToolState)?.CleanupTool();
        }

        /// <summary>
        /// A new tool may start only from navigation or from the empty state. For example,
        /// BeginMarking while a paint tool is active returns false, and the paint tool has to be
        /// exited first.
        /// </summary>
        private bool CanEnterTool()
        {
            return CurrentState is ViewerNavigation || CurrentState is None;
        }

        /// <summary>
        /// Records that the element set changed before the base class reacts to it.
        /// </summary>
        protected override void OnElementCollectionChanged(object elementChanges)
        {
            ElementsChanged = true;
            base.OnElementCollectionChanged(elementChanges);
        }

        /// <summary>
        /// Every operation gets an empty report regardless of type, changes or elements.
        /// </summary>
        public override OperationReport GetOperationReport(OperationReportType type, object elementChanges, IReadOnlyCollection<Element> elements)
        {
            return GetEmptyReport();
        }

        public MarkType? CurrentMarkType { get; set; }

        /// <summary>
        /// Pressing the same mark type again while marking ends the tool with cancel=true, which
        /// cleans it up and returns to None. Any other case records the type and tries
        /// BeginMarking; that call refuses to start while another tool state is active.
        /// </summary>
        public void ToggleMarking(MarkType type)
        {
            if (CurrentState is Presentation.States.Marking && CurrentMarkType == type)
            {
                FinishMarking(true);
            }
            else
            {
                CurrentMarkType = type;
                BeginMarking(type);
            }
        }


        public PaintToolType? CurrentPaintType { get; set; }


        /// <summary>
        /// With cleanupBackground false, only the old background render descriptions are taken off
        /// the canvas before the new image is set and its visual rebuilt against the current
        /// transformed image bounds.
        /// </summary>
        public override void RebuildBackgroundVisual(Bitmap image, bool cleanupBackground)
        {
            if (cleanupBackground)
            {
                CleanupBackground();
            }
            else
            {
                Canvas.RemoveRenderDescriptions(_background.RenderDescriptions, false);
            }

            BackgroundImage = image;
            BuildBackgroundVisual(new BackgroundImageHelper(BackgroundImage, Canvas, GetTransformedImageBounds()));
        }


        /// <summary>
        /// Looks up a pattern element by the persistent id of its pattern; First throws
        /// InvalidOperationException when no pattern has that id.
        /// </summary>
        public PatternElement GetPattern(Guid id)
        {
            return Elements.Keys.OfType<PatternElement>().First(p => p.Pattern.PersistentId == id);
        }

        /// <summary>
        /// Registers a pattern perimeter with a visual created using
        /// RenderDescriptionLoadOption.BypassCanvas. This method does not rebuild the spatial grid
        /// or reset the cached lookups.
        /// </summary>
        public void AddPatternPerimeter(Core.Pattern pattern)
        {
            var patternElement = new PatternElement(pattern);
            Elements.Add(patternElement, new PatternVisual(patternElement, this, RenderDescriptionLoadOption.BypassCanvas));
        }

        /// <summary>
        /// Removes every element whose visual has at least one render description in the
        /// PerimeterConfirmation rendering group, then takes all of their descriptions off the
        /// canvas in one call. Keys are copied with ToList first because Elements is modified
        /// inside the loop.
        /// </summary>
        public void ClearPerimeterElements()
        {
            List<RenderDescription> renderDescriptions = new List<RenderDescription>();
            foreach (var element in Elements.Keys.ToList())
            {
                var visual = Elements[element];
                if (visual.RenderDescriptions.Any(
                    r => r.RenderingGroup.Equals(CadShotEditorMode.PerimeterConfirmation)))
                {
                    Elements.Remove(element);
                    renderDescriptions.AddRange(visual.RenderDescriptions);
                }
            }
            Canvas.RemoveRenderDescriptions(renderDescriptions, false);
        }

        /// <summary>
        /// Creates visuals only for points, marks and paint layers; pattern and notch visuals are
        /// built in the pattern and notch actions, and any other element type throws
        /// ArgumentException.
        /// </summary>
        protected override ElementVisual CreateElementVisual(Element element)
        {
            switch (element)
            {
                case PointElement pointElement:
                    return new PointVisual(pointElement, this, SharpDX.Matrix3x2.Identity);
                case Mark mark:
                    return new MarkVisual(mark, this);
                case PaintLayer layer:
                    return new PaintVisual(layer, this);
                default:
                    throw new ArgumentException($"Unsupported element type: {element.GetType()}.");
            }
        }

        /// <summary>
        /// Same element types as the overload above, but each new visual is built from the visual
        /// being replaced; ReplaceElementsAction uses this when an element is swapped for an edited
        /// copy.
        /// </summary>
        protected override ElementVisual CreateElementVisual(Element element, ElementVisual oldVisual)
        {
            switch (element)
            {
                case PointElement pointElement:
                    return new PointVisual(pointElement, this, oldVisual);
                case Mark mark:
                    return new MarkVisual(mark, this, oldVisual);
                case PaintLayer layer:
                    return new PaintVisual(layer, this, oldVisual);
                default:
                    throw new ArgumentException($"Unsupported element type: {element.GetType()}.");
            }
        }

        /// <summary>
        /// Starts a tool by reflection. It returns false if another tool state is active, otherwise
        /// it cleans up any tool state and sets CurrentState to a new state wrapping a new tool.
        /// The tool is built with this editor and a null Branch.
        /// </summary>
        public bool EnterTool(Type toolType)
        {
            if (!CanEnterTool()) return false;
            TryCleanupToolState();

            // Looks up the state constructor that takes the tool type and the tool constructor
            // that takes (this editor's runtime type, Branch); if either is absent,
            // InvalidOperationException is thrown before any state change.
            var toolStateCtor = ToolStateTypes[toolType].GetConstructor(new[] { toolType });
            var toolCtor = toolType.GetConstructor(new[] { GetType(), typeof(Branch) });

            if (toolStateCtor == null || toolCtor == null)
            {
                throw new InvalidOperationException();
            }

            CurrentState = (State)toolStateCtor.Invoke(new object[] { toolCtor.Invoke(new object[] { this, null }) });

            return true;
        }


        /// <summary>
        /// Routes the end of a tool to its Finish method by the state's runtime type; None is a
        /// no-op. Several Finish methods leave the tool active when cancel is false, so the same
        /// tool can be used again.
        /// </summary>
        public override void ExitTool(bool cancel)
        {
            switch (CurrentState)
            {
                case ToggleCorners context:
                    FinishTogglingCorners(cancel, context.Tool);
                    return;
                case States.AddNotches context:
                    FinishAddingNotches(cancel, context.Tool);
                    return;
                case States.AddRemovePoints context:
                    FinishAddRemovePoints(cancel, context.Tool);
                    return;
                case Presentation.States.Marking context:
                    FinishMarking(cancel, context);
                    return;
                case Painting context:
                    FinishPainting(cancel, context);
                    return;
                case ColorPicking context:
                    FinishColorPicking(cancel, context);
                    return;
                case None _: 
                    return;
            }

            // Reached only for a state type not listed above, such as navigation.
            throw new InvalidOperationException($"Cannot exit the tool of the unknown type {CurrentState.GetType()}");
        }


        /// <summary>
        /// Releases the tool and returns the editor to the empty state, which lets CanEnterTool
        /// accept a new tool.
        /// </summary>
        private void CleanupTool(Core.ObservableObject tool)
        {
            tool.Cleanup();
            CurrentState = new None();
        }


        /// <summary>
        /// Starts colour picking only when no other tool is active; the picker tool gets a null
        /// Branch like the other tools.
        /// </summary>
        public void BeginColorPicking()
        {
            if (!CanEnterTool()) return;
            TryCleanupToolState();

            PickerTool tool = new PickerTool(this, null);
            CurrentState = new ColorPicking(tool);
        }

        /// <summary>
        /// Cancelling ends the picker. Confirming stores the picked colour as the paint colour and
        /// leaves the picker active.
        /// </summary>
        private void FinishColorPicking(bool cancel, ColorPicking state)
        {
            if(cancel)
            {
                CleanupTool(state.Tool);
            }
            else
            {
                SetSelectedPaintColor(state.Tool.Color);
            }
        }
        /// <summary>
        /// Persists the colour in the application settings and asks the canvas to create a brush
        /// for it; AddBrush ignores colours that already have a user brush.
        /// </summary>
        public void SetSelectedPaintColor(Color color)
        {
            Settings.Settings.Default.SelectedPaintColor = color;
            Canvas.RequestChanges(new AddBrushParameter(color));
        }

        /// <summary>
        /// Line painting uses LineTool, while Freehand and Erase both use FreehandTool, so erasing
        /// is told apart by CurrentPaintType and the tool's brush type rather than by tool class.
        /// Any other enum value throws ArgumentOutOfRangeException.
        /// </summary>
        public void BeginPainting(PaintToolType type)
        {
            if (!CanEnterTool()) return;
            CurrentPaintType = type;
            TryCleanupToolState();

            PaintTool tool;
            switch (type)
            {
                case PaintToolType.Line:
                    tool = new LineTool(this, null);
                    break;
                case PaintToolType.Freehand:
                case PaintToolType.Erase:
                    tool = new FreehandTool(this, null);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            CurrentState = new Painting(tool);
        }

        public event EventHandler FinishRequested;
        /// <summary>
        /// Only raises FinishRequested; handlers outside this class decide what finishing means.
        /// </summary>
        public void Finish()
        {
            FinishRequested?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Turns the last stroke into a paint layer. It crops the rendered paint surface around the
        /// stroke, saves the crop as a PNG in the temp folder, and adds the layer through an
        /// undoable action. Cancelling only cleans up the tool.
        /// </summary>
        private void FinishPainting(bool cancel, Painting state)
        {
            if (cancel)
            {
                CleanupTool(state.Tool);
                return;
            }

            // Calculate the bounds of the bitmap from the last line segment
            var bounds = new Rectangle2d(state.Tool.Points.ToList());

            // Holds the stroke in canvas coordinates; it is replaced below for the single-point
            // case.
            var points = state.Tool.CanvasPoints;
            // A zero width or height means the stroke has no area. The crop then becomes a square
            // of side StrokeWidth around the mouse-down point: StrokeWidth 6 at (40,25) gives
            // (37,22)-(43,28). A straight horizontal or vertical line also has a zero extent and
            // takes this path.
            if (Math.Abs(bounds.Width) < double.Epsilon || Math.Abs(bounds.Height) < double.Epsilon)
            {
                // We're drawing a dot
                var halfStrokeWidth = state.Tool.StrokeWidth * 0.5;
                // The dot square is centred on MouseDownPoint, and its single canvas point is
                // computed from the same location.
                var originalPoint = state.Tool.MouseDownPoint;
                bounds = new Rectangle2d(new[]
                    {
                        new Point2d(originalPoint.X - halfStrokeWidth, originalPoint.Y - halfStrokeWidth),
                        new Point2d(originalPoint.X + halfStrokeWidth, originalPoint.Y + halfStrokeWidth)
                    });
                // We just need the point on the canvas for drawing later
                points = new[] { Canvas.GetCanvasPoint(originalPoint).ToPoint() };
            }
            else
            {
                // Widens the stroke's bounds by StrokeWidth so the thickness of the line lies
                // inside the crop; the dot case already includes the stroke size and is not
                // inflated.
                bounds = bounds.Inflate(new Point2d(state.Tool.StrokeWidth, state.Tool.StrokeWidth));
            }

            // Render the current image to a bitmap so we can crop it using the calculated bounds
            var rtb = new RenderTargetBitmap(
                    (int)PaintSurface.RenderSize.Width,
                    (int)PaintSurface.RenderSize.Height,
                    Ppi, Ppi,
                    PixelFormats.Default);

            // Captures the whole paint surface at its current render size; only the stroke's
            // rectangle is kept below.
            rtb.Render(PaintSurface);

            // The clipping rectangle is one pixel smaller than the bitmap in each direction.
            var backgroundRect = new Int32Rect(0, 0, rtb.PixelWidth - 1, rtb.PixelHeight - 1);
            // Bounds are truncated to integers, so fractional edges move toward zero.
            var initialRect = new Int32Rect((int)bounds.Min.X, (int)bounds.Min.Y, (int)bounds.Width, (int)bounds.Height);
            // Clips the stroke rectangle to the surface so CroppedBitmap gets a region inside the
            // rendered image; a stroke partly off the surface keeps only its visible part.
            var rect = initialRect.Constrain(backgroundRect);

            // The crop is taken from the full capture, so anything else already drawn on the
            // surface inside the rectangle is included.
            var croppedBitmap = new CroppedBitmap(rtb, rect);

            // The layer's origin and bounds are converted to image space so the layer follows the
            // background when the view is zoomed or panned; the canvas points and brush type are
            // kept for redrawing.
            var layer = new PaintLayer(
                origin: base.GetImagePoint(bounds.Min.ToPoint()).ToPoint(),
                bounds: rect.ToImageSpace(this),
                color: Settings.Settings.Default.SelectedPaintColor,
                canvasPoints: points,
                brushType: state.Tool.BrushType);
            
            // Scales the crop down by the viewer scale factor so the saved bitmap is sized for
            // image space. For example, a 200x100 crop at ScaleFactor 2 is saved as 100x50.
            using (var bitmap = new Bitmap(ConvertToDrawingBitmap(croppedBitmap), (int)(croppedBitmap.PixelWidth / Canvas.Viewer.ScaleFactor), (int)(croppedBitmap.PixelHeight / Canvas.Viewer.ScaleFactor)))
            {
                // The file name is the layer name; CleanupLayer deletes the file at the same path.
                bitmap.Save(Path.Combine(ApplicationContainer.TempPath, layer.Name), ImageFormat.Png);
            }

            // The third callback adds the layer and the second removes it. This is the same order
            // AddMark uses and the reverse of RemoveElements. CleanupLayer is passed as the action
            // run when the operation is discarded.
            UndoRedoManager.DualAction(
                new[] { layer },
                RemoveElementsAction,
                AddElementsAction,
                GetEmptyReport(),
                CleanupLayer);

            // cleanup previous layer state
            state.Tool.Reset();
        }
        

        /// <summary>
        /// The frame is encoded as PNG into memory and a GDI+ Bitmap is built from it. The Bitmap
        /// constructor needs the stream to stay open for as long as the bitmap exists, so a copy
        /// that does not depend on the stream is returned.
        /// </summary>
        private static Bitmap ConvertToDrawingBitmap(BitmapSource image)
        {
            using (var ms = new MemoryStream())
            {
                var encoder = new PngBitmapEncoder();
                var frame = BitmapFrame.Create(image);
                encoder.Frames.Add(frame);
                encoder.Save(ms);

                using (var source = new Bitmap(ms))
                {
                    // Copying inside both using blocks lets the stream and the temporary bitmap be
                    // disposed while the returned bitmap stays valid.
                    return new Bitmap(source);
                }
            }
        }

        /// <summary>
        /// Disposes the paint visuals held by a discarded operation and deletes the temp PNG named
        /// after the first layer. Only one file is deleted even if several layers are held. Every
        /// exception is swallowed, including one from the cast when the operation has a different
        /// type.
        /// </summary>
        private static void CleanupLayer(Operation op)
        {
            try
            {
                var o = (DualActionOperation<Dictionary<PaintLayer, PaintVisual>>)op;
                o.Item.ForEach(p => p.Value.Dispose());
                File.Delete(Path.Combine(ApplicationContainer.TempPath, o.Item.Any() ? o.Item.First().Key.Name : ""));
            }
            catch
            {
                // ignored
            }

        }

        /// <summary>
        /// A paint change counts as an element change, and the cached layer list is dropped so
        /// PaintLayers rebuilds it on next read.
        /// </summary>
        private void OnPaintChanged()
        {
            ElementsChanged = true;
            _paintLayers = null;
        }

        /// <summary>
        /// Returns false without changing state if another tool is active; otherwise any old tool
        /// state is cleaned up and a mark tool of the given type becomes current.
        /// </summary>
        public bool BeginMarking(MarkType type)
        {
            if (!CanEnterTool()) return false;
            TryCleanupToolState();

            var tool = new Tools.Marks.MarkTool(this, null, type: type);
            CurrentState = new Presentation.States.Marking(tool);

            return true;
        }


        /// <summary>
        /// Falls back to the current state when no state is passed; if neither is a marking state
        /// nothing happens. Confirming adds the tool's mark. The tool is ended on cancel or for
        /// Table marks, so other mark types stay active and can be placed one after another.
        /// </summary>
        public void FinishMarking(bool cancel, Presentation.States.Marking currentState = null)
        {
            var state = currentState ?? CurrentState as Presentation.States.Marking;
            if (state == null) return;

            if (!cancel)
            {
                AddMark(state.Tool.GetMark());
            }

            if (cancel || state.Tool.Type == MarkType.Table)
            {
                CleanupTool(state.Tool);
            }
        }

        /// <summary>
        /// Adding a mark is undoable; undo removes it again through RemoveElementsAction.
        /// </summary>
        internal void AddMark(Mark mark)
        {
            UndoRedoManager.DualAction(new[] { mark }, RemoveElementsAction, AddElementsAction, GetEmptyReport(), null);
        }


        /// <summary>
        /// Confirming either removes a selected existing point or inserts a new one. An existing
        /// point goes through RemovePerimeterElements, which can refuse. A new location is
        /// projected onto the nearest segment of the closest entity's interpolated polyline and
        /// inserted between that segment's endpoints.
        /// </summary>
        private void FinishAddRemovePoints(bool cancel, AddRemovePointsTool tool)
        {
            if (cancel)
            {
                CleanupTool(tool);
                return;
            }

            if (tool.ExistingElement != null)
            {
                RemovePerimeterElements(new List<PointElement> { tool.ExistingElement });
                return;
            }

            // For example, with polyline (0,0),(10,0),(10,10) and new location (4,3), the closest
            // segment is index 0. The point computed from line (0,0)-(10,0) is inserted at index
            // 1, giving a four-point polyline.
            var newLocation = tool.NewElement.Location;
            var existingPoly = tool.ClosestEntity.GetInterpolatedPoly();
            var closestSegment = existingPoly.ClosestSegment(newLocation);
            var line = new Line2d(existingPoly[closestSegment], existingPoly[closestSegment + 1]);

            var closestPointOnExistingLine = line.Perpendicular(newLocation);
            var newPoly = existingPoly.Clone();
            newPoly.Insert(closestSegment + 1, closestPointOnExistingLine);

            // The replacement is always a PolyEntity that keeps the closest entity's layer,
            // secondary layers, seam and dynamic entities, so notches on it carry over.
            var newPolyEntity = new PolyEntity(tool.ClosestEntity.Layer, tool.ClosestEntity.SecondaryLayers, newPoly, tool.ClosestEntity.Seam, tool.ClosestEntity.DynamicEntities);

            // The closest entity is removed with Except and the new entity concatenated, so the
            // new entity ends up last in the pattern's entity order. ReplacePatternsAction swaps
            // the old and new pattern for do and undo.
            UndoRedoManager.SingleAction(
                new ReplacePatternHelper(new List<Core.Pattern>(new[] { tool.Pattern.Pattern })),
                new ReplacePatternHelper(new List<Core.Pattern>(new[] {
                        tool.Pattern.Pattern.With(entities: new EntityCollection(
                            tool.Pattern.Pattern.Entities.Except(new ContinuousEntity[] { tool.ClosestEntity }).Concat(new[] { newPolyEntity })))})),
                ReplacePatternsAction, GetEmptyReport());
        }


        /// <summary>
        /// Adds the tool's notch to the closest entity's dynamic entities inside a new pattern, as
        /// an undoable operation. The notch is recorded as internal or not from the first point
        /// visual whose parent entity is the closest entity; First throws if there is none.
        /// </summary>
        private void FinishAddingNotches(bool cancel, AddNotchesTool tool)
        {
            if (cancel)
            {
                CleanupTool(tool);
                return;
            }

            var wasInternalPoint = PointVisuals.Keys.First(p => p.ParentEntityId == tool.ClosestEntity.PersistentId).IsInternal;
            var newEntity = tool.ClosestEntity.With(dynamicEntities: tool.ClosestEntity.DynamicEntities.Concat(new[] { tool.Notch }).ToList().AsReadOnly());
            // AddNotchAction is the do step and RemoveNotchAction the undo step. Each one reverses
            // the helper after use, so the same helper serves both directions.
            UndoRedoManager.DualAction(
                new ToggleNotchHelper(
                    tool.Pattern,
                    new PatternElement(tool.Pattern.Pattern.With(entities: new EntityCollection(
                        tool.Pattern.Pattern.Entities.Except(new ContinuousEntity[] { tool.ClosestEntity }).Concat(new ContinuousEntity[] { newEntity })))),
                    tool.ClosestEntity,
                    newEntity,
                    tool.NotchElement,
                    wasInternalPoint),
                RemoveNotchAction, AddNotchAction, GetEmptyReport(), null);
        }


        /// <summary>
        /// A corner point is toggled off by joining the entities that meet at it, or toggled on by
        /// splitting the first polyline that has a vertex at its location. The pattern is then
        /// replaced as an undoable operation and the tool is reset so it stays active.
        /// </summary>
        private void FinishTogglingCorners(bool cancel, ToggleCornersTool tool)
        {
            if (cancel)
            {
                CleanupTool(tool);
                return;
            }

            var pattern = GetPattern(tool.ActiveElement.ParentPatternId);
            var continuousEntities = pattern.Pattern.Entities.OfType<ContinuousEntity>().ToList();

            if (tool.ActiveElement.IsCornerElement)
            {
                // Corner matching uses exact equality of start and end points, while the split
                // branch below compares with IsWithinCircle.
                var entitiesToJoin = continuousEntities.Where(e => e.Start == tool.ActiveElement.Location || e.End == tool.ActiveElement.Location).ToList();
                var newEntity = JoinEntities(entitiesToJoin);

                // Starts at the last index as an upper bound. For example, with entities [A,B,C,D]
                // where B and C meet at the corner, the minimum index is 1, and the joined entity
                // replaces them: [A,BC,D].
                var newEntityIndex = continuousEntities.Count - 1;
                foreach (var entity in entitiesToJoin)
                {
                    newEntityIndex = Math.Min(newEntityIndex, continuousEntities.IndexOf(entity));
                    continuousEntities.Remove(entity);
                }

                continuousEntities.Insert(newEntityIndex, newEntity);
            }
            else
            {
                // Only the first polyline with a vertex at the location is split, and the flag
                // stops the outer loop. The pieces are appended at the end of the list rather than
                // put where the polyline was.
                bool shouldSplitArc = true;
                foreach (var arc in pattern.Pattern.Entities.OfType<PolyEntity>().ToList())
                {
                    if (!shouldSplitArc) break;
                    var arcPoints = arc.Points.ToList();
                    for (int i = 0; i < arcPoints.Count; i++)
                    {
                        if (arcPoints[i].IsWithinCircle(tool.ActiveElement.Location))
                        {
                            continuousEntities.Remove(arc);
                            continuousEntities.AddRange(arc.Split(new[] { i }).Result);
                            shouldSplitArc = false;
                            break;
                        }
                    }
                }

            }
            UndoRedoManager.SingleAction(
                new ReplacePatternHelper(new List<Core.Pattern>(new[] { pattern.Pattern })),
                new ReplacePatternHelper(new List<Core.Pattern>(new[] {
                        pattern.Pattern.With(entities: new EntityCollection(continuousEntities))})),
                ReplacePatternsAction, GetEmptyReport());
            // Clears the tool's per-click state so the next toggle starts fresh.
            tool.Reset();
        }

        /// <summary>
        /// Swaps the old pattern visual for one built from it with the notch removed. The notch
        /// element is dropped from Elements, and its render descriptions go off the canvas with the
        /// old pattern's. The grid is rebuilt and the notch and pattern caches are cleared.
        /// </summary>
        private void RemoveNotchAction(ToggleNotchHelper helper)
        {
            var oldVisual = Patterns[helper.OldPattern];
            var newVisual = new PatternVisual(helper.NewPattern, oldVisual);
            newVisual.RemoveNotch(helper);

            var notchRenderDescriptions = Elements[helper.Notch].RenderDescriptions;
            Elements.Remove(helper.Notch);
            Elements.Remove(helper.OldPattern);
            Elements.Add(helper.NewPattern, newVisual);
            Canvas.ReplaceRenderDescriptions(oldVisual.RenderDescriptions.Concat(notchRenderDescriptions), newVisual.RenderDescriptions, false);

            // Reversing after each step makes the next call (undo or redo) see the helper in the
            // opposite direction.
            helper.Reverse();
            BuildSpatialGrid();
            OnNotchesChanged();
        }

        /// <summary>
        /// Replaces the old pattern visual with one built from it plus the notch. Only the pattern
        /// entry changes in Elements; the canvas swaps the old pattern's descriptions for the new
        /// ones.
        /// </summary>
        private void AddNotchAction(ToggleNotchHelper helper)
        {
            var oldVisual = Patterns[helper.OldPattern];
            var newVisual = new PatternVisual(helper.NewPattern, oldVisual);
            newVisual.AddNotch(helper);

            Elements.Remove(helper.OldPattern);
            Elements.Add(helper.NewPattern, newVisual);
            Canvas.ReplaceRenderDescriptions(oldVisual.RenderDescriptions, newVisual.RenderDescriptions, false);

            helper.Reverse();
            BuildSpatialGrid();
            OnNotchesChanged();
        }

        public event EventHandler NotchesChanged;
        /// <summary>
        /// Clears the pattern and notch caches but not the point cache before notifying listeners.
        /// </summary>
        private void OnNotchesChanged()
        {
            _patterns = null;
            _notchVisuals = null;
            NotchesChanged?.Invoke(this, new EventArgs());
        }


        public event EventHandler PerimeterChanged;
        /// <summary>
        /// Every cached lookup is cleared, because a pattern replacement changes points, notches
        /// and patterns together.
        /// </summary>
        private void OnPerimeterChanged()
        {
            ResetPatternCollections();
            PerimeterChanged?.Invoke(this, new EventArgs());
        }

        private void ResetPatternCollections()
        {
            _patterns = null;
            _pointVisuals = null;
            _notchVisuals = null;
        }

        /// <summary>
        /// Adds the given elements and their visuals to the viewer.
        /// Used as the do or undo step of undoable element operations.
        /// </summary>
        private void AddElementsAction(IEnumerable<CadShotElement> elements)
        {
            List<RenderDescription> renderDescriptions = new List<RenderDescription>();
            bool hasPaintedChanged = false;
            foreach (var element in elements)
            {
                // Paint layers need the extra step of clearing the paint cache; the flag records
                // whether any was present.
                if (!hasPaintedChanged && element is PaintLayer)
                    hasPaintedChanged = true;

                ElementVisual visual = CreateElementVisual(element);
                Elements.Add(element, visual);

                renderDescriptions.AddRange(visual.RenderDescriptions);
            }
            Canvas.AddRenderDescriptions(renderDescriptions);

            BuildSpatialGrid();
            OnElementCollectionChanged(null);
            if (hasPaintedChanged)
                OnPaintChanged();
        }

        /// <summary>
        /// Removes the given elements and their visuals from the viewer.
        /// Used as the do or undo step of undoable element operations.
        /// </summary>
        private void RemoveElementsAction(IEnumerable<CadShotElement> elements)
        {
            List<RenderDescription> renderDescriptions = new List<RenderDescription>();
            bool hasPaintedChanged = false;
            foreach (var element in elements)
            {
                if (!hasPaintedChanged && element is PaintLayer)
                    hasPaintedChanged = true;

                renderDescriptions.AddRange(Elements[element].RenderDescriptions);
                Elements.Remove(element);
            }
            Canvas.RemoveRenderDescriptions(renderDescriptions, false);
            BuildSpatialGrid();
            OnElementCollectionChanged(null);
            if (hasPaintedChanged)
                OnPaintChanged();
        }


        /// <summary>
        /// True when the element's parent entity is the given id or was joined into it. For
        /// example, after entity A is joined into X, entityIdMap holds A→X, so a point whose parent
        /// is A matches X.
        /// </summary>
        private static bool MatchesEntity(Dictionary<Guid, Guid> entityIdMap, PerimeterElement p, Guid id)
        {
            return p.ParentEntityId == id || (entityIdMap.ContainsKey(p.ParentEntityId) && entityIdMap[p.ParentEntityId] == id);
        }


        /// <summary>
        /// Deletes selected corner points, polyline points and notches from every pattern as one
        /// undoable replacement. Notches are stripped first, then entities meeting at each removed
        /// corner are joined, then the remaining selected points are removed from polylines. Every
        /// pattern is replaced, including ones with no change.
        /// </summary>
        public void RemovePerimeterElements(IReadOnlyCollection<CadShotElement> elements)
        {
            var notchesToRemove = elements.OfType<NotchElement>().ToList();
            var selectedPoints = elements.OfType<PointElement>().ToList();
            var corners = selectedPoints.Where(p => p.IsCornerElement).ToList();

            // Working copies of each pattern's continuous entities; the steps below edit these
            // lists in place, and the new patterns are built from them.
            var patterns = Patterns.ToDictionary(p => p.Key.Pattern, p => p.Key.Pattern.Entities.OfType<ContinuousEntity>().ToList());

            //Do not remove pattern if it does not have at least 3 order points
            if (patterns.Any(p => corners.Count(c => c.ParentPatternId == p.Key.PersistentId) == p.Value.Count)
                || PointVisuals.Count - selectedPoints.Count < 3)
            {
                // Refused if, for some pattern, the selected corners number as many as its
                // continuous entities, or if fewer than three points would remain overall. For
                // example, 5 points with 3 selected leaves 2, so nothing is removed.
                UniformMessageBox.ShowInformation(ApplicationContainer.MainWindow, Properties.Resources.CannotRemoveAllElementsMessage);
                return;
            }

            // Maps an entity id to the id of the entity it was joined into, so selections that
            // name earlier entities still find their new host; it is shared across all patterns.
            var entityIdMap = new Dictionary<Guid, Guid>();

            // Remove all points and notches
            foreach (var pattern in patterns)
            {
                // Notches are matched to entities by parent id, or through the join map, and
                // removed from the entity's dynamic entities before any joins.
                if (notchesToRemove.Any())
                {
                    // Remove any entity-specific notches which are to be deleted by the user.
                    for (int i = 0; i < pattern.Value.Count; i++)
                    {
                        var entity = pattern.Value[i];
                        pattern.Value[i] = entity.With(dynamicEntities: entity.DynamicEntities.Except(notchesToRemove.Where(n => MatchesEntity(entityIdMap, n, entity.PersistentId)).Select(n => n.Notch)).ToList().AsReadOnly());
                    }
                }

                // Remove the points which are defined on the pattern from the to-remove set
                var pointsToRemoveFromThisPattern = corners.Where(p => p.ParentPatternId == pattern.Key.PersistentId).ToList();

                foreach (var corner in pointsToRemoveFromThisPattern)
                {
                    // Exact equality again decides which entities meet at the corner; a corner
                    // with no touching entity is skipped.
                    var entitiesToJoinForPoint = pattern.Value.Where(e => e.Start == corner.Location || e.End == corner.Location).ToList();
                    if (entitiesToJoinForPoint.Any())
                    {
                        // Join entities now remove notches which were defined on this point from their underlying entities. The notches are stored as
                        // dynamic entities on the continuous entities. So no need to warn the user that these were removed.
                        var newEntity = JoinEntities(entitiesToJoinForPoint, corner.Location);

                        // As in FinishTogglingCorners, the joined entity takes the lowest index of
                        // the entities it replaces.
                        var insertIndex = pattern.Value.Count - 1;
                        foreach (var entity in entitiesToJoinForPoint)
                        {
                            insertIndex = Math.Min(insertIndex, pattern.Value.IndexOf(entity));
                            pattern.Value.Remove(entity);
                            // Joined entities are recorded so later point and notch lookups by
                            // their old ids resolve to the new entity.
                            entityIdMap[entity.PersistentId] = newEntity.PersistentId;

                            // Any previous join operations would need to update to use this point
                            foreach (var previousEntityInsertIndex in entityIdMap.ToList())
                            {
                                // Keeps the map one hop deep. For example, if A→X was recorded and
                                // X is now joined into Y, A is updated to Y, so MatchesEntity
                                // finds Y from A.
                                if (previousEntityInsertIndex.Value == entity.PersistentId)
                                {
                                    entityIdMap[previousEntityInsertIndex.Key] = newEntity.PersistentId;
                                }
                            }
                        }

                        pattern.Value.Insert(insertIndex, newEntity);
                    }

                    // Note: Do not worry about removing points on entities since the only points present will be their start/end points which
                    // need to be removed when joining the entity using the end-point.
                }

                // Finally remove the point from the poly entity
                for (var i = pattern.Value.Count - 1; i >= 0; i--)
                {
                    // Iterating backwards lets RemoveAt drop an entity without shifting the ones
                    // still to be visited.
                    var entity = pattern.Value[i];
                    if (entity is PolyEntity poly)
                    {
                        var points = poly.Points.ToList();
                        var pointsToRemove = selectedPoints.Where(p => MatchesEntity(entityIdMap, p, entity.PersistentId)).Select(p => p.Location).ToList();
                        // A polyline left with one point or none is dropped. For example, removing
                        // 2 of 3 points leaves 1, so the entity is removed; removing 1 of 4 keeps
                        // a 3-point polyline.
                        if (pointsToRemove.Count == points.Count || points.Count - pointsToRemove.Count == 1)
                        {
                            pattern.Value.RemoveAt(i);
                        }
                        else
                        {
                            // Points are removed by equality with the selected locations, so a
                            // location that is only close does not match.
                            pattern.Value[i] = (ContinuousEntity)poly.With(geometry: new Poly2d(points.Where(p => !pointsToRemove.Contains(p))));
                        }
                    }
                }
            }

            // ReplacePatternsAction removes every listed old pattern with its points and notches
            // and then adds the rebuilt patterns; undo runs it the other way.
            UndoRedoManager.SingleAction(
                new ReplacePatternHelper(patterns.Keys),
                new ReplacePatternHelper(patterns.Keys.Select(p => p.With(entities: new EntityCollection(patterns[p]))).ToList()),
                ReplacePatternsAction, GetEmptyReport()
            );
        }


        /// <summary>
        /// Removes the old patterns and every point and notch visual whose parent pattern matches,
        /// then adds the new patterns and swaps all render descriptions in one canvas call. On its
        /// first run the removed visuals are saved in the old helper. When a saved helper later
        /// becomes the new side, its visuals are put back instead of rebuilt.
        /// </summary>
        private void ReplacePatternsAction(ReplacePatternHelper oldHelper, ReplacePatternHelper newHelper)
        {
            var renderDescriptions = new List<RenderDescription>();

            // Remove the old patterns and their dependent visuals
            foreach (var element in Patterns.Where(p => oldHelper.Patterns.Contains(p.Key.Pattern)))
            {
                // First collect the visuals associated with the old patterns
                foreach (var point in PointVisuals.Where(p => p.Key.ParentPatternId == element.Key.Pattern.PersistentId))
                {
                    // HasRedone is set only after the whole removal loop, so the points, notches
                    // and patterns of every old pattern are saved in this first run.
                    if (!oldHelper.HasRedone)
                    {
                        // store the visual elements on the first redo/undo since we don't want to keep recreating them as we switch back and forth
                        oldHelper.PatternVisuals.Add(point.Key, point.Value);
                    }

                    renderDescriptions.AddRange(point.Value.RenderDescriptions);
                    Elements.Remove(point.Key);
                }

                foreach (var notch in NotchVisuals.Where(p => p.Key.ParentPatternId == element.Key.Pattern.PersistentId))
                {
                    if (!oldHelper.HasRedone)
                    {
                        // store the visual elements on the first redo/undo since we don't want to keep recreating them as we switch back and forth
                        oldHelper.PatternVisuals.Add(notch.Key, notch.Value);
                    }

                    renderDescriptions.AddRange(notch.Value.RenderDescriptions);
                    Elements.Remove(notch.Key);
                }

                if (!oldHelper.HasRedone)
                {
                    oldHelper.PatternVisuals.Add(element.Key, element.Value);
                }

                renderDescriptions.AddRange(element.Value.RenderDescriptions);
                Elements.Remove(element.Key);
            }

            // Mark the old pattern is having redone once so we can reuse the RenderDescriptions from now on
            oldHelper.HasRedone = true;

            var newRenderDescriptions = new List<RenderDescription>();
            // Add in any equivalent new patterns and their associated visuals
            foreach (var element in newHelper.Patterns)
            {
                // Once a helper has stored visuals, they are all added back from its
                // PatternVisuals a single time and the loop ends, since the stored set already
                // covers every pattern in newHelper.
                if (newHelper.HasRedone)
                {
                    foreach (var visual in newHelper.PatternVisuals)
                    {
                        try
                        {
                            // A visual whose key is already in Elements makes Add throw
                            // ArgumentException; it is logged, the debugger break is requested,
                            // and its render descriptions are still added.
                            Elements.Add(visual.Key, visual.Value);
                        }
                        catch (ArgumentException argExc)
                        {
                            Logger.LogException(argExc);
                            Debugger.Break();
                        }

                        newRenderDescriptions.AddRange(visual.Value.RenderDescriptions);
                    }
                    break;
                }
                // Create new visual elements
                var patternElement = new PatternElement(element);
                var patternVisual = new PatternVisual(patternElement, this);
                Elements.Add(patternElement, patternVisual);
                newRenderDescriptions.AddRange(patternVisual.RenderDescriptions);
            }

            // Removing and adding in one call swaps the whole set at once.
            Canvas.ReplaceRenderDescriptions(renderDescriptions, newRenderDescriptions, false);

            // The grid is rebuilt after the swap and the caches are cleared by OnPerimeterChanged,
            // so later lookups see the new patterns.
            BuildSpatialGrid();
            OnPerimeterChanged();
        }

        /// <summary>
        /// Joins continuous entities into one polyline. The caller's list is reversed in place when
        /// needed; callers then look up and remove each entity, and that result does not depend on
        /// order. Notches are recomputed from the source entities, and the layer, secondary layers
        /// and seam come from the first polyline, or from the first entity if there is none.
        /// </summary>
        private static PolyEntity JoinEntities(List<ContinuousEntity> entities, Point2d? pointToRemove = null)
        {
            // If the first entity's end point does not match the second entity's start point, then the
            // entities must be joined in the opposite direction.
            if (!entities.First().End.IsWithinCircle(entities.Last().Start))
            {
                entities.Reverse();
            }

            // For two entities where the first starts at the removed point and the second ends
            // there, the order is flipped again. The removed point then lies at the join between
            // them rather than at the ends of the chain.
            if (entities.Count == 2 && pointToRemove.HasValue && entities[0].Start.IsWithinCircle(pointToRemove.Value))
            {
                if (entities[1].End.IsWithinCircle(pointToRemove.Value))
                {
                    entities.Reverse();
                }
            }

            // Lines add their two endpoints and polylines their vertices; entities that add no
            // points are skipped.
            var points = entities.Select(e =>
                e.As<LineEntity, IEnumerable<Point2d>>(e2 => new[] { e2.A, e2.B }) ??
                e.As<PolyEntity, IEnumerable<Point2d>>(e2 => e2.Geometry)).Where(c => c.Any()).SelectMany(c => c).ToList();

            // If the first and last points are going to match after joining the entities, append the start point of the first
            // perimeter CoordinateElement such that the joined entity will be closed (ToleranceTest.PerimeterTest requires this).
            var joinPointsShouldBeClosed = points[0].IsWithinCircle(points.Last());
            // The closed check is made before overlap removal. For example, line (0,0)-(5,0)
            // joined with polyline (5,0),(5,5),(0,0) has equal first and last points, so the first
            // point is appended again after the overlap step and the joined polyline stays closed.
            points = points.RemoveOverlappingPoints(1E-5).ToList();
            if (joinPointsShouldBeClosed)
            {
                points.Add(points.First());
            }

            var firstComplexEntity = entities.FirstOrDefault(e => e is PolyEntity) ?? entities[0];

            var newEntity = new PolyEntity(firstComplexEntity.Layer, firstComplexEntity.SecondaryLayers, points, firstComplexEntity.Seam, new List<DynamicEntity>().AsReadOnly());
            return (PolyEntity)newEntity.With(dynamicEntities: ((ContinuousEntity)newEntity).GetUpdatedNotchesFromDynamicEntities(entities).ToList().AsReadOnly());
        }


        /// <summary>
        /// Runs as a canvas change handler. Any existing overlay is removed first, so repeated
        /// requests leave only one grid overlay, drawn with the common spatial grid line brush.
        /// </summary>
        private void BuildSpatialGridVisual(object e)
        {
            var request = (BuildSpatialGridVisualParameter)e;
            RemoveSpatialGridVisual(null);
            _spatialGridVisual = new SpatialGridVisual(
                Canvas,
                request.Builder,
                Brushes.Common[EditorBrush.SpatialGridLine]);
        }

        /// <summary>
        /// Safe to call when no overlay exists, as BuildSpatialGridVisual does with a null
        /// argument.
        /// </summary>
        private void RemoveSpatialGridVisual(object e)
        {
            if (_spatialGridVisual == null) return;
            Canvas.RemoveRenderDescriptions(_spatialGridVisual.RenderDescriptions, false);
            _spatialGridVisual.Dispose();
            _spatialGridVisual = null;
        }

        /// <summary>
        /// Removal goes through a canvas change request; building also goes through one but is
        /// skipped when there is no canvas or the image bounds are empty.
        /// </summary>
        public void ToggleSpatialGridRendering()
        {
            if (_spatialGridVisual != null)
            {
                Canvas.RequestChanges(new RemoveSpatialGridVisualParameter());
            }
            else
            {
                RequestBuildingSpatialGridVisual();
            }
        }

        /// <summary>
        /// Empty image bounds give an empty grid, and null visuals give a grid with no entries, so
        /// hit testing always has a grid object to query.
        /// </summary>
        private static SpatialGrid<IHitTestableVisual> SafeBuildSpatialGrid(ICollection<ElementVisual> visuals, Rectangle2d bounds)
        {
            if (bounds.IsEmpty) return new SpatialGrid<IHitTestableVisual>();

            var builder = new SpatialGridBuilder(bounds);
            var grid = new SpatialGrid<IHitTestableVisual>(builder);
            if (visuals != null)
            {
                foreach (var visual in visuals)
                {
                    // Each visual is placed in the grid by its own hit-testable bounds, which may
                    // span several cells.
                    builder.AddToGrid(grid, visual, visual.GetHitTestableBounds());
                }
            }

            return grid;
        }


        /// <summary>
        /// Builds the spatial grid used for hit testing.
        /// </summary>
        public override void BuildSpatialGrid()
        {
            // The grid is rebuilt from all visuals whenever elements are added, removed or
            // replaced, using the current transformed image bounds.
            SpatialGrid = SafeBuildSpatialGrid(Elements.Values, GetTransformedImageBounds());

            // Refresh the spatial grid after building it since it is being rendered and
            // would otherwise keep the spatial grid visual rendered in a way which is not
            // aligned with the new spatial grid.
            if (_spatialGridVisual != null)
            {
                RequestBuildingSpatialGridVisual();
            }
        }

        /// <summary>
        /// Builds the grid layout from the current image bounds and hands it to the canvas;
        /// BuildSpatialGridVisual creates the overlay when the request is processed.
        /// </summary>
        private void RequestBuildingSpatialGridVisual()
        {
            if (Canvas == null)
                return;

            var bounds = GetTransformedImageBounds();
            if (bounds.IsEmpty) return;

            var builder = new SpatialGridBuilder(bounds);

            var request = new BuildSpatialGridVisualParameter(builder);
            Canvas.RequestChanges(request);
        }


        /// <summary>
        /// Starts the render thread at the view's current size once the control is loaded and its
        /// template parts exist. In design mode or without parts it returns early and stays
        /// subscribed.
        /// </summary>
        private void ImageEditor_Loaded(object sender, EventArgs e)
        {
            if (View == null || Canvas == null || DesignerProperties.GetIsInDesignMode(new DependencyObject()))
                return;

            // Prevent actions from being able to be processed in the viewer until we're loaded.
            UndoRedoManager.PreventExecutionFrom(this);

            // The canvas draws with the shared Direct2D and DirectWrite factories of ResourceManager.
            var width = View.ActualWidth;
            var height = View.ActualHeight;

            // No further setup is passed here; the canvas raises InitialRequested, handled by
            // Canvas_InitialRequested, which lifts the block set above.
            Canvas.StartRenderThread(width, height, null);

            Loaded -= ImageEditor_Loaded;
        }

        /// <summary>
        /// Each undo history is seeded with this report when the UndoRedoManager getter creates it.
        /// </summary>
        private static PrimeReport GetPrimeUndoReport()
        {
            return new PrimeReport("", "", "", "");
        }

        /// <summary>
        /// Every undoable operation in this editor reports with a new empty report.
        /// </summary>
        private static EmptyReport GetEmptyReport()
        {
            return new EmptyReport();
        }


        /// <summary>
        /// Builds the background helper on the editor's UI thread through Dispatcher.Invoke,
        /// installs the editor brushes, builds the background visual and then unblocks input
        /// execution. OnCompleted is queued to the dispatcher rather than run inline.
        /// </summary>
        private void Canvas_InitialRequested(object sender, EventArgs e)
        {
            BackgroundImageHelper helper = Dispatcher.Invoke(
                () => new BackgroundImageHelper(BackgroundImage, Canvas, GetTransformedImageBounds()));

            // Without an image or canvas nothing is built, and execution stays blocked from this
            // editor.
            if (helper.Bitmap == null || helper.Canvas == null)
                return;

            // Prior to setting up the background visuals
            // since the PointRenderingInformation class requires
            // the brushes to be in sync with the Background Element.
            Dispatcher.Invoke(new Action<CadShotBrushes>(UseBrushes), new CadShotBrushes(Canvas));

            BuildBackgroundVisual(helper);

            UndoRedoManager.PermitExecutionFrom(this);
            Dispatcher.BeginInvoke(new System.Action(OnCompleted));
        }

        /// <summary>
        /// Every canvas change request is routed by the parameter's exact runtime type to a handler
        /// registered in the constructor.
        /// </summary>
        private void Canvas_ChangesRequested(object sender, ChangesRequested e)
        {
            var parameterType = e.Parameter.GetType();
            _parameterBuilders[parameterType](e.Parameter);
        }

        /// <summary>
        /// Creates one canvas brush per colour; repeated requests for the same colour keep the
        /// existing brush.
        /// </summary>
        private void AddBrush(object e)
        {
            var parameter = (AddBrushParameter)e;
            if (Brushes.User.ContainsKey(parameter.Color))
            {
                return;
            }

            Brushes.User.Add(parameter.Color, Canvas.AddBrush(parameter.Color));
        }


        /// <summary>
        /// Each visual decides for itself whether it is hit-testable in the mode held in _mode when
        /// this request is processed.
        /// </summary>
        private void UpdateHitTestableElements(object e)
        {
            foreach (var element in Elements.Values.OfType<CadShotVisual>())
            {
                element.IsHitTestable = element.InHitTestableMode(_mode);
            }
        }

        /// <summary>
        /// Old groups are removed before new ones are added; for a mode change that is the previous
        /// mode's group, then the new one.
        /// </summary>
        private void ChangeRenderingGroups(object e)
        {
            var request = (ChangeRenderingGroupsParameter)e;
            request.GroupsToRemove.ForEach(g => Canvas.RemoveRenderingGroup(g));
            request.GroupsToAdd.ForEach(g => Canvas.AddRenderingGroup(g));
        }


        #region PartManagement


        /// <summary>
        /// Detaches from the current template: canvas handlers are removed and its render thread
        /// stopped, the selection marquee leaves the overlay, and the paint surface is emptied. It
        /// is safe to call before any template was applied.
        /// </summary>
        private void ClearTemplateParts()
        {
            View = null;

            if (Canvas != null)
            {
                Canvas.InitialRequested -= Canvas_InitialRequested;
                Canvas.ChangesRequested -= Canvas_ChangesRequested;

                Canvas.StopRenderThread();
                Canvas = null;
            }

            if (Overlay != null)
            {
                Overlay.Children.Remove(SelectionMarquee.Path);
                Overlay = null;
            }

            if (PaintSurface != null)
            {
                PaintSurface.Children.Clear();
                PaintSurface = null;
            }
        }

        /// <summary>
        /// The as-cast yields null for a wrong type as well as a missing part, so both throw
        /// NotImplementedException.
        /// </summary>
        private T GetTemplatePart<T>(string partName) where T : class
        {
            var part = GetTemplateChild(partName) as T;

            if (part == null) 
                throw new NotImplementedException("Required template part not implemented.");

            return part;
        }

        /// <summary>
        /// Old parts are released before new ones are fetched. The canvas events are subscribed
        /// before input initialisation, which needs both View and Canvas. The marquee path is added
        /// to the new overlay because ClearTemplateParts removed it from the old one.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            ClearTemplateParts();

            // The view part is fetched as a Grid; a template that supplies another type there
            // fails in GetTemplatePart.
            View = GetTemplatePart<Grid>("PART_View");
            View.Focus();

            Canvas = GetTemplatePart<Quaneren.Presentation.Core.Rendering.Canvas>("PART_Canvas");
            Canvas.Focus();
            Canvas.DebugIdentifier = this;

            Canvas.InitialRequested += Canvas_InitialRequested;
            Canvas.ChangesRequested += Canvas_ChangesRequested;

            InputEventManager.Initialize(View, Canvas);
            PaintSurface = GetTemplatePart<Canvas>("PART_PaintSurface");
            Overlay = GetTemplatePart<Canvas>("PART_Overlay");
            Overlay.Children.Add(SelectionMarquee.Path);
        }


        /// <summary>
        /// Cancels the pending factory work if it is still running, then detaches template parts
        /// before the base cleanup. It clears bindings, unregisters input, and disposes the
        /// background, the elements and any grid overlay.
        /// </summary>
        public override void Cleanup()
        {
            if (_factoryCts != null && !_factoryCts.IsCancellationRequested)
            {
                _factoryCts.Cancel();
            }

            ClearTemplateParts();
            base.Cleanup();
            BindingOperations.ClearAllBindings(this);
            InputEventManager.Register(false);
            _background?.Dispose();
            Elements.Dispose();

            if (_spatialGridVisual != null)
            {
                _spatialGridVisual.Dispose();
                _spatialGridVisual = null;
            }
        }


        #endregion


        /// <summary>
        /// Flips the selection of each element and redraws; since toggling twice restores the
        /// state, the same callback serves as both do and undo for Transition.
        /// </summary>
        private void ToggleSelection(ReadOnlyCollection<CadShotElement> elements)
        {
            foreach (var element in elements)
            {
                Elements[element].ToggleSelectionState();
            }

            Canvas.Render();
            OnSelectedChanged();
            OnSelectedLocationChanged();
        }

        /// <summary>
        /// The elements are copied into a read-only list so later changes to the caller's sequence
        /// do not affect undo or redo.
        /// </summary>
        public void ToggleElementSelectionState(IEnumerable<CadShotElement> elements)
        {
            var elementsAsCollection = elements.ToList().AsReadOnly();
            UndoRedoManager.Transition(
                elementsAsCollection,
                ToggleSelection, GetEmptyReport());
        }

        /// <summary>
        /// An already selected element is ignored. With nothing selected the element is simply
        /// toggled on; otherwise the whole selection is replaced, so other selected elements are
        /// deselected.
        /// </summary>
        public void SelectElement(CadShotElement element)
        {
            if (element == null) throw new ArgumentNullException(nameof(element));
            if (Elements[element].IsSelected)
                return;
            var list = new[] { element };
            if (Elements.Selected.Count == 0)
            {
                ToggleElementSelectionState(list);
            }
            else
            {
                ReplaceElementSelectionState(list);
            }
        }

        /// <summary>
        /// Removing is undoable: the third callback removes the elements and the second adds them
        /// back, the reverse of AddMark.
        /// </summary>
        public void RemoveElements(IEnumerable<CadShotElement> elements)
        {
            UndoRedoManager.DualAction(elements.ToList(), AddElementsAction, RemoveElementsAction, GetEmptyReport(), null);
        }

        /// <summary>
        /// Zooming to the selection is disabled here, and CanZoomSelected reports false to match.
        /// </summary>
        public override void ZoomSelected()
        { }

        public override bool CanZoomSelected()
        {
            return false;
        }

        /// <summary>
        /// After the base zoom, listeners are told so they can react to a full-extent view.
        /// </summary>
        public override void ZoomAll()
        {
            base.ZoomAll();
            ZoomAllRequested?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler ZoomAllRequested;

        /// <summary>
        /// Pairs the two lists by index: old[i] is replaced by new[i], so both must have the same
        /// length and order. Each new visual is built from the old one and added before the old
        /// element is removed, because the old visual's descriptions are still read afterwards.
        /// </summary>
        private void ReplaceElementsAction(ReadOnlyCollection<Element> oldElements, ReadOnlyCollection<Element> newElements)
        {
            var removeRenderDescriptions = new List<RenderDescription>();
            var addRenderDescriptions = new List<RenderDescription>();

            for (int i = 0; i < newElements.Count; i++)
            {
                var oldElement = oldElements[i];
                var element = newElements[i];

                var newVisual = CreateElementVisual(element, Elements[oldElement]);
                Elements.Add(element, newVisual);

                removeRenderDescriptions.AddRange(Elements[oldElement].RenderDescriptions);
                addRenderDescriptions.AddRange(newVisual.RenderDescriptions);

                Elements.Remove(oldElement);
            }

            Canvas.ReplaceRenderDescriptions(removeRenderDescriptions, addRenderDescriptions, false);
            BuildSpatialGrid();
            OnElementCollectionChanged(null);
        }

        /// <summary>
        /// In ElementSelection mode the edited elements are swapped directly. In perimeter mode,
        /// moved points and notches are written back into the pattern geometry, and only patterns
        /// that changed are replaced as one undoable operation. Each key of elements is an old
        /// element and its value the edited copy whose Location is the new position.
        /// </summary>
        public override void ReplaceElements(IReadOnlyDictionary<Element, Element> elements, object elementChanges, OperationReport report)
        {
            if (Mode == CadShotEditorMode.ElementSelection)
            {
                UndoRedoManager.SingleAction(
                    elements.Keys.ToList().AsReadOnly(),
                    elements.Values.ToList().AsReadOnly(),
                    ReplaceElementsAction, report);

                return;
            }

            var notches = elements.Keys.OfType<NotchElement>().ToList();
            var pointElements = elements.Keys.OfType<PointElement>().ToList();
            // Each pattern gets a mutable list of its continuous entities and a flag that is set
            // once any of them changes.
            var patterns = Patterns.ToDictionary(p => p.Key.Pattern, p =>
            new ReplacementEntities()
            {
                Entities = p.Key.Pattern.Entities.OfType<ContinuousEntity>().ToList(),
                HasChanged = false
            });

            foreach (var pattern in patterns)
            {
                for (int i = 0; i < pattern.Value.Entities.Count; i++)
                {
                    ContinuousEntity entity = pattern.Value.Entities[i];
                    // Update points if this entity's id matches
                    switch (entity)
                    {
                        case PolyEntity polyEntity:
                            var polyPoints = polyEntity.Points.ToList();
                            // Polyline vertices are matched by location against every moved point
                            // of the same pattern, not by parent entity.
                            var cornerPointsOnEntity = pointElements.Where(p => p.ParentPatternId == pattern.Key.PersistentId).ToList();
                            for (int j = 0; j < polyPoints.Count; j++)
                            {
                                var match =
                                    cornerPointsOnEntity.FirstOrDefault(p => p.Location.IsWithinCircle(polyPoints[j]));
                                if (match != null)
                                {
                                    pattern.Value.HasChanged = true;
                                    polyPoints.RemoveAt(j);
                                    // For example, a vertex at (10,0) within tolerance of a moved
                                    // point whose edited copy lies at (12,0) is replaced with
                                    // (12,0) at the same index.
                                    polyPoints.Insert(j, elements[match].Location);
                                }
                            }

                            // The flag is per pattern, so once any entity in it changed, later
                            // polylines of the same pattern are rebuilt from their (possibly
                            // unchanged) points as well.
                            if (pattern.Value.HasChanged)
                            {
                                pattern.Value.Entities[i] = (ContinuousEntity)polyEntity.With(geometry: new Poly2d(polyPoints));
                            }
                            break;
                        case LineEntity lineEntity:
                            // replace line's points if it contains the associated point, now update the line in the entity cache
                            var lineCornerPoints = pointElements.Where(p => p.ParentEntityId == entity.PersistentId);
                            var newLineA = lineEntity.A;
                            var newLineB = lineEntity.B;
                            foreach (var linePoint in lineCornerPoints)
                            {
                                if (lineEntity.A.IsWithinCircle(linePoint.Location))
                                {
                                    pattern.Value.HasChanged = true;
                                    newLineA = elements[linePoint].Location;
                                    pattern.Value.Entities[i] = (ContinuousEntity)lineEntity.With(geometry: new Line2d(newLineA, newLineB));
                                }
                                else if (lineEntity.B.IsWithinCircle(linePoint.Location))
                                {
                                    pattern.Value.HasChanged = true;
                                    newLineB = elements[linePoint].Location;
                                    pattern.Value.Entities[i] = (ContinuousEntity)lineEntity.With(
                                        geometry: new Line2d(
                                            newLineA,
                                            newLineB));
                                }
                            }
                            break;
                        default:
                            throw new InvalidOperationException($"Unsupported continuous entity: {entity.GetType()}");
                    }
                    foreach (var notch in notches.Where(n => n.ParentEntityId == entity.PersistentId))
                    {
                        // The notch's new distance is measured from the entity's start to the
                        // notch's moved location on the updated entity, then converted to the
                        // notch's placement and distance units using the entity's arc length.
                        var newNotch = notch.Notch.WithPosition(notch.Notch.Position.WithDistance(ContinuousEntity.ConvertToNotchDistance(notch.Notch.Position.Placement, notch.Notch.Position.DistanceUnits, pattern.Value.Entities[i].GetArcLength(), pattern.Value.Entities[i].GetNotchDistance(elements[notch].Location))));
                        var newDynamicEntities = pattern.Value.Entities[i].DynamicEntities.ToList();
                        newDynamicEntities.Remove(notch.Notch);
                        newDynamicEntities.Add(newNotch);
                        pattern.Value.HasChanged = true;
                        pattern.Value.Entities[i] = pattern.Value.Entities[i].With(dynamicEntities: newDynamicEntities.AsReadOnly());
                    }
                }
            }
            // Only patterns flagged as changed are replaced; these lists hold the old patterns and
            // their rebuilt copies.
            var oldNotches = patterns.Keys.Where(p => patterns[p].HasChanged).ToList();
            var newNotches = oldNotches.Select(p => p.With(entities: new EntityCollection(patterns[p].Entities))).ToList();
            UndoRedoManager.SingleAction(
                new ReplacePatternHelper(oldNotches),
                new ReplacePatternHelper(newNotches),
                ReplacePatternsAction, report
            );
        }

        /// <summary>
        /// Swaps the whole current selection for the given elements as one undoable step; undo
        /// restores the earlier selection.
        /// </summary>
        public void ReplaceElementSelectionState(IEnumerable<Element> elements)
        {
            var oldList = Elements.Selected.ToList().AsReadOnly();
            var newList = elements.ToList().AsReadOnly();
            UndoRedoManager.SingleAction(oldList, newList,
                SetElementSelections, GetEmptyReport());
        }

        /// <summary>
        /// Deselection runs before selection, so an element in both lists ends up selected.
        /// </summary>
        private void SetElementSelections(ReadOnlyCollection<Element> deselectElements, ReadOnlyCollection<Element> selectElements)
        {
            foreach (var element in deselectElements)
            {
                Elements[element].SetSelectionState(false);
            }

            foreach (var element in selectElements)
            {
                Elements[element].SetSelectionState(true);
            }

            Canvas.Render();
            OnSelectedChanged();
            OnSelectedLocationChanged();
        }

        /// <summary>
        /// Exposes the inherited view check through the interface.
        /// </summary>
        bool ICadShotEditor.IsOutsideView(Point point) => IsOutsideView(point);

        /// <summary>
        /// Mutable per-pattern working state for ReplaceElements.
        /// </summary>
        private class ReplacementEntities
        {
            public List<ContinuousEntity> Entities;
            public bool HasChanged;
        }

        /// <summary>
        /// Signature of the canvas change handlers in the routing table; each handler casts the
        /// parameter to its own type.
        /// </summary>
        private delegate void ParameterBuilder(object parameter);
    }
}
