/*
 * A WPF control that shows and edits nests on a render canvas, using rulers, an overlay and a
 * scroll bar from its template, and exposes its settings as dependency properties whose change
 * callbacks either push values to those template parts or ask the canvas to rebuild. Setting
 * ProjectDefinition resets the alignment manager, queues an initial build on the canvas and
 * rebuilds the rulers. Brush and build requests go through the canvas, whose render thread reads
 * Brushes, so that property uses volatile access. Editing is driven by CurrentState, whose setter
 * raises CurrentStateChanged, cleans up the previous state and switches mouse capture and
 * continuous rendering. Cleanup tears this down in a fixed order that ends with stopping the
 * render thread.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using Quaneren.Core.CallabexDiscovery;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.Imaging;
using Quaneren.Presentation.Core.Editors.Parameters;
using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Core.Overlays;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Parameters;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Nesting.Properties;
using Quaneren.Presentation.Nesting.Visuals;
using GalaSoft.MvvmLight.CommandWpf;
using SharpDX;
using Point = System.Windows.Point;

namespace Quaneren.Presentation.Nesting
{
    [TemplatePart(Name = "PART_View", Type = typeof(Border))]
    [TemplatePart(Name = "PART_Canvas", Type = typeof(Quaneren.Presentation.Core.Rendering.Canvas))]
    [TemplatePart(Name = "PART_Overlay", Type = typeof(System.Windows.Controls.Canvas))]
    [TemplatePart(Name = "PART_ScrollBar", Type = typeof(ScrollBar))]
    [TemplatePart(Name = "PART_VerticalRuler", Type = typeof(Core.Controls.UniformRuler))]
    [TemplatePart(Name = "PART_HorizontalRuler", Type = typeof(Core.Controls.UniformRuler))]
    public partial class NestEditor : System.Windows.Controls.Control,
        IEditor,
        INestEditor,
        IProjectBasedEditor,
        IResourceLifetimeManager,
        IView,
        IZoomableView
    {
        
        private SpatialGridVisual<Quaneren.Core.Nesting.Pattern.Copy> _spatialGridVisual;
        /// <summary>
        /// Defaults to null, but the constructor sets it to the editor itself; its value goes into
        /// the visual building dependencies and the initial canvas request, and Cleanup passes it
        /// to the render-thread disposal step.
        /// </summary>
        public static readonly DependencyProperty ResourceLifetimeManagerProperty = DependencyProperty.Register("ResourceLifetimeManager", typeof(IResourceLifetimeManager), typeof(NestEditor), new PropertyMetadata(null));
        /// <summary>
        /// These three permission flags default to true and have no change callback, so nothing in
        /// this code reacts when they change.
        /// </summary>
        public static readonly DependencyProperty CanNestPatternsProperty   = DependencyProperty.Register("CanNestPatterns",   typeof(bool),     typeof(NestEditor), new PropertyMetadata(true));
        public static readonly DependencyProperty CanChangeNestPropertiesProperty = DependencyProperty.Register("CanChangeNestProperties", typeof(bool), typeof(NestEditor), new PropertyMetadata(true));
        public static readonly DependencyProperty CanChangeCopyPropertiesProperty = DependencyProperty.Register("CanChangeCopyProperties", typeof(bool), typeof(NestEditor), new PropertyMetadata(true));
        /// <summary>
        /// The callback passes the new value to OnIsRulersVisibleChanged. If the template has not
        /// supplied the rulers yet, the change has no visible effect.
        /// </summary>
        public static readonly DependencyProperty IsRulersVisibleProperty = DependencyProperty.Register("IsRulersVisible", typeof(bool), typeof(NestEditor),
            new PropertyMetadata(true, (d, e) => { ((NestEditor)d).OnIsRulersVisibleChanged((bool)e.NewValue); }));
        /// <summary>
        /// The callback copies the new statistics object onto the canvas, but only when a canvas is
        /// already present.
        /// </summary>
        public static readonly DependencyProperty CanvasStatisticsProperty = DependencyProperty.Register("CanvasStatistics", typeof(CanvasStatistics), typeof(NestEditor), 
            new PropertyMetadata(null, (d, e) => { ((NestEditor)d).OnCanvasStatisticsChanged(); }));
        /// <summary>
        /// The callback attaches the length-units handler to each new non-null source. Cleanup
        /// detaches the handler only from the source that is current at that time.
        /// </summary>
        public static readonly DependencyProperty PresentationSettingsSourceProperty = DependencyProperty.Register("PresentationSettingsSource", typeof(IPresentationSettingsSource), typeof(NestEditor), 
            new PropertyMetadata(null, (d, e) => { ((NestEditor)d).OnPresentationSettingsSourceChanged(); }));

        public static readonly DependencyProperty ProjectorSettingsSourceProperty = DependencyProperty.Register("ProjectorSettingsSource", typeof(IProjectorSettings), typeof(NestEditor), 
            new PropertyMetadata(null));

        /// <summary>
        /// Defaults to RendererOption.Surface and has no change callback, so a new value has no
        /// effect here until something reads it.
        /// </summary>
        public static readonly DependencyProperty RendererOptionProperty = DependencyProperty.Register("RendererOption", typeof(RendererOption),     typeof(NestEditor), 
            new PropertyMetadata(RendererOption.Surface));

        public static readonly DependencyProperty EnableGeometrySmoothingProperty = DependencyProperty.Register("EnableGeometrySmoothing", typeof(bool), typeof(NestEditor),
            new PropertyMetadata(true));
        public static readonly DependencyProperty EnableFillOutliningProperty = DependencyProperty.Register("EnableFillOutlining", typeof(bool), typeof(NestEditor),
            new PropertyMetadata(true));

        /// <summary>
        /// A public field rather than a dependency property, so it cannot be a binding target.
        /// </summary>
        public ScrollBar HorizontalScrollBar;
        /// <summary>
        /// Backing field for Brushes. Only touch it through Volatile.Read and Volatile.Write,
        /// because the render thread reads it while the UI thread may replace it.
        /// </summary>
        private ProjectBrushes _brushes;

        public static readonly DependencyProperty ProjectEditorProperty = DependencyProperty.Register("ProjectEditor", typeof(IProjectEditor), typeof(NestEditor),
            new PropertyMetadata(null));
        /// <summary>
        /// Any change, including a change to null, resets the alignment manager, requests a canvas
        /// rebuild and rebuilds the rulers, in that order.
        /// </summary>
        public static readonly DependencyProperty ProjectDefinitionProperty = DependencyProperty.Register("ProjectDefinition", typeof(ProjectDefinition), typeof(NestEditor),
            new PropertyMetadata(null, (d, e) => { ((NestEditor)d).OnProjectDefinitionPropertyChanged(); }));

        /// <summary>
        /// Stays null until UndoRedoManager is first read; the getter then creates it with the
        /// event handlers already attached.
        /// </summary>
        private Manager _undoRedoManager;

        public static readonly DependencyProperty EditPatternCommandProperty = DependencyProperty.Register("EditPatternCommand", typeof(ICommand), typeof(NestEditor),
            new PropertyMetadata(null));

        /// <summary>
        /// Binds two-way by default, so a change made inside the editor flows back to the bound
        /// source without setting Mode explicitly.
        /// </summary>
        public static readonly DependencyProperty IsNestleProperty = DependencyProperty.Register("IsNestle", typeof(bool), typeof(NestEditor),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnIsNestlePropertyChanged));

        /// <summary>
        /// ShowBiteLine is passed as a flag in both VisualBuildingDependencies and the initial
        /// canvas request.
        /// </summary>
        public static readonly DependencyProperty ShowBiteLineProperty = DependencyProperty.Register("ShowBiteLine", typeof(bool), typeof(NestEditor),
            new PropertyMetadata(true, OnShowBiteLinePropertyChanged));

        /// <summary>
        /// This flag and ShowVerticalNestedLine are combined into a NestedBorderLines value by
        /// GetNestedBorderLines.
        /// </summary>
        public static readonly DependencyProperty ShowHorizontalNestedLineProperty = DependencyProperty.Register("ShowHorizontalNestedLine", typeof(bool), typeof(NestEditor),
            new PropertyMetadata(true, OnShowHorizontalNestedLinePropertyChanged));

        public static readonly DependencyProperty ShowVerticalNestedLineProperty = DependencyProperty.Register("ShowVerticalNestedLine", typeof(bool), typeof(NestEditor),
            new PropertyMetadata(true, OnShowVerticalNestedLinePropertyChanged));

        /// <summary>
        /// The two snap flags bind two-way by default and have no change callback; they are only
        /// read where copies are placed.
        /// </summary>
        public static readonly DependencyProperty SnapCopiesToMaterialPatternHorizontalProperty = DependencyProperty.Register("SnapCopiesToMaterialPatternHorizontal", typeof(bool), typeof(NestEditor),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty SnapCopiesToMaterialPatternVerticalProperty = DependencyProperty.Register("SnapCopiesToMaterialPatternVertical", typeof(bool), typeof(NestEditor),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// Passed as ShowPlacementGroups in the initial canvas request built by RebuildCanvas.
        /// </summary>
        public static readonly DependencyProperty ShowPlacementGroupsProperty = DependencyProperty.Register("ShowPlacementGroups", typeof(bool), typeof(NestEditor),
            new PropertyMetadata(false, OnShowPlacementGroupsChanged));

        public static readonly DependencyProperty ShowCopyInfoTipProperty = DependencyProperty.Register("ShowCopyInfoTip", typeof(bool), typeof(NestEditor),
            new PropertyMetadata(true));

        /// <summary>
        /// Starts as NestEditorFocusMode.Unfocused; UIPropertyMetadata gives it no framework
        /// options such as two-way binding.
        /// </summary>
        public static readonly DependencyProperty FocusModeProperty = DependencyProperty.Register("FocusMode", typeof(NestEditorFocusMode), typeof(NestEditor),
            new UIPropertyMetadata(NestEditorFocusMode.Unfocused));

        /// <summary>
        /// Starts in Zoomable mode and binds two-way by default, so a mode change made by the
        /// editor flows back to the bound source.
        /// </summary>
        public static readonly DependencyProperty ViewModeProperty = DependencyProperty.Register("ViewMode", typeof(NestEditorViewMode), typeof(NestEditor), 
            new FrameworkPropertyMetadata(NestEditorViewMode.Zoomable, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnViewModeChanged));

        /// <summary>
        /// Passed into both the visual building dependencies and the initial canvas request.
        /// </summary>
        public static readonly DependencyProperty NestDataQuerySourceProperty = DependencyProperty.Register("NestDataQuerySource", typeof(INestDataQuerySource), typeof(NestEditor),
            new PropertyMetadata(null));

        public static readonly DependencyProperty ProjectMaterialSourceProperty = DependencyProperty.Register("ProjectMaterialSource", typeof(IProjectMaterialSource), typeof(NestEditor),
            new PropertyMetadata(null));

        /// <summary>
        /// Holds at most one entry per type, because Dictionary keys are unique.
        /// </summary>
        private readonly Dictionary<Type, Action> _actions = new Dictionary<Type, Action>();

        public InputEventManager InputEventManager { get; } = new InputEventManager();

        private readonly Dictionary<Type, Feature> _features = new Dictionary<Type, Feature>();

        private readonly List<IPostBuildEventOperation> _postBuildEventOperations = new List<IPostBuildEventOperation>();

        /// <summary>
        /// Maps a Guid to every CopyVisual built for it, so one source can have several visuals.
        /// Cleanup clears it on the UI thread, without waiting for the render thread.
        /// </summary>
        private readonly Dictionary<Guid, List<CopyVisual>> _sourceVisualMap = new Dictionary<Guid, List<CopyVisual>>();

        /// <summary>
        /// Defaults to 1.5.
        /// </summary>
        public static readonly DependencyProperty ZoomFactorProperty = DependencyProperty.Register("ZoomFactor", typeof(float), typeof(NestEditor), 
            new PropertyMetadata(1.5f, OnZoomFactorPropertyChanged));

        /// <summary>
        /// Inverts the zoom percentage change when mouse wheeling with ctrl pressed.
        /// </summary>
        public static readonly DependencyProperty InvertZoomDirectionProperty = DependencyProperty.Register("InvertZoomDirection", typeof(bool), typeof(NestEditor), 
            new PropertyMetadata(false, OnInvertZoomDirectionPropertyChanged));

        /// <summary>
        /// Nothing in this code assigns this command or the closed-menu command.
        /// </summary>
        private RelayCommand _contextMenuOpenedCommand;

        private RelayCommand _contextMenuClosedCommand;

        /// <summary>
        /// Synchronous list. Synchronization provided by the dispatcher.
        /// </summary>
        private ConcurrentBag<string> _visualBuildErrors = new ConcurrentBag<string>();

        static NestEditor()
        {
            // Points the default style key at NestEditor so the theme style for this type is
            // applied; that style supplies the PART_ template parts listed on the class.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(NestEditor), new FrameworkPropertyMetadata(typeof(NestEditor)));
        }

        /// <summary>
        /// Sets ResourceLifetimeManager to the editor itself before creating the helpers. Each
        /// helper receives this instance. The SizeChanged subscription made here is removed again
        /// in Cleanup.
        /// </summary>
        public NestEditor()
        {
            ResourceLifetimeManager = this;
            HitTester = new CopyHitTester(this);
            SelectionMarquee = new RectangularSelectionMarquee(this);
            DragDropEventManager = new DragDropEventManager(this);
            NestedBorderGraphic = new NestedBorderGraphic(this);
            BiteLineGraphic = new BiteLineGraphic(this);
            HidePerimeterGraphic = new HidePerimeterGraphic(this);
            SizeChanged += NestEditor_SizeChanged;
        }

        /// <summary>
        /// The visual dictionaries are created with the control and never replaced; Cleanup
        /// disposes them on the render thread instead of setting them to null.
        /// </summary>
        private readonly NestBackgroundVisualDictionary _backgrounds = new NestBackgroundVisualDictionary();

        public NestBackgroundVisualDictionary Backgrounds
        {
            get { return _backgrounds; }
        }

        private readonly NestMaterialVisualDictionary _materials = new NestMaterialVisualDictionary();

        public NestMaterialVisualDictionary Materials
        {
            get { return _materials; }
        }

        private readonly NestCopyVisualDictionary _copies = new NestCopyVisualDictionary();

        public NestCopyVisualDictionary Copies
        {
            get { return _copies; }
        }

        private readonly NestFlawVisualDictionary _flaws = new NestFlawVisualDictionary();

        public NestFlawVisualDictionary Flaws
        {
            get { return _flaws; }
        }

        private readonly NestSpatialGridDictionary _spatialGrids = new NestSpatialGridDictionary();

        public NestSpatialGridDictionary SpatialGrids
        {
            get { return _spatialGrids; }
        }

        

        

        /// <summary>
        /// Blocks undo/redo execution first, so no queued report can run against visuals that are
        /// being torn down. UI-thread-only work comes next, then render-thread work is queued in
        /// order, and stopping the render thread comes last.
        /// </summary>
        public void Cleanup()
        {
            /* Call to "Canvas.StopRenderThread()" doesn't do a full stop,
             * it allows for a cleanup on the render thread. This Cleanup
             * method is called normally on the UI thread so it can't be 
             * invoked on the render thread.
             * 
             * A queue is established and single cleanup operations can be
             * enqueued for that cleanup operation. This method is started,
             * but not completed, when the UnloadedEvent is processed. The
             * code generally starts with an enqueue and when it has finished
             * its normal work, another enqueue at the very end. Then some
             * synchronous code stops the renderer for good shortly before
             * the Unload event is processed. At that point, the window is
             * destroyed from the UI thread causing the completion of the
             * Unload event and the completion of the DetachedFromVisualTreeEvent
             * (which didn't hit because the DXGI that is responsible for
             * those events was destroyed.) Then final destruction stuff
             * from the user interface is taken care of when the call to
             * "Cleanup" is dispatched. That last dispatch/enqueue let's
             * the root cause of the error condition get resolved. 
             */

            UndoRedoManager.PreventExecutionFrom(this);
            // Input registration is turned off before bindings and graphics are torn down, so
            // input events cannot reach parts that are being disposed.
            InputEventManager.Register(false);
            SizeChanged -= NestEditor_SizeChanged;

            if (null != PresentationSettingsSource)
            {
                PresentationSettingsSource.LengthUnitsChanged -= PresentationSettingsSource_LengthUnitsChanged;
            }

            // Removes every binding on the control, so view-model updates can no longer reach
            // properties whose callbacks would touch the canvas or the rulers during teardown.
            BindingOperations.ClearAllBindings(this);

            SpatialGrids.Clear();

            NestImageProvider.Dispose();

            BiteLineGraphic.Dispose();

            NestedBorderGraphic.Cleanup();

            HidePerimeterGraphic.Dispose();

            // Canvas requests run in the order they are queued, so this request is handled before
            // the dictionary disposal queued next.
            Canvas.RequestChanges(new BuildSpatialGridVisualParameter<Quaneren.Core.Nesting.Pattern.Copy>());

            // The four visual dictionaries are disposed inside a canvas request, so disposal runs
            // where the canvas handles its changes and not on the calling UI thread.
            Canvas.RequestChanges(new LocalFunctionParameter<IResourceLifetimeManager>(
                                                                                       manager =>
            {
                Backgrounds.Dispose();
                Materials.Dispose();
                Flaws.Dispose();
                Copies.Dispose();
            },
            ResourceLifetimeManager));

            // Unlike the visual dictionaries, this map holds no disposables here and is emptied
            // right away on the calling thread.
            _sourceVisualMap.Clear();

            // Queued after the disposal request, so template parts and undo history are cleared
            // only after the visuals that may refer to them are gone.
            Canvas.QueueDispatch(() =>
            {
                ClearTemplateParts();
                UndoRedoManager.ClearAll();
            });

            // Called last, after every request and dispatch above has been queued; the existing
            // note says this still lets the queued cleanup run.
            Canvas.StopRenderThread();
        }

        /// <summary>
        /// Hidden keeps the tip's layout slot, unlike Collapsed. The rulers are cleared on every
        /// resize and draw nothing more until they are built again.
        /// </summary>
        private void NestEditor_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Close the copy info tip.

            if (CopyInfoTipView.Visibility == Visibility.Visible)
            {
                CopyInfoTipView.Visibility = Visibility.Hidden;
            }

            // Clear the ruler.

            VerticalRuler?.Clear();

            HorizontalRuler?.Clear();
        }

        #region ResourceLifetimeManager

        /// <summary>
        /// Usually returns the editor itself, because the constructor assigns this property.
        /// </summary>
        public IResourceLifetimeManager ResourceLifetimeManager
        {
            get { return (IResourceLifetimeManager)GetValue(ResourceLifetimeManagerProperty); }
            set { SetValue(ResourceLifetimeManagerProperty, value); }
        }
        #endregion

        #region CanNestPatterns

        public bool CanNestPatterns
        {
            get { return (bool)GetValue(CanNestPatternsProperty); }
            set { SetValue(CanNestPatternsProperty, value); }
        }
        #endregion

        #region CanChangeNestProperties

        /// <summary>
        /// Gets or sets whether properties based on the nest can be modified.
        /// </summary>
        public bool CanChangeNestProperties
        {
            get { return (bool)GetValue(CanChangeNestPropertiesProperty); }
            set { SetValue(CanChangeNestPropertiesProperty, value); }
        }
        #endregion

        #region CanChangeCopyProperties

        /// <summary>
        /// Gets or sets whether properties based on the copy can be modified.
        /// </summary>
        public bool CanChangeCopyProperties
        {
            get { return (bool)GetValue(CanChangeCopyPropertiesProperty); }
            set { SetValue(CanChangeCopyPropertiesProperty, value); }
        }
        #endregion

        #region Ppi

        /// <summary>
        /// Fixed at 96, the number of WPF device-independent units in one inch.
        /// </summary>
        public int Ppi { get { return 96; } }

        #endregion

        #region View
        public Border View { get; private set; }
        /// <summary>
        /// Reports false until the template has supplied View.
        /// </summary>
        public bool HasFocus { get { return View == null ? false : View.IsFocused; } }
        #endregion

        #region Canvas
        /// <summary>
        /// Null until the template supplies it. Several methods here check for null first, but the
        /// CurrentState setter uses it without a check.
        /// </summary>
        public Quaneren.Presentation.Core.Rendering.Canvas Canvas { get; private set; }

        #endregion

        #region VerticalRuler
        public Core.Controls.UniformRuler VerticalRuler { get; private set; }

        #endregion

        #region HorizontalRuler
        public Core.Controls.UniformRuler HorizontalRuler { get; private set; }
        
        #endregion

        #region IsRulersVisible

        /// <summary>
        /// Collapsed rather than Hidden, so hidden rulers give up their layout space; a ruler not
        /// yet taken from the template is skipped.
        /// </summary>
        private void OnIsRulersVisibleChanged(bool isVisible)
        {
            Visibility visibility = isVisible ? Visibility.Visible : Visibility.Collapsed;

            if (null != VerticalRuler)
            {
                VerticalRuler.Visibility = visibility;
            }

            if (null != HorizontalRuler)
            {
                HorizontalRuler.Visibility = visibility;
            }
        }

        
        public bool IsRulersVisible
        {
            get { return (bool)GetValue(IsRulersVisibleProperty); }
            set { SetValue(IsRulersVisibleProperty, value); }
        }
        #endregion

        #region CanvasStatistics

        /// <summary>
        /// Without a canvas the value stays only in the dependency property, and nothing here
        /// copies it across when the canvas appears later.
        /// </summary>
        private void OnCanvasStatisticsChanged()
        {
            if (null != Canvas)
            {
                Canvas.Statistics = CanvasStatistics;
            }
        }

         
        public CanvasStatistics CanvasStatistics
        {
            get
            {
                return (CanvasStatistics)GetValue(CanvasStatisticsProperty);
            }
            set
            {
                SetValue(CanvasStatisticsProperty, value);
            }
        }
        #endregion

        #region PresentationSettingsSource

        /// <summary>
        /// Copies the current source's length units to whichever rulers exist.
        /// </summary>
        private void PresentationSettingsSource_LengthUnitsChanged(object sender, EventArgs e)
        {
            if (null != VerticalRuler)
            {
                VerticalRuler.LengthUnits = PresentationSettingsSource.LengthUnits;
            }

            if (null != HorizontalRuler)
            {
                HorizontalRuler.LengthUnits = PresentationSettingsSource.LengthUnits;
            }
        }

        /// <summary>
        /// A null source only ends the handling here: no handler is attached, and the old source is
        /// not touched.
        /// </summary>
        private void OnPresentationSettingsSourceChanged()
        {
            if (null == PresentationSettingsSource)
            {
                return;
            }

            PresentationSettingsSource.LengthUnitsChanged += PresentationSettingsSource_LengthUnitsChanged;
        }

        
        public IPresentationSettingsSource PresentationSettingsSource
        {
            get
            {
                return (IPresentationSettingsSource)GetValue(PresentationSettingsSourceProperty);
            }
            set
            {
                SetValue(PresentationSettingsSourceProperty, value);
            }
        }
        #endregion

        #region ProjectorSettingsSource
        public IProjectorSettings ProjectorSettingsSource
        {
            get
            {
                return (IProjectorSettings)GetValue(ProjectorSettingsSourceProperty);
            }
            set
            {
                SetValue(ProjectorSettingsSourceProperty, value);
            }
        }
        #endregion

        #region RendererOption

        public RendererOption RendererOption
        {
            get { return (RendererOption)GetValue(RendererOptionProperty); }
            set { SetValue(RendererOptionProperty, value); }
        }
        #endregion

        #region EnableGeometrySmoothing

        public bool EnableGeometrySmoothing
        {
            get { return (bool)GetValue(EnableGeometrySmoothingProperty); }
            set { SetValue(EnableGeometrySmoothingProperty, value); }
        }
        #endregion
        #region EnableFillOutlining

        public bool EnableFillOutlining
        {
            get { return (bool)GetValue(EnableFillOutliningProperty); }
            set { SetValue(EnableFillOutliningProperty, value); }
        }
        #endregion

        #region Overlay
        public System.Windows.Controls.Canvas Overlay { get; private set; }

        #endregion

        #region Brushes
        /// <summary>
        /// Volatile access gives the render thread the latest reference the UI thread wrote, but
        /// changes to the brush object itself are not synchronized.
        /// </summary>
        public ProjectBrushes Brushes
        {
            /* NOTE: to some degree a Lock should be used in conjunction with 
             * the UI thread setting the property and the render thread accessing it. */
            get { return System.Threading.Volatile.Read(ref _brushes); }
            set { System.Threading.Volatile.Write(ref _brushes, value); }
        }

        /// <summary>
        /// Does nothing until the canvas and its render target exist. Undo/redo execution is
        /// blocked before the brush rebuild is queued with the current ProjectDefinition.
        /// </summary>
        public void RebuildBrushes()
        {
            if (Canvas?.RenderTarget == null)
            {
                return;
            }

            UndoRedoManager.PreventExecutionFrom(this);
            Canvas.RequestChanges(new RebuildBrushesParameter(ProjectDefinition));
        }
        #endregion

        #region NestImageProvider

        /// <summary>
        /// Set this before Loaded event.
        /// </summary>
        public Quaneren.Presentation.Core.Editors.Imaging.INestImageProvider NestImageProvider { get; set; }

        #endregion

        #region ProjectEditor
        /// <summary>
        /// Gets or sets the Editor associated with this Editor.
        /// </summary>
        public IProjectEditor ProjectEditor
        {
            get { return (IProjectEditor)GetValue(ProjectEditorProperty); }
            set { SetValue(ProjectEditorProperty, value); }
        }

        #endregion

        #region ProjectDefinition

        /// <summary>
        /// Builds a flag set from the two line toggles. With both on, the result is Horizontal |
        /// Vertical; with both off, it stays None.
        /// </summary>
        private NestedBorderLines GetNestedBorderLines()
        {
            NestedBorderLines result = NestedBorderLines.None;

            if (ShowHorizontalNestedLine)
            {
                result = result | NestedBorderLines.Horizontal;
            }

            if (ShowVerticalNestedLine)
            {
                result = result | NestedBorderLines.Vertical;
            }

            return result;
        }

        /// <summary>
        /// Gathers the current settings and sources into one object for building visuals; the
        /// border lines and bite-line flag reflect their values at the moment of the call.
        /// </summary>
        public VisualBuildingDependencies GetVisualBuildingDependencies()
        {
            return new VisualBuildingDependencies(ProjectDefinition, NestDataQuerySource, PresentationSettingsSource, ProjectorSettingsSource, ResourceLifetimeManager, GetNestedBorderLines(), ShowBiteLine);
        }

        /// <summary>
        /// With no project the manager becomes null, so callers must allow for a missing
        /// AlignmentManager.
        /// </summary>
        private void ResetAlignmentManager()
        {
            AlignmentManager = ProjectDefinition == null ? null : new AlignmentManager(this);
        }

        /// <summary>
        /// Does nothing without a render target. Otherwise it switches to the Rebuilding state,
        /// which throws if the editor is already in Rebuilding. It then blocks undo/redo and queues
        /// an initial request carrying every source plus the selected copy of the current nest, or
        /// null when that nest has no copy dictionary.
        /// </summary>
        public void RebuildCanvas()
        {
            if (Canvas?.RenderTarget == null)
            {
                return;
            }

            CurrentState = new Rebuilding();

            UndoRedoManager.PreventExecutionFrom(this);

            var parameter = new Parameters.InitialRequestedParameter(ProjectDefinition, NestDataQuerySource, ResourceLifetimeManager,
                                                                     PresentationSettingsSource, ProjectorSettingsSource, ShowPlacementGroups, GetNestedBorderLines(), ShowBiteLine,
                                                                     Copies.TryGetValue(CurrentNest, out var copyDictionary) ? copyDictionary.Selected : null);

            Canvas.RequestInitial(parameter);
        }

        /// <summary>
        /// Each ruler's length is the far edge of the nest bounds, not its size. For example, a
        /// nest with Min.Y of 10 and a Height of 50 gives a vertical ruler length of 60, so the
        /// ruler covers everything from the origin to that edge.
        /// </summary>
        private void RebuildRulers()
        {
            if (ProjectDefinition == null)
            {
                return;
            }

            // Reads the nest from the project's CurrentNest, not from this editor's CurrentNest
            // property.
            Quaneren.Core.Geometry.RectangularBounds bounds = GetNestBounds(Project.CurrentNest);

            if (null != VerticalRuler)
            {
                VerticalRuler.Length = bounds.Min.Y + bounds.Height;
                VerticalRuler.TargetLocation = InputEventManager.TrackedPoint;
                VerticalRuler.Build();
            }

            if (null != HorizontalRuler)
            {
                HorizontalRuler.Length = bounds.Min.X + bounds.Width;
                HorizontalRuler.TargetLocation = InputEventManager.TrackedPoint;
                HorizontalRuler.Build();
            }
        }

        /// <summary>
        /// RebuildCanvas and RebuildRulers each return early when their preconditions fail, so a
        /// null project only clears the alignment manager.
        /// </summary>
        private void OnProjectDefinitionPropertyChanged()
        {
            ResetAlignmentManager();
            RebuildCanvas();
            RebuildRulers();
        }

        /// <summary>
        /// Gets or sets the ProjectDefinition visible to this Editor (set when bound to a Model.)
        /// </summary>
        
        public ProjectDefinition ProjectDefinition
        {
            get { return (ProjectDefinition)GetValue(ProjectDefinitionProperty); }
            set { SetValue(ProjectDefinitionProperty, value); }
        }

        /// <summary>
        /// Reads through ProjectDefinition without a null check, so it throws while no project
        /// definition is set.
        /// </summary>
        public Core.Data.PresentationProject Project
        {
            get { return ProjectDefinition.Project; }
        }
        #endregion

        #region CurrentNest

        
        public Quaneren.Core.Nesting.Nest CurrentNest { get; private set; }
        #endregion

        #region SelectedCopy

        public Quaneren.Core.Nesting.Pattern.Copy SelectedCopy { get; set; }
        #endregion

        #region UndoRedo

        /// <summary>
        /// Builds the first report in the undo history from resource strings and the literal "New".
        /// </summary>
        private static PrimeReport GetPrimeUndoReport()
        {
            return new PrimeReport(Properties.Resources.DefaultNest,
                                   Properties.Resources.DefaultStateOfTheNest,
                                   "New",
                                   Properties.Resources.NoDetails);
        }

        /// <summary>
        /// Each undo or redo task moves the editor to UndoingChanges, and its completion moves it
        /// back to None. An overlapping start while a task is already running would throw, because
        /// the state setter rejects setting the same state type twice.
        /// </summary>
        private void _undoRedoManager_SelectedReportTaskStarted(object sender, EventArgs e)
        {
            CurrentState = new UndoingChanges();
        }

        private void _undoRedoManager_SelectedReportTaskCompleted(object sender, EventArgs e)
        {
            CurrentState = new None();
        }

        private Manager GetUndoRedoManager()
        {
            // The second constructor argument is passed as it stands.
            var result = new Manager(GetPrimeUndoReport(), -1);

            result.SelectedReportTaskStarted += _undoRedoManager_SelectedReportTaskStarted;
            result.SelectedReportTaskCompleted += _undoRedoManager_SelectedReportTaskCompleted;

            return result;
        }

        /// <summary>
        /// Gets or sets the undo/redo manager responsible for managing undo and redo events for the current nest.
        /// </summary>
        
        public Manager UndoRedoManager
        {
            // Created on first read, so even Cleanup creates a manager if none exists yet.
            get { return _undoRedoManager ?? (_undoRedoManager = GetUndoRedoManager()); }
            // Moves the two task handlers from the old manager to the new one. A null value throws
            // at the first subscription, after the old manager has already been detached.
            set
            {
                if (null != _undoRedoManager)
                {
                    _undoRedoManager.SelectedReportTaskStarted -= _undoRedoManager_SelectedReportTaskStarted;
                    _undoRedoManager.SelectedReportTaskCompleted -= _undoRedoManager_SelectedReportTaskCompleted;
                }

                _undoRedoManager = value;
                _undoRedoManager.SelectedReportTaskStarted += _undoRedoManager_SelectedReportTaskStarted;
                _undoRedoManager.SelectedReportTaskCompleted += _undoRedoManager_SelectedReportTaskCompleted;
            }
        }
        #endregion

        #region CurrentState

        /// <summary>
        /// Starts as None, and the setter never lets it become null.
        /// </summary>
        private State _currentState = new None();

        public State CurrentState
        {
            get
            {
                return _currentState;
            }

            // Null throws, None to None is silently ignored, and any other same-type assignment
            // throws. On a real change, listeners see the new state before the previous state's
            // Cleanup runs. Mouse capture follows whether the new state implements
            // IMouseCapturedState. Continuous rendering switches only when IContinuousRenderState
            // membership differs between the old and new state.
            set
            {
                if (null == value)
                {
                    throw new NullReferenceException("Current state can not be null, use States.None instead.");
                }

                if (value is None && _currentState is None)
                {
                    return;
                }

                if (value.GetType() == _currentState.GetType())
                {
                    throw new InvalidOperationException("The state is already set to " + value.GetType().FullName + ", why is it being set again? If capturing mouse, make sure it happens after setting the current state.");
                }

                State previousState = _currentState;

                _currentState = value;

                if (CurrentStateChanged != null)
                {
                    CurrentStateChanged(this, new StateEventArgs(previousState, value));
                }

                if (null != previousState)
                {
                    previousState.Cleanup();
                }

                if (_currentState is IMouseCapturedState mouseCapturedState)
                {
                    CaptureMouse(mouseCapturedState.RecaptureCursor);
                }
                else
                {
                    ReleaseMouseCapture(string.Empty);
                }

                if (!(_currentState is IContinuousRenderState) && previousState is IContinuousRenderState)
                {
                    Canvas.EnableContinuousRendering(false);
                }

                if (_currentState is IContinuousRenderState && !(previousState is IContinuousRenderState))
                {
                    Canvas.EnableContinuousRendering(true);
                }
            }
        }

        /// <summary>
        /// Listeners receive both the previous and the new state, and run before the previous state
        /// is cleaned up.
        /// </summary>
        public event EventHandler<StateEventArgs> CurrentStateChanged;

        /// <summary>
        /// Determines whether the editor state is in any of the idle states (None or ContextMenuActive).
        /// </summary>
        
        public bool IsIdle
        {
            get { return _currentState is None ||
                     _currentState is ContextMenuActive; }
        }


        /// <summary>
        /// Determines whether the editor state is in any of the busy states.
        /// </summary>
        
        public bool IsBusy
        {
            get { return !IsIdle; }
        }
        #endregion

        #region SelectionMarquee
        /// <summary>
        /// Created once in the constructor as a rectangular marquee bound to this editor.
        /// </summary>
        public ISelectionMarquee SelectionMarquee { get; private set; }
        #endregion

        #region EditPatternCommand

        public ICommand EditPatternCommand
        {
            get { return (ICommand)GetValue(EditPatternCommandProperty); }
            set { SetValue(EditPatternCommandProperty, value); }
        }
        #endregion

        #region NextNestCommand

        /// <summary>
        /// A plain CLR property, so it can be set from code but cannot be the target of a WPF
        /// binding; the same applies to PreviousNestCommand.
        /// </summary>
        public ICommand NextNestCommand { get; set; }

        #endregion

        #region PreviousNestCommand

        public ICommand PreviousNestCommand { get; set; }

        #endregion
    }
}
