/*
 * Hosts a WPF image editor that draws separators, fiducial markers, fiducial errors, a nest
 * outline, an optional margin and regenerated pattern entities over a background bitmap, with each
 * element paired with its visual in Elements. User edits go through UndoRedoManager dual actions.
 * OnElementCollectionChanged turns each change kind into a canvas request, and
 * Canvas_ChangesRequested runs the matching pass: generation, regeneration from master or plain
 * regeneration, each calling the graphics helper to process fiducials and rebuild pattern
 * entities, or image reprocessing. After each pass the nest outline brushes and the alignment bar
 * are refreshed from the pattern bounds. OnApplyTemplate wires the parts, Loaded starts rendering
 * with undo execution blocked, the canvas initial request builds the background and alignment
 * visuals and permits execution, and Cleanup tears it down.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using SharpDX.Direct2D1;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.Imaging;
using Quaneren.Presentation.Core.Editors.Parameters;
using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Actions;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Quaneren.Presentation.Core.Rendering.Parameters;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Imaging;
using Quaneren.Presentation.Imaging.Actions.Reports;
using Quaneren.Presentation.Imaging.Helpers;
using Quaneren.Presentation.Imaging.States;
using Quaneren.Vision.ImageProcessing;
using Quaneren.PrintedGraphics.Editor.Elements;
using Quaneren.PrintedGraphics.Editor.Graphics;
using Quaneren.PrintedGraphics.Editor.Helpers;
using Quaneren.PrintedGraphics.Editor.Parameters;
using Quaneren.PrintedGraphics.Editor.Reports;
using Quaneren.PrintedGraphics.Editor.States;
using Quaneren.PrintedGraphics.Editor.Tools;
using Quaneren.PrintedGraphics.Editor.Tools.Separators;
using Quaneren.PrintedGraphics.Editor.Visuals;
using Quaneren.PrintedGraphics.Properties;
using PointF = SharpDX.Mathematics.Interop.RawVector2;
using SizeF = SharpDX.Mathematics.Interop.RawVector2;
using Canvas = Quaneren.Presentation.Core.Rendering.Canvas;
using Image = System.Windows.Controls.Image;
using Key = System.Windows.Input.Key;
using Point = System.Windows.Point;
using Size = System.Windows.Size;
using Bitmap = System.Drawing.Bitmap;
using Separator = Quaneren.PrintedGraphics.Editor.Elements.Separator;

namespace Quaneren.PrintedGraphics.Editor
{
    /// <summary>
    /// These parts are fetched in OnApplyTemplate through GetTemplatePart, which throws when a part
    /// is missing or has a different type, so a replacement template must supply all three.
    /// </summary>
    [TemplatePart(Name = "PART_View", Type = typeof(Grid))]
    [TemplatePart(Name = "PART_Canvas", Type = typeof(Canvas))]
    [TemplatePart(Name = "PART_Overlay", Type = typeof(Canvas))]
    public sealed class PrintShotEditor : BackgroundImageEditor, IPrintedGraphicsEditor
    {
        /// <summary>
        /// Maps each tool type to the state type that drives it. EnterTool reads this table and
        /// builds the tool and the state by reflection, so each new tool needs an entry here and
        /// matching constructors.
        /// </summary>
        private static readonly Dictionary<Type, Type> ToolStateTypes = new Dictionary<Type, Type>
        {
            { typeof(AddRemoveMarkersTool), typeof(AddRemoveMarkers) },
            { typeof(AddHorizontalSeparatorTool), typeof(AddHorizontalSeparator) },
            { typeof(AddVerticalSeparatorTool), typeof(AddVerticalSeparator) },
            { typeof(AddMarginTool), typeof(AddMargin) },
            { typeof(AddMasterMarkerTool), typeof(AddMasterMarker) }
        };

        /// <summary>
        /// The undo history is created per editor instance. Cleanup clears it only after the
        /// template parts are released.
        /// </summary>
        public override Manager UndoRedoManager { get; set; } = new Manager(new PrimeReport(Properties.Resources.PrintShot, Properties.Resources.PrintedGraphicsReportDescription, "PrintShot", ""));

        /// <summary>
        /// Non-null while the spatial grid overlay is drawn. BuildSpatialGrid and
        /// ToggleSpatialGridRendering read it to decide whether to rebuild or to remove the
        /// overlay.
        /// </summary>
        private SpatialGridVisual<IHitTestableVisual> _spatialGridVisual;

        /// <summary>
        /// Holds the margin line descriptions that are currently on the canvas, or null when no
        /// margin is shown. AddMarginAction and RemoveMarginAction swap this value with the
        /// helper's saved descriptions on every apply and revert.
        /// </summary>
        private IReadOnlyCollection<RenderDescription> _marginDescriptions = null;

        private readonly GraphicsConfirmationHelper _helper;

        /// <summary>
        /// The five alignment graphics are created together in BuildAlignmentVisuals.
        /// HasAlignmentBarVisual requires all five to be non-null before any of them is touched.
        /// </summary>
        private AlignmentBarGraphic _alignmentBarGraphic;
        private AlignmentStopLineGraphic _alignmentMinStopGraphic, _alignmentMaxStopGraphic;
        private AlignmentArrowArrayGraphic _alignmentMinArrowGraphic, _alignmentMaxArrowGraphic;

        static PrintShotEditor()
        {
            // Points the default style key at this type, so the control picks up the style that
            // supplies the PART_ template.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(PrintShotEditor), new FrameworkPropertyMetadata(typeof(PrintShotEditor)));
        }

        /// <summary>
        /// The base receives the helper's tool map. Elements uses the print-shot visual dictionary
        /// that the rest of the class indexes by element. Editor_Loaded is attached so the render
        /// thread can start once the control is in the tree.
        /// </summary>
        public PrintShotEditor(GraphicsConfirmationHelper helper) : base(helper.ToolMap)
        {
            _helper = helper;
            Elements = new PrintShotVisualDictionary();
            Loaded += this.Editor_Loaded;
        }

        /// <summary>
        /// Teardown order matters. Input and bindings are detached first. Canvas-side resources are
        /// then released through canvas requests and a queued dispatch, and the render thread is
        /// stopped last, after those requests are queued.
        /// </summary>
        public override void Cleanup()
        {
            //Prevent execution first, since no context change event will be triggered by changing tool maps.
            UndoRedoManager.PreventExecutionFrom(this);

            //Disable mouse and keyboard input
            InputEventManager.Register(false);

            //Clear all template bindings
            BindingOperations.ClearAllBindings(this);

            //Cancel factory build
            if (_factoryCts != null && !_factoryCts.IsCancellationRequested)
                _factoryCts.Cancel();

            //Clear spatial grid
            SpatialGrid = null;

            // All five alignment graphics are disposed only when all five exist. They exist only
            // if an AlignmentArea was set when the canvas made its initial request.
            if (HasAlignmentBarVisual) //Dispose alignment visuals
            {
                _alignmentBarGraphic.Dispose();
                _alignmentMinStopGraphic.Dispose();
                _alignmentMaxStopGraphic.Dispose();
                _alignmentMinArrowGraphic.Dispose();
                _alignmentMaxArrowGraphic.Dispose();
            }

            //Dispose margin line descriptions
            if (_marginDescriptions != null)
            {
                Canvas.RemoveRenderDescriptions(_marginDescriptions);
                // Clearing the field makes ToggleMarginVisibility return early after cleanup
                // instead of touching removed descriptions.
                _marginDescriptions = null;
            }

            //Clear spatial grid visual and background image
            Canvas.RequestChanges(new BuildSpatialGridVisualParameter<IHitTestableVisual>());
            // An empty spatial grid parameter makes BuildSpatialGridVisual remove the overlay
            // without building a new one. The disposal of the background, the image and the
            // elements is also handed to the canvas as a parameter instead of running here.
            Canvas.RequestChanges(new LocalFunctionParameter(() =>
            {
                _background?.Dispose();
                if (BackgroundImage != null)
                    BackgroundImage.Dispose();

                Elements.Dispose();
            }));

            //Clear template parts
            Canvas.QueueDispatch(() =>
            {
                ClearTemplateParts();

                // The undo history is cleared in the same queued dispatch, after the canvas
                // handlers have been unhooked.
                UndoRedoManager.ClearAll();
            });

            //Stop render thread
            Canvas.StopRenderThread();
        }

        /// <summary>
        /// Exposes the same graphics confirmation helper that was given to the constructor, typed
        /// as the interface.
        /// </summary>
        public IPrintedGraphicsHelper Helper => _helper;

        /// <summary>
        /// Nest width and length feed GetNestOutlineElement, so they must be set before the initial
        /// elements are added. Width runs along Y and length along X.
        /// </summary>
        public double NestWidth { get; set; }
        public double NestLength { get; set; }

        /// <summary>
        /// Both views filter the Elements keys on every enumeration, so they reflect adds and
        /// removes made earlier in the same method.
        /// </summary>
        public IEnumerable<MarkerElement> Markers => Elements.Keys.OfType<MarkerElement>();
        public IEnumerable<Separator> Separators => Elements.Keys.OfType<Separator>();

        #region Dependency properties

        public AlignmentArea AlignmentArea
        {
            get => (AlignmentArea)GetValue(AlignmentAreaProperty);
            set => SetValue(AlignmentAreaProperty, value);
        }

        /// <summary>
        /// The default is null, and no change callback is registered. Within this class the
        /// alignment graphics are built only in Canvas_InitialRequested, and only when this value
        /// is non-null at that moment.
        /// </summary>
        public static readonly DependencyProperty AlignmentAreaProperty = DependencyProperty.Register(nameof(AlignmentArea), typeof(AlignmentArea), typeof(PrintShotEditor), new PropertyMetadata(null));

        #endregion

        /// <summary>
        /// Converts each separator's canvas location to transformed image coordinates. A vertical
        /// separator keeps X and a horizontal one keeps Y, and both lists come back sorted
        /// ascending. For example, vertical separators at image X 300 and 100 yield {100, 300}.
        /// </summary>
        public void GetSeparatorLocations(out IReadOnlyList<double> verticalSeparators, out IReadOnlyList<double> horizontalSeparators)
        {
            var xSeparators = new List<double>();
            var ySeparators = new List<double>();

            foreach (var curSep in Separators)
            {
                var transformedImagePoint = GetTransformedImagePointFromCanvasPoint(curSep.Location.ToPoint());
                if (curSep.IsVertical)
                    xSeparators.Add(transformedImagePoint.X);
                else
                    ySeparators.Add(transformedImagePoint.Y);
            }

            verticalSeparators = xSeparators.OrderBy(d => d).ToList();
            horizontalSeparators = ySeparators.OrderBy(d => d).ToList();
        }

        /// <summary>
        /// Returns null rather than an empty list when no pattern has been generated. Otherwise
        /// each entity collection is cloned, so callers do not share the editor's instances.
        /// </summary>
        public IReadOnlyList<TransformedEntityCollection> GetPatternEntities()
        {
            var patternEntities = Elements.Keys.OfType<PatternEntities>().ToList();

            return !patternEntities.Any()
                ? null
                : patternEntities.Select(e => e.Entities.Clone()).ToList();
        }

        /// <summary>
        /// Returns early without unsubscribing when a template part is missing or in design mode,
        /// so a later Loaded retries. On success the handler removes itself, so the render thread
        /// is started once.
        /// </summary>
        private void Editor_Loaded(object sender, RoutedEventArgs e)
        {
            if (View == null || Canvas == null || DesignerProperties.GetIsInDesignMode(new DependencyObject()))
                return;

            // Undo and redo stay blocked from this editor until Canvas_InitialRequested has built
            // the background and calls PermitExecutionFrom.
            UndoRedoManager.PreventExecutionFrom(this);

            Canvas.StartRenderThread(View.ActualWidth, View.ActualHeight);

            Loaded -= this.Editor_Loaded;
        }

        /// <summary>
        /// Chooses which canvas request follows a change. Initial elements trigger a full
        /// generation. Any separator add, remove or move re-splits the image into sections. A
        /// master marker triggers a two-pass regeneration. Every other change, including null,
        /// triggers a plain regeneration.
        /// </summary>
        protected override void OnElementCollectionChanged(object elementChanges)
        {
            if (elementChanges == PrintShotChanges.InitialElements)
                Canvas.RequestChanges(new GenerateEntitiesParameter());
            else if (elementChanges == PrintShotChanges.AddSeparators || elementChanges == PrintShotChanges.RemoveSeparators || elementChanges == PrintShotChanges.MoveSeparators)
                Canvas.RequestChanges(new ReprocessImageSectionsParameter());
            else if (elementChanges == PrintShotChanges.AddMasterMarker)
                Canvas.RequestChanges(new RegenerateEntitiesFromMasterParameter());
            else
                Canvas.RequestChanges(new RegenerateEntitiesParameter());

            OnSelectedChanged();

            base.OnElementCollectionChanged(elementChanges);
        }

        #region Visual building methods

        /// <summary>
        /// Builds a fresh visual per element type and throws ArgumentException for any element type
        /// that is not listed.
        /// </summary>
        protected override ElementVisual CreateElementVisual(Element element)
        {
            switch (element)
            {
                case MarkerElement markerElement:
                {
                    var visual = new MarkerVisual(markerElement, this);
                    // A master marker is hidden when the helper reports that the pattern is part
                    // of the master fiducial pattern. The element stays in the collection and only
                    // its visual is invisible.
                    if (markerElement.IsMaster && _helper.PatternPartOfMasterFiducialPattern)
                        visual.SetVisibility(false);
                    return visual;
                }
                case ErrorElement errorElement:
                    return new ErrorVisual(errorElement, this);
                case PatternEntities patternEntities:
                    return new Visuals.PatternVisual(patternEntities, this, this, SharpDX.Matrix3x2.Identity);
                case Separator separator:
                    return new SeparatorVisual(separator, this);
                case TriangleElement triangleElement:
                    return new TriangleVisual(triangleElement, this);
                case NestOutline nestOutline:
                    return new NestOutlineVisual(nestOutline, this);
                default:
                    throw new ArgumentException("Unsupported element type.");
            }
        }

        /// <summary>
        /// Same mapping as the overload above, but the old visual is passed on so the new one can
        /// be built from it. Pattern visuals ignore oldVisual and are always rebuilt from the
        /// entities.
        /// </summary>
        protected override ElementVisual CreateElementVisual(Element element, ElementVisual oldVisual)
        {
            switch (element)
            {
                case MarkerElement markerElement:
                {
                    var visual = new MarkerVisual(markerElement, oldVisual, this);
                    if (markerElement.IsMaster && _helper.PatternPartOfMasterFiducialPattern)
                        visual.SetVisibility(false);
                    return visual;
                }
                case ErrorElement errorElement:
                    return new ErrorVisual(errorElement, oldVisual, this);
                case PatternEntities patternEntities:
                    return new Visuals.PatternVisual(patternEntities, this, this, SharpDX.Matrix3x2.Identity);
                case Separator separator:
                    return new SeparatorVisual(separator, oldVisual, this);
                case TriangleElement triangleElement:
                    return new TriangleVisual(triangleElement, oldVisual, this);
                case NestOutline nestOutline:
                    return new NestOutlineVisual(nestOutline, oldVisual, this);
                default:
                    throw new ArgumentException("Unsupported element type.");
            }
        }

        #endregion

        #region Operation report methods

        /// <summary>
        /// The report chosen depends on both the operation type and the change tag. An Add,
        /// CommitDraggedElements or Remove with an unknown tag throws ArgumentOutOfRangeException.
        /// </summary>
        public override OperationReport GetOperationReport(OperationReportType type, object elementChanges, IReadOnlyCollection<Element> elements)
        {
            var markers = elements.OfType<MarkerElement>().ToList();
            var separators = elements.OfType<Separator>().ToList();

            switch (type)
            {
                case OperationReportType.Add:
                    // Only the first separator is reported, so an AddSeparators call must include
                    // at least one separator or indexing fails.
                    if (elementChanges == PrintShotChanges.AddSeparators) return new AddSeparatorsReport(separators[0]);
                    if (elementChanges == PrintShotChanges.AddMarkers) return new AddMarkersReport(markers);
                    if (elementChanges == PrintShotChanges.AddApproximateMarkers) return new AddApproximateMarkersReport();
                    if (elementChanges == PrintShotChanges.AddMargin) return new AddMarginReport();
                    throw new ArgumentOutOfRangeException(nameof(elementChanges), elementChanges, null);
                case OperationReportType.CommitDraggedElements:
                    if (elementChanges == PrintShotChanges.MoveSeparators) return new CommitDraggedSeparatorsReport(separators[0]);
                    if (elementChanges == PrintShotChanges.MoveMarkers) return new CommitDraggedMarkersReport(markers);
                    throw new ArgumentOutOfRangeException(nameof(elementChanges), elementChanges, null);
                case OperationReportType.DeselectAll:
                    return new DeselectAllReport();
                case OperationReportType.MoveIncrement:
                    // Separator reports take priority. If any separator is among the elements, the
                    // marker list is ignored even when it is non-empty.
                    return separators.Any() ? (OperationReport)new MoveSeparatorIncrementReport(separators) : new MoveMarkersIncrementReport(markers);
                case OperationReportType.Remove:
                    if (elementChanges == PrintShotChanges.RemoveSeparators) return new RemoveSeparatorsReport(separators);
                    if (elementChanges == PrintShotChanges.RemoveMarkers) return new RemoveMarkersReport(markers);
                    if (elementChanges == PrintShotChanges.RemoveMargin) return new RemoveMarginReport();
                    throw new ArgumentOutOfRangeException(nameof(elementChanges), elementChanges, null);
                case OperationReportType.Select:
                    return separators.Any() ? (OperationReport)new SelectSeparatorsReport(separators) : new SelectMarkersReport(markers);
                case OperationReportType.SelectAll:
                    return new SelectAllMarkersReport();
                case OperationReportType.SelectByMarquee:
                    return new SelectMarkersByMarqueeReport(markers);
                default:
                    throw new ArgumentOutOfRangeException(nameof(type), type, null);
            }
        }

        #endregion

        #region State methods

        /// <summary>
        /// Raised after EnterTool succeeds and after a cancelling ExitTool, so listeners can
        /// refresh tool buttons.
        /// </summary>
        public event EventHandler ToolChanged;

        /// <summary>
        /// Only a tool state has tool cleanup; in any other state this does nothing.
        /// </summary>
        private void TryCleanupToolState()
        {
            (CurrentState as IToolState)?.CleanupTool();
        }
        
        /// <summary>
        /// Tools can be entered only from idle navigation or no state. A call made while a tool is
        /// active returns false instead of switching.
        /// </summary>
        private bool CanEnterTool()
        {
            return CurrentState is ViewerNavigation || CurrentState is None;
        }

        /// <summary>
        /// Example: AddMarginTool maps to AddMargin, so the editor constructs new
        /// AddMarginTool(this) and then new AddMargin(tool), makes that the current state and
        /// raises ToolChanged.
        /// </summary>
        public bool EnterTool(Type toolType)
        {
            if (!CanEnterTool())
                return false;

            TryCleanupToolState();

            // A tool type missing from ToolStateTypes throws KeyNotFoundException here.
            var stateType = ToolStateTypes[toolType];
            var stateConstructorInfo = stateType.GetConstructor(new[] { toolType });
            // The tool constructor is looked up by this editor's runtime type, so the tool must
            // declare a constructor whose parameter is exactly that type. Otherwise
            // InvalidOperationException is thrown.
            var toolTypeConstructorInfo = toolType.GetConstructor(new[] { GetType() });
            if (stateConstructorInfo == null || toolTypeConstructorInfo == null)
                throw new InvalidOperationException();

            var tool = toolTypeConstructorInfo.Invoke(new object[] { this });

            var newState = (IToolState)stateConstructorInfo.Invoke(new object[] { tool });
            CurrentState = (State)newState;

            ToolChanged?.Invoke(this, EventArgs.Empty);
            return true;
        }

        /// <summary>
        /// Only a cancelling exit resets to None. A non-cancelling exit leaves the current state
        /// unchanged.
        /// </summary>
        public override void ExitTool(bool cancel)
        {
            if (!cancel)
                return;

            CurrentState = new None();

            ToolChanged?.Invoke(this, EventArgs.Empty);
        }

        #endregion

        /// <summary>
        /// Inverse of GetSeparatorLocations. Each image coordinate is placed on the canvas with the
        /// other axis set to 0. Vertical separators come first, then horizontal ones, and values
        /// are yielded lazily.
        /// </summary>
        private IEnumerable<Element> GetSeparatorElements(IEnumerable<double> xSeparators, IEnumerable<double> ySeparators)
        {
            foreach (var curSep in xSeparators.Select(s => new Separator(GetCanvasPointFromTransformedImagePoint(new Point(s, 0)).ToPoint(), true)))
                yield return curSep;
            foreach (var curSep in ySeparators.Select(s => new Separator(GetCanvasPointFromTransformedImagePoint(new Point(0, s)).ToPoint(), false)))
                yield return curSep;
        }

        /// <summary>
        /// The outline is centred half a length and half a width from the printed graphics origin.
        /// For example, with the origin at (0,0), length 10 and width 4, the centre is (5,2).
        /// </summary>
        private NestOutline GetNestOutlineElement()
        {
            return new NestOutline(_helper.GetPrintedGraphicsOriginPoint() + new Point2d(NestLength * 0.5, NestWidth * 0.5), NestWidth, NestLength);
        }

        /// <summary>
        /// Does nothing when no nest outline exists. Otherwise the outline's brushes are switched
        /// to the out-of-bounds look when any pattern fails to fit.
        /// </summary>
        private void UpdateNestOutline(PatternEntities entities)
        {
            var nestOutline = Elements.Keys.OfType<NestOutline>().FirstOrDefault();
            if (nestOutline == null)
                return;

            var bottomLeft = _helper.GetPrintedGraphicsOriginPoint();
            var nestBounds = new RectangularBounds(bottomLeft, new Point2d(bottomLeft.X + nestOutline.Length, bottomLeft.Y + nestOutline.Width));
            // The nest rectangle runs from the origin to origin plus (Length, Width). Every
            // existing pattern and the new one must lie inside it for allFit to be true.
            var allFit = Elements.Keys.OfType<PatternEntities>().Concat(new[] { entities }).All(p => nestBounds.Contains(p.Entities.Entities.GetBounds()));
            (Elements[nestOutline] as NestOutlineVisual)?.UpdateBoundsBrushes(!allFit);
        }

        /// <summary>
        /// Converts fiducial errors lazily, so the exception for an unknown error type is raised
        /// only when the sequence is enumerated.
        /// </summary>
        private static IEnumerable<Element> GetElementsFromErrors(IEnumerable<FiducialError> errors, bool addMissingMarkers, bool removeFalsePositives, bool addFalsePositiveMarker)
        {
            foreach (var fiducialError in errors)
            {
                switch (fiducialError.ErrorType)
                {
                    // A missing design fiducial becomes either a marker at the expected location
                    // or an error element, depending on addMissingMarkers.
                    case FiducialErrorType.UnMappedDesign:
                        if (addMissingMarkers)
                            yield return new MarkerElement(fiducialError.Location, false);
                        else
                            yield return new ErrorElement(fiducialError);
                        break;
                    // An unexpected editor fiducial yields nothing when removeFalsePositives is
                    // set. Otherwise it yields an error element and, if requested, a marker as
                    // well.
                    case FiducialErrorType.UnMappedEditor:
                        if (!removeFalsePositives)
                        {
                            yield return new ErrorElement(fiducialError);
                            if (addFalsePositiveMarker)
                                yield return new MarkerElement(fiducialError.Location, false);
                        }
                        break;
                    // Mis-mapped errors produce no element at all.
                    case FiducialErrorType.MisMapped:
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        /// <summary>
        /// Rebuilds the margin from the saved settings. Start and end serve as both the previous
        /// and the new corners, and no markers are filtered.
        /// </summary>
        private void TryAddInitialMargin()
        {
            if (_helper.Settings.IncludeMargin)
                AddMarginAction(new MarginHelper(true, _helper.Settings.MarginStartPoint, _helper.Settings.MarginEndPoint, _marginDescriptions, _helper.Settings.MarginStartPoint, _helper.Settings.MarginEndPoint, new Element[0], new Element[0]));
        }

        /// <summary>
        /// Unlike AddInitialElements, markers come straight from detected circle locations in
        /// inches rather than from section processing results.
        /// </summary>
        public void AddInitialFoundCircles(IReadOnlyList<ImageCircleLocation> circlePoints, IReadOnlyList<double> xSeparators, IReadOnlyList<double> ySeparators)
        {
            var addElements = new List<Element>();

            //Add the separators
            addElements.AddRange(GetSeparatorElements(xSeparators, ySeparators));

            //Add the nest outline
            addElements.Add(GetNestOutlineElement());

            //Add the found circles
            addElements.AddRange(circlePoints.Select(p => new MarkerElement(p.InchesLocation, false)));
            
            // The change tag is null, so OnElementCollectionChanged would map it to a plain
            // regeneration, not to the initial generation.
            AddElementsAction(new AddElementsHelper(addElements, null, false));

            TryAddInitialMargin();
        }

        /// <summary>
        /// Builds separators, the nest outline, the valid fiducials of every current section and
        /// their errors. The start-up settings decide whether missing fiducials become markers and
        /// whether false positives are dropped; kept false positives always get a marker too.
        /// </summary>
        public void AddInitialElements(IReadOnlyList<double> xSeparators, IReadOnlyList<double> ySeparators)
        {
            //Add the separators
            var addElements = new List<Element>();
            addElements.AddRange(GetSeparatorElements(xSeparators, ySeparators));

            addElements.Add(GetNestOutlineElement());

            foreach (var imageSection in _helper.CurrentSections)
            {
                //Add the fiducials
                addElements.AddRange(imageSection.LastProcessingResult.ValidEditorFiducials.Select(f => new MarkerElement(f)));

                //Add the errors
                addElements.AddRange(GetElementsFromErrors(imageSection.LastProcessingResult.FiducialErrors, _helper.Settings.AddMissingMarkersOnStart, _helper.Settings.RemoveFalsePositivesOnStart, true));
            }

            // Tagged InitialElements, which OnElementCollectionChanged maps to a
            // GenerateEntitiesParameter request.
            AddElementsAction(new AddElementsHelper(addElements, PrintShotChanges.InitialElements, true));

            TryAddInitialMargin();
        }

        /// <summary>
        /// Collects a marker for every missing design fiducial across all sections. If none are
        /// found, no undo operation is recorded.
        /// </summary>
        public void AddApproximateFiducialMarkers()
        {
            var addElements = new List<MarkerElement>();

            foreach (var imageSection in _helper.CurrentSections)
                addElements.AddRange(imageSection.LastProcessingResult.FiducialErrors.Where(e => e.ErrorType == FiducialErrorType.UnMappedDesign).Select(e => new MarkerElement(e.Location, false)));

            if (!addElements.Any())
                return;

            var helper = new AddElementsHelper(addElements, PrintShotChanges.AddApproximateMarkers, true);

            // The redo delegate adds the markers and the undo delegate removes them, so the
            // operation can be toggled from the undo history.
            UndoRedoManager.DualAction(helper, RemoveElementsAction, AddElementsAction, GetOperationReport(OperationReportType.Add, helper.ElementChanges, addElements));
        }

        public void RemoveFalsePositiveFiducialMarkers()
        {
            var removeElements = new List<MarkerElement>();

            // For each unexpected editor fiducial, the first marker within 0.011 of its location
            // is taken. Errors with no nearby marker are skipped.
            foreach (var imageSection in _helper.CurrentSections)
                removeElements.AddRange(imageSection.LastProcessingResult.FiducialErrors.Where(e => e.ErrorType == FiducialErrorType.UnMappedEditor)
                    .Select(error => Markers.FirstOrDefault(m => m.Location.IsWithinCircle(error.Location, 0.011)))
                    .Where(marker => marker != null));

            if (!removeElements.Any())
                return;

            // The add helper is reused for removal. Here AddElementsAction is the undo delegate
            // and RemoveElementsAction the redo delegate.
            var helper = new AddElementsHelper(removeElements, PrintShotChanges.RemoveMarkers, true);

            UndoRedoManager.DualAction(helper, AddElementsAction, RemoveElementsAction, GetOperationReport(OperationReportType.Remove, helper.ElementChanges, removeElements));
        }

        /// <summary>
        /// Undoing this operation throws InvalidOperationException, so it only ever runs forward.
        /// </summary>
        public void ReplaceAllVisuals(RetakeImageHelper helper, OperationReport report)
        {
            UndoRedoManager.DualAction(helper, h => { throw new InvalidOperationException("This action has a locked report cannot be undone."); }, ReplaceAllVisualsAction, report);
        }

        /// <summary>
        /// Swaps the background bitmap without disposing the old background descriptions, removes
        /// every element, then rebuilds the initial set from the retake helper's separators.
        /// </summary>
        private void ReplaceAllVisualsAction(RetakeImageHelper helper)
        {
            //Rebuild the background image visual with the new image
            RebuildBackgroundVisual(helper.Image, false);

            //Remove all remaining elements
            RemoveElementsAction(new AddElementsHelper(Elements.Keys.ToList(), null, false));

            // With master marker selection set up, markers come from the detected circles.
            // Otherwise they come from section processing.
            if (helper.SetupMasterMarkerSelection)
                AddInitialFoundCircles(helper.CircleLocations, helper.VerticalSeparators, helper.HorizontalSeparators);
            else
                AddInitialElements(helper.VerticalSeparators, helper.HorizontalSeparators);
        }

        /// <summary>
        /// Markers outside the new margin rectangle are removed, and filtered margin points inside
        /// it are turned back into markers. The settings and descriptions from before the change
        /// are captured in the helper for undo.
        /// </summary>
        public void AddMargin(Point start, Point end)
        {
            var bounds = new RectangularBounds(start.ToPoint(), end.ToPoint());

            var currentMarkers = Markers.Where(m => !bounds.Contains(m.Location)).ToList();
            var addMarkers = _helper.FilteredMarginPoints.Where(m => bounds.Contains(m)).Select(p => new MarkerElement(p, false)).ToList();

            // The cleanup delegate lets the render descriptions that drop out of the undo history
            // be disposed.
            UndoRedoManager.DualAction(new MarginHelper(_helper.Settings.IncludeMargin, _helper.Settings.MarginStartPoint, _helper.Settings.MarginEndPoint,
                _marginDescriptions, start, end, currentMarkers, addMarkers), RemoveMarginAction, AddMarginAction,
                GetOperationReport(OperationReportType.Add, PrintShotChanges.AddMargin, currentMarkers), CleanupAddMarginAction);
        }

        /// <summary>
        /// All filtered margin points are restored as markers. The helper records no margin and
        /// zero corners as the state to apply, and the current margin corners for undo.
        /// </summary>
        public void RemoveMargin()
        {
            var currentMarkers = _helper.FilteredMarginPoints.Select(p => new MarkerElement(p, false)).ToList();

            UndoRedoManager.DualAction(new MarginHelper(false, new Point(), new Point(), null, _helper.Settings.MarginStartPoint, _helper.Settings.MarginEndPoint,
               currentMarkers, new Element[0]), AddMarginAction, RemoveMarginAction,
                GetOperationReport(OperationReportType.Remove, PrintShotChanges.RemoveMargin, currentMarkers), CleanupRemoveMarginAction);
        }

        /// <summary>
        /// Used both as the redo for AddMargin and as the undo for RemoveMargin. It writes the
        /// margin into settings, shows its lines and moves markers between the editor and the
        /// filtered margin point list.
        /// </summary>
        private void AddMarginAction(MarginHelper helper)
        {
            _helper.Settings.IncludeMargin = true;
            _helper.Settings.MarginStartPoint = helper.Start;
            _helper.Settings.MarginEndPoint = helper.End;

            // On a repeat apply the descriptions saved by the previous revert are reused instead
            // of being rebuilt.
            var descriptions = helper.CurrentDescriptions ?? MarginGraphic.BuildMarginDescriptions(this, helper.Start, helper.End);

            //Add the line rendering
            if (helper.PreviousDescriptions != null)
                Canvas.ReplaceRenderDescriptions(helper.PreviousDescriptions, descriptions, isDisposing: false);
            else
                Canvas.AddRenderDescriptions(descriptions);

            // Stored on both the helper and the field, so the next revert knows which descriptions
            // to take off the canvas.
            helper.CurrentDescriptions = descriptions;
            _marginDescriptions = descriptions;

            var remove = helper.RemovedElements.Any();
            var add = helper.AddedElements.Any();

            if (remove)
            {
                // The removed markers' locations are kept in the filtered margin point list, so a
                // later margin change or undo can bring them back.
                _helper.FilteredMarginPoints.AddRange(helper.RemovedElements.Select(e => e.Location));
                // Removing elements keeps their backing visuals (the editor's remove action does not
                // dispose them), so undo can re-add these same elements.
                RemoveElementsAction(new AddElementsHelper(helper.RemovedElements, null, false));
            }

            // Points that become markers are taken out of the filtered list, so the same location
            // is never both a marker and a filtered point.
            if (add)
            {
                foreach (var element in helper.AddedElements)
                    _helper.FilteredMarginPoints.Remove(element.Location);

                AddElementsAction(new AddElementsHelper(helper.AddedElements, null, false));
            }
        }

        /// <summary>
        /// Mirror of AddMarginAction. It restores the previous settings and descriptions and
        /// reverses both marker moves.
        /// </summary>
        private void RemoveMarginAction(MarginHelper helper)
        {
            _helper.Settings.IncludeMargin = helper.PreviousEnabled;
            _helper.Settings.MarginStartPoint = helper.PreviousStart;
            _helper.Settings.MarginEndPoint = helper.PreviousEnd;

            //Remove the line rendering
            if (helper.PreviousDescriptions != null)
                Canvas.ReplaceRenderDescriptions(_marginDescriptions, helper.PreviousDescriptions, isDisposing: false);
            else
                Canvas.RemoveRenderDescriptions(_marginDescriptions, isDisposing: false);

            // The margin descriptions just taken off the canvas are saved on the helper, and
            // AddMarginAction reuses them on redo.
            helper.CurrentDescriptions = _marginDescriptions;
            _marginDescriptions = helper.PreviousDescriptions;

            var remove = helper.RemovedElements.Any();
            var add = helper.AddedElements.Any();

            // Markers that the apply removed are re-added and their locations dropped from the
            // filtered list. Markers that the apply added go back to being filtered points.
            if (remove)
            {
                foreach (var element in helper.RemovedElements)
                    _helper.FilteredMarginPoints.Remove(element.Location);

                AddElementsAction(new AddElementsHelper(helper.RemovedElements, null, false));
            }

            if (add)
            {
                _helper.FilteredMarginPoints.AddRange(helper.AddedElements.Select(e => e.Location));
                RemoveElementsAction(new AddElementsHelper(helper.AddedElements, null, false));
            }
        }

        /// <summary>
        /// Disposes whichever descriptions the operation can no longer show. If the add is applied,
        /// that is the replaced previous set; if it is reverted, that is the set it added.
        /// </summary>
        private void CleanupAddMarginAction(Operation operation)
        {
            var op = (DualActionOperation<MarginHelper>)operation;
            if (operation.AreChangesCurrentlyApplied)
            {
                if (op.Item.PreviousDescriptions != null)
                    foreach (var renderDescription in op.Item.PreviousDescriptions)
                        renderDescription.DisposeUnsafe();
            }
            else
            {
                foreach (var renderDescription in op.Item.CurrentDescriptions)
                    renderDescription.DisposeUnsafe();
            }
        }

        /// <summary>
        /// Only an applied removal holds descriptions that are off the canvas. A reverted removal
        /// has put them back on the canvas, so nothing is disposed.
        /// </summary>
        private void CleanupRemoveMarginAction(Operation operation)
        {
            if (!operation.AreChangesCurrentlyApplied)
                return;

            foreach (var renderDescription in ((DualActionOperation<MarginHelper>)operation).Item.CurrentDescriptions)
                renderDescription.DisposeUnsafe();
        }

        /// <summary>
        /// Only visibility flags change. The canvas redraws immediately only when render is true.
        /// </summary>
        public void ToggleMarginVisibility(bool visible, bool render)
        {
            if (_marginDescriptions == null)
                return;

            foreach (var renderDescription in _marginDescriptions)
                renderDescription.IsVisible = visible;

            if (render)
                Canvas.Render();
        }

        /// <summary>
        /// Skips the request when there is no canvas, no grid or an empty grid bounds.
        /// </summary>
        private void RequestBuildingSpatialGridVisual()
        {
            if (Canvas == null || SpatialGrid == null || SpatialGrid.Bounds.IsEmpty)
                return;

            Canvas.RequestChanges(new BuildSpatialGridVisualParameter<IHitTestableVisual>(SpatialGrid));
        }

        /// <summary>
        /// Acts as a toggle. An existing overlay is removed through an empty parameter; otherwise
        /// an overlay is built from the current grid.
        /// </summary>
        public void ToggleSpatialGridRendering()
        {
            if (_spatialGridVisual != null)
                Canvas.RequestChanges(new BuildSpatialGridVisualParameter<IHitTestableVisual>());
            else
                RequestBuildingSpatialGridVisual();
        }

        /// <summary>
        /// Indexes every element visual by its hit-testable bounds over the whole canvas, with
        /// cells 0.0195 by 0.0195. The overlay is rebuilt only if it is currently shown.
        /// </summary>
        public override void BuildSpatialGrid()
        {
            SpatialGrid = new SpatialGrid<IHitTestableVisual>(Canvas.Bounds.ToRectangularBounds(), Elements.Values.Cast<IHitTestableVisual>().ToList(),
                v => ((ElementVisual)v).GetHitTestableBounds(), new Size(0.0195, 0.0195), 10);

            if (_spatialGridVisual != null)
                RequestBuildingSpatialGridVisual();
        }

        /// <summary>
        /// Unions the bounds of all selected visuals and zooms to them. The guard matters because
        /// Aggregate throws on an empty selection.
        /// </summary>
        public override void ZoomSelected()
        {
            if (!CanZoomSelected())
                return;

            var bounds = Elements.Selected.Select(p => Elements[p].Bounds).Aggregate((b1, b2) => b1.Union(b2));
            Canvas.ZoomTo(bounds);
        }

        public override bool CanZoomSelected()
        {
            return Canvas != null && Elements.Selected.Count > 0;
        }

        /// <summary>
        /// Builds pattern entities for the first time from section processing. Elements are added
        /// straight to Elements, not through the undo manager, and all new descriptions are pushed
        /// to the canvas in one call.
        /// </summary>
        private void GenerateEntities()
        {
            var updateDescriptions = new RenderDescriptions();

            IEnumerable<ProcessedFiducialResult> fiducialResults;
            // The stored section results are reused when the start-up settings keep missing
            // fiducials out and drop false positives, or when no section has a missing or
            // unexpected fiducial. Otherwise the current markers are processed again.
            if ((!_helper.Settings.AddMissingMarkersOnStart && _helper.Settings.RemoveFalsePositivesOnStart) || !_helper.CurrentSections.SelectMany(s => s.LastProcessingResult.FiducialErrors).Any(e => e.ErrorType == FiducialErrorType.UnMappedDesign || e.ErrorType == FiducialErrorType.UnMappedEditor))
            {
                fiducialResults = _helper.CurrentSections.Select(s => s.LastProcessingResult);
            }
            else
            {
                // Current markers include those added for missing fiducials or false positives, so
                // reprocessing accounts for them.
                var elementFiducials = Markers.Select(m => m.GetFiducialLocation()).ToList();
                var fiducialResult = _helper.ProcessFiducials(elementFiducials);
                fiducialResults = fiducialResult;
            }

            foreach (var result in fiducialResults)
            {
                //Regenerate the entities based off the found fiducials if this section can regenerate its entities
                if (result.CanRegenerateEntities)
                {
                    var regeneratedEntities = _helper.RegenerateEntities(result);
                    if (regeneratedEntities == null || !regeneratedEntities.Entities.Any())
                        continue;

                    var patternEntities = new PatternEntities(regeneratedEntities);
                    var newVisual = CreateElementVisual(patternEntities);

                    // The pattern is registered before UpdateNestOutline runs, so the fit check
                    // sees it among the existing patterns.
                    Elements.Add(patternEntities, newVisual);
                    updateDescriptions.AddRange(newVisual.RenderDescriptions);

                    UpdateNestOutline(patternEntities);
                }
            }

            // Descriptions are collected and added in one batch instead of one canvas call per
            // pattern.
            if (updateDescriptions.Any())
                Canvas.AddRenderDescriptions(updateDescriptions);

            UpdateAlignmentVisual();
        }

        /// <summary>
        /// Runs two processing passes. The first finds sections that contain a master fiducial; the
        /// second reprocesses the combined fiducials to rebuild patterns, markers and errors. All
        /// errors and patterns are replaced in a single canvas swap.
        /// </summary>
        private void RegenerateEntitiesFromMaster()
        {
            var addElements = new List<Element>();
            var removeElements = new List<Element>();
            var newDescriptions = new RenderDescriptions();
            var removeDescriptions = new RenderDescriptions();

            // This snapshot of marker fiducials is also used later to skip fiducials that already
            // have a marker within FiducialDiameter.
            var elementFiducials = Markers.Select(m => m.GetFiducialLocation()).ToList();

            var removeError = Elements.Keys.OfType<ErrorElement>().ToList();

            removeElements.AddRange(removeError);
            removeElements.AddRange(Elements.Keys.OfType<PatternEntities>());

            var regenerateFiducials = new List<FiducialLocation>();

            var fiducialResult = _helper.ProcessFiducials(elementFiducials);

            foreach (var result in fiducialResult)
            {
                // In a master section, markers inside the section bounds whose location matches no
                // valid fiducial exactly are removed, and every missing design fiducial is queued
                // as a new non-master fiducial for the second pass.
                if (result.ValidEditorFiducials.Any(f => f.IsMaster)) //This is a master section
                {
                    //Remove the markers within this master section that weren't found
                    removeElements.AddRange(Markers.Where(m =>
                        result.Section.CanvasBoundsContain(m.Location) && result.ValidEditorFiducials.All(f => f.Location != m.Location)));

                    //Add the auto-generated markers within this section
                    regenerateFiducials.AddRange(result.FiducialErrors.Where(e => e.ErrorType == FiducialErrorType.UnMappedDesign).Select(e => new FiducialLocation(e.Location, false, null)));
                }

                //Add the found fiducials
                regenerateFiducials.AddRange(result.ValidEditorFiducials);
            }

            // The second pass processes the valid fiducials of every section plus the generated
            // ones. Its results drive all added patterns, markers and errors.
            var regenerateResults = _helper.ProcessFiducials(regenerateFiducials);

            // Errors are kept only inside their section's canvas bounds. False positives are
            // dropped, and missing fiducials become markers only in master sections.
            foreach (var result in regenerateResults)
            {
                //Regenerate the entities based off the found fiducials if this section can regenerate its entities
                if (result.CanRegenerateEntities)
                {
                    var regeneratedEntities = _helper.RegenerateEntities(result);
                    if (regeneratedEntities != null && regeneratedEntities.Entities.Any())
                    {
                        var patternEntities = new PatternEntities(regeneratedEntities);
                        addElements.Add(patternEntities);
                    }
                }

                //Add the markers from the results if they don't already exist
                addElements.AddRange(result.ValidEditorFiducials.Where(f => !elementFiducials.Any(m => m.Location.IsWithinCircle(f.Location, _helper.FiducialDiameter))).Select(m => new MarkerElement(m)));

                //Add the errors within this section
                addElements.AddRange(GetElementsFromErrors(result.FiducialErrors.Where(f => result.Section.CanvasBoundsContain(f.Location)), result.ValidEditorFiducials.Any(f => f.IsMaster), true, false));
            }

            // Old visuals are removed before new ones are created, so the
            // ReplaceRenderDescriptions call below removes and adds in one step without disposing.
            foreach (var element in removeElements)
            {
                removeDescriptions.AddRange(Elements[element].RenderDescriptions);
                Elements.Remove(element);
            }

            foreach (var element in addElements)
            {
                var newVisual = CreateElementVisual(element);
                Elements.Add(element, newVisual);
                newDescriptions.AddRange(newVisual.RenderDescriptions);
            }

            if (newDescriptions.Any() || removeDescriptions.Any())
                Canvas.ReplaceRenderDescriptions(removeDescriptions, newDescriptions, isDisposing: false);

            // Only the last new pattern is passed, but the fit check still covers every pattern
            // registered in Elements.
            var lastPattern = addElements.OfType<PatternEntities>().LastOrDefault();
            if (lastPattern != null)
                UpdateNestOutline(lastPattern);

            UpdateAlignmentVisual();
            // Calls the base directly. The override would map the change to another canvas
            // regeneration request.
            base.OnElementCollectionChanged(null);
        }
        
        /// <summary>
        /// Single-pass version of the master regeneration. Missing-fiducial markers are added only
        /// when the start-up setting allows it, and every remaining error is shown as an error
        /// element without markers.
        /// </summary>
        private void RegenerateEntities()
        {
            var addElements = new List<Element>();
            var removeElements = new List<Element>();
            var newDescriptions = new RenderDescriptions();
            var removeDescriptions = new RenderDescriptions();

            var removeError = Elements.Keys.OfType<ErrorElement>().ToList();

            removeElements.AddRange(removeError);
            removeElements.AddRange(Elements.Keys.OfType<PatternEntities>());

            var elementFiducials = Markers.Select(m => m.GetFiducialLocation()).ToList();

            // Processes the markers as they are now, so moved, added or removed markers all affect
            // the regenerated patterns.
            var results = _helper.ProcessFiducials(elementFiducials);

            foreach (var result in results)
            {
                //Regenerate the entities based off the found fiducials if this section can regenerate its entities
                if (result.CanRegenerateEntities)
                {
                    var regeneratedEntities = _helper.RegenerateEntities(result);
                    if (regeneratedEntities != null && regeneratedEntities.Entities.Any())
                    {
                        var patternEntities = new PatternEntities(regeneratedEntities);
                        addElements.Add(patternEntities);
                    }
                }

                //Add the markers from the results if they don't already exist
                if (_helper.Settings.AddMissingMarkersOnStart)
                    addElements.AddRange(result.ValidEditorFiducials.Where(f => !elementFiducials.Any(m => m.Location.IsWithinCircle(f.Location, _helper.FiducialDiameter))).Select(m => new MarkerElement(m)));

                //Add errors that still remain
                addElements.AddRange(GetElementsFromErrors(result.FiducialErrors, false, false, false));
            }

            // Each removed element must still be in Elements, because its visual is looked up to
            // collect the descriptions to take down.
            foreach (var element in removeElements)
            {
                removeDescriptions.AddRange(Elements[element].RenderDescriptions);
                Elements.Remove(element);
            }

            foreach (var element in addElements)
            {
                var newVisual = CreateElementVisual(element);
                Elements.Add(element, newVisual);
                newDescriptions.AddRange(newVisual.RenderDescriptions);
            }

            if (newDescriptions.Any() || removeDescriptions.Any())
                Canvas.ReplaceRenderDescriptions(removeDescriptions, newDescriptions, isDisposing: false);

            var lastPattern = addElements.OfType<PatternEntities>().LastOrDefault();
            if (lastPattern != null)
                UpdateNestOutline(lastPattern);

            UpdateAlignmentVisual();
            // Notifies through the base only, so no further canvas request follows this pass.
            base.OnElementCollectionChanged(null);
        }

        /// <summary>
        /// Separator positions are converted to sorted image coordinates before the helper splits
        /// the image into sections, and the markers are then regenerated against the new sections.
        /// </summary>
        private void ReprocessImage()
        {
            IReadOnlyList<double> verticalSeparators, horizontalSeparators;
            GetSeparatorLocations(out verticalSeparators, out horizontalSeparators);

            _helper.SeparateImageIntoSections(verticalSeparators, horizontalSeparators);
            RegenerateEntities();
        }

        #region Alignment visual

        /// <summary>
        /// Does nothing without an alignment area. With no pattern present, the state is None,
        /// which hides all five graphics.
        /// </summary>
        private void UpdateAlignmentVisual()
        {
            // Dispatcher.Invoke reads the dependency property through the control's dispatcher,
            // because this method runs inside canvas change handling.
            var area = Dispatcher.Invoke(() => AlignmentArea);
            if (area != null)
                SetAlignmentState(Elements.Any(e => e.Key is PatternEntities) ? GetAlignmentStateFromArea(area) : AlignmentState.None);
        }

        /// <summary>
        /// Only the left edge (minimum X) of the union of all pattern bounds is compared with the
        /// area. For example, with Minimum 1 and Maximum 3, an edge at 0.5 gives LessThanMinimum,
        /// 3.5 gives GreaterThanMaximum, 2 gives InArea, and exactly 1 or 3 gives None.
        /// </summary>
        private AlignmentState GetAlignmentStateFromArea(AlignmentArea alignmentArea)
        {
            if (alignmentArea == null)
                return AlignmentState.None;

            var patternEntities = Elements.Keys.OfType<PatternEntities>();

            var bounds = new RectangularBounds(patternEntities.Select(e => e.Entities.Entities.GetBounds()));

            var patternBoundsMin = bounds.Min;

            if (patternBoundsMin.X < alignmentArea.Minimum)
                return AlignmentState.LessThanMinimum;

            if (patternBoundsMin.X > alignmentArea.Maximum)
                return AlignmentState.GreaterThanMaximum;

            if (patternBoundsMin.X > alignmentArea.Minimum && patternBoundsMin.X < alignmentArea.Maximum)
                return AlignmentState.InArea;

            return AlignmentState.None;
        }

        /// <summary>
        /// Public form that uses the current AlignmentArea, returning None when it is unset.
        /// </summary>
        public AlignmentState GetAlignmentStateFromArea()
        {
            return GetAlignmentStateFromArea(AlignmentArea);
        }

        /// <summary>
        /// Always removes the old overlay first, so a parameter without a grid acts as a pure
        /// removal.
        /// </summary>
        private void BuildSpatialGridVisual(BuildSpatialGridVisualParameter<IHitTestableVisual> parameter)
        {
            RemoveSpatialGridVisual();

            if (parameter.SpatialGrid == null)
                return;

            // The visual is registered under itself as the collection key, so
            // RemoveSpatialGridVisual can take it off the canvas by that key.
            _spatialGridVisual = new SpatialGridVisual<IHitTestableVisual>(Canvas, parameter.SpatialGrid, Brushes.Common[EditorBrush.SpatialGridLine], Brushes.Common[EditorBrush.Background]);
            Canvas.AddRenderDescriptions(_spatialGridVisual.RenderDescriptions, collectionKey: _spatialGridVisual);
        }

        private void RemoveSpatialGridVisual()
        {
            if (_spatialGridVisual == null)
                return;

            Canvas.RemoveRenderDescriptions(_spatialGridVisual);
            _spatialGridVisual = null;
        }

        /// <summary>
        /// cleanupBackground is passed to the canvas removal call to decide whether the old
        /// background descriptions are disposed. The new background is then built against the
        /// current transformed image bounds.
        /// </summary>
        public override void RebuildBackgroundVisual(Bitmap image, bool cleanupBackground)
        {
            BackgroundImage = image;
            Canvas.RemoveRenderDescriptions(_background.RenderDescriptions, cleanupBackground);

            BuildBackgroundVisual(new BackgroundImageHelper(BackgroundImage, Canvas, GetTransformedImageBounds()));
        }

        /// <summary>
        /// Lays out the alignment bar, two stop lines and two arrow arrays at the area's minimum
        /// and minimum plus width. They span vertically from the negated canvas height of the image
        /// over twice that height.
        /// </summary>
        private void BuildAlignmentVisuals(AlignmentArea alignmentArea, int imageHeight)
        {
            // Converts the image height in pixels to canvas units. For example, if it maps to Y 5,
            // the graphics start at -5 and are 10 tall.
            var heightInCanvasUnits = GetCanvasPointFromTransformedImagePoint(new Point(0, imageHeight));

            var min = alignmentArea.Minimum;
            var yVal = (float)-heightInCanvasUnits.Y;
            var width = alignmentArea.Width;
            var height = (float)heightInCanvasUnits.Y * 2;

            _alignmentBarGraphic = new AlignmentBarGraphic(this);
            _alignmentBarGraphic.Build(min, min + width, height, false);

            // The graphic held as the min stop sits at min + width, and the one held as the max
            // stop sits at min. SetAlignmentState toggles them with those positions in mind.
            _alignmentMinStopGraphic = new AlignmentStopLineGraphic(this);
            _alignmentMinStopGraphic.Build(min + width, height, false);

            _alignmentMaxStopGraphic = new AlignmentStopLineGraphic(this);
            _alignmentMaxStopGraphic.Build(min, height, false);

            // Arrows at min point right and arrows at min + width point left. Both arrays hold 4
            // arrows.
            _alignmentMinArrowGraphic = new AlignmentArrowArrayGraphic(this);
            _alignmentMinArrowGraphic.Build(min, yVal, height, AlignmentArrowDirection.Right, 4, true, false);

            _alignmentMaxArrowGraphic = new AlignmentArrowArrayGraphic(this);
            _alignmentMaxArrowGraphic.Build(min + width, yVal, height, AlignmentArrowDirection.Left, 4, true, false);
        }
        
        /// <summary>
        /// True only when BuildAlignmentVisuals has run, because it is the only place in this class
        /// that assigns these fields.
        /// </summary>
        private bool HasAlignmentBarVisual => _alignmentBarGraphic != null && _alignmentMinStopGraphic != null && _alignmentMaxStopGraphic != null && _alignmentMinArrowGraphic != null && _alignmentMaxArrowGraphic != null;

        /// <summary>
        /// Does nothing until the alignment graphics exist. The canvas redraws only when render is
        /// true.
        /// </summary>
        public void SetAlignmentState(AlignmentState state, bool render = false)
        {
            if (!HasAlignmentBarVisual)
                return;

            switch (state)
            {
                case AlignmentState.None:
                    _alignmentBarGraphic.IsVisible = false;
                    _alignmentMinStopGraphic.IsVisible = false;
                    _alignmentMaxStopGraphic.IsVisible = false;
                    _alignmentMinArrowGraphic.IsVisible = false;
                    _alignmentMaxArrowGraphic.IsVisible = false;
                    break;
                // The pattern lies left of the area. The failure bar, the stop line at min and the
                // right-pointing arrows at min are shown.
                case AlignmentState.LessThanMinimum:
                    _alignmentBarGraphic.IsVisible = true;
                    _alignmentBarGraphic.Brush = Brushes.Common[GraphicsBrush.AlignmentFailBar];
                    _alignmentMinStopGraphic.IsVisible = false;
                    _alignmentMaxStopGraphic.IsVisible = true;
                    _alignmentMinArrowGraphic.IsVisible = true;
                    _alignmentMaxArrowGraphic.IsVisible = false;
                    break;
                case AlignmentState.GreaterThanMaximum:
                    _alignmentBarGraphic.IsVisible = true;
                    _alignmentBarGraphic.Brush = Brushes.Common[GraphicsBrush.AlignmentFailBar];
                    _alignmentMinStopGraphic.IsVisible = true;
                    _alignmentMaxStopGraphic.IsVisible = false;
                    _alignmentMinArrowGraphic.IsVisible = false;
                    _alignmentMaxArrowGraphic.IsVisible = true;
                    break;
                // The pattern starts inside the area, so only the bar is shown, using the success
                // brush.
                case AlignmentState.InArea:
                    _alignmentBarGraphic.IsVisible = true;
                    _alignmentBarGraphic.Brush = Brushes.Common[GraphicsBrush.AlignmentSuccessBar];
                    _alignmentMinStopGraphic.IsVisible = false;
                    _alignmentMaxStopGraphic.IsVisible = false;
                    _alignmentMinArrowGraphic.IsVisible = false;
                    _alignmentMaxArrowGraphic.IsVisible = false;
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(state), state, null);
            }

            if (render)
                Canvas?.Render();
        }

        #endregion

        #region Template methods

        /// <summary>
        /// Runs when the canvas asks for its first content. Nothing is built without a background
        /// image.
        /// </summary>
        private void Canvas_InitialRequested(object sender, EventArgs e)
        {
            if (BackgroundImage == null)
                return;

            // The helper is built through the dispatcher because it reads the canvas and the image
            // bounds owned by the UI thread.
            var initialConfiguration = Dispatcher.Invoke(() =>
            {
                return new BackgroundImageHelper(BackgroundImage, Canvas, GetTransformedImageBounds());
            });

            if (initialConfiguration.Bitmap == null || initialConfiguration.Canvas == null)
                return;

            // Brushes are created for this canvas before any visual that uses Brushes.Common is
            // built.
            Dispatcher.Invoke(new Action<GraphicsBrushes>(UseBrushes), new GraphicsBrushes(Canvas));

            BuildBackgroundVisual(initialConfiguration);

            //Build the alignment visuals if the alignment area is set
            var area = Dispatcher.Invoke(() => AlignmentArea);
            // Alignment graphics are built here, once, and only when an area is already set.
            if (area != null)
                BuildAlignmentVisuals(area, initialConfiguration.Bitmap.Height);

            //Allow executing redo from the editor
            UndoRedoManager.PermitExecutionFrom(this);

            // Completion and zoom-to-all are queued asynchronously, so they run after this handler
            // returns.
            Dispatcher.BeginInvoke(new Action(OnCompleted));
            Dispatcher.BeginInvoke(new Action(ZoomAll));
        }

        /// <summary>
        /// Dispatches canvas requests to the matching build pass. Parameters of any other type are
        /// ignored by this handler.
        /// </summary>
        private void Canvas_ChangesRequested(object sender, ChangesRequested e)
        {
            switch (e.Parameter)
            {
                case BuildSpatialGridVisualParameter<IHitTestableVisual> parameter:
                    BuildSpatialGridVisual(parameter);
                    break;
                case GenerateEntitiesParameter _:
                    GenerateEntities();
                    break;
                case RegenerateEntitiesFromMasterParameter _:
                    RegenerateEntitiesFromMaster();
                    break;
                case RegenerateEntitiesParameter _:
                    RegenerateEntities();
                    break;
                case ReprocessImageSectionsParameter _:
                    ReprocessImage();
                    break;
            }
        }

        /// <summary>
        /// Detaches canvas events and the selection marquee, so a reapplied template does not leave
        /// duplicate handlers or a marquee in two overlays.
        /// </summary>
        private void ClearTemplateParts()
        {
            //Clear view
            View = null;

            //Clear canvas
            if (Canvas != null)
            {
                Canvas.InitialRequested -= Canvas_InitialRequested;
                Canvas.ChangesRequested -= Canvas_ChangesRequested;
            }

            if (Overlay != null)
            {
                Overlay.Children.Remove(SelectionMarquee.Path);
                Overlay = null;
            }
        }
        
        /// <summary>
        /// Throws NotImplementedException when the part is missing or is not of type T.
        /// </summary>
        private T GetTemplatePart<T>(string partName)
            where T : class
        {
            if (GetTemplateChild(partName) is T result)
                return result;
            throw new NotImplementedException("Required template part not implemented.");
        }

        /// <summary>
        /// Parts from a previous template are released first. The new view, canvas and overlay are
        /// then wired, and the canvas is configured from the editor's zoom and statistics settings.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            ClearTemplateParts();

            //Get chain
            View = GetTemplatePart<Grid>("PART_View");

            // Focus goes to the view so keyboard input reaches it once the input manager is
            // initialized.
            View.Focus();

            Canvas = GetTemplatePart<Canvas>("PART_Canvas");
            Canvas.DebugIdentifier = this;
            Canvas.InitialRequested += Canvas_InitialRequested;
            Canvas.ChangesRequested += Canvas_ChangesRequested;

            Canvas.Statistics = CanvasStatistics;
            Canvas.ZoomFactorConstant = ZoomFactor;
            Canvas.InvertZoomDirection = InvertZoomDirection;

            // The input manager receives both the view and the canvas, so mouse and keyboard
            // events are routed to the canvas.
            InputEventManager.Initialize(View, Canvas);

            // The overlay is a standard WPF canvas, separate from the rendering canvas, and it
            // hosts the selection marquee path.
            Overlay = GetTemplatePart<System.Windows.Controls.Canvas>("PART_Overlay");
            Overlay.Children.Add(SelectionMarquee.Path);
        }

        #endregion
    }
}
