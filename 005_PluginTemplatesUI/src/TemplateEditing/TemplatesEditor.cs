/*
 * Hosts an interactive editor for a template's patterns, their controls and variables on a
 * rendering canvas, and turns every edit into an operation of the undo/redo manager. Most edits
 * clone the selected pattern, change the clone and hand old and new patterns to the manager. Its
 * callbacks update the template model, block further undo/redo execution and ask the canvas for a
 * rebuild. The canvas calls back through InitialRequested and ChangesRequested, whose handlers
 * build pattern or control visuals in parallel tasks, wait for them, and swap them in through the
 * Dispatcher. They then rebuild bounds and the spatial hit-test grid and permit execution again.
 * Cleanup is the teardown path and must run before the editor is dropped.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using ActiproSoftware.Windows;
using ActiproSoftware.Windows.Controls.Docking;
using ActiproSoftware.Windows.Controls.Ribbon;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Extensions;
using Quaneren.Core.Geometry;
using Quaneren.Core.Plotting;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.Parameters;
using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Core.Editors.Visuals;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.Overlays;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Actions;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Quaneren.Presentation.Core.Rendering.Parameters;
using Quaneren.Presentation.Core.UndoRedo;
using global::Templates.Engine;
using global::Templates.Engine.Controls;
using global::Templates.Engine.Controls.Adjusters;
using global::Templates.Engine.Controls.Constraints;
using global::Templates.Engine.Controls.Enhancers;
using global::Templates.Engine.Controls.Expanders;
using global::Templates.Engine.Controls.Extenders;
using global::Templates.Engine.Controls.Modifiers;
using global::Templates.Engine.Exceptions;
using global::Templates.Engine.Extensions;
using global::Templates.Engine.Groups;
using global::Templates.Engine.Settings;
using global::Templates.Engine.Utilities;
using global::Templates.Engine.Variables;
using GalaSoft.MvvmLight;
using Plugin.Templates.UI.Presentation;
using Plugin.Templates.UI.Presentation.Actions;
using Plugin.Templates.UI.Presentation.Actions.Reports;
using Plugin.Templates.UI.Presentation.Editor;
using Plugin.Templates.UI.Presentation.Parameters;
using Plugin.Templates.UI.Presentation.States;
using Plugin.Templates.UI.Presentation.Visuals;
using Plugin.Templates.UI.Properties;
using Plugin.Templates.UI.Settings;
using Plugin.Templates.UI.Tools;
using Plugin.Templates.UI.Tools.Groups;
using Plugin.Templates.UI.Tools.Groups.Properties;
using Plugin.Templates.UI.Tools.Groups.Selecting;
using Plugin.Templates.UI.Tools.Measuring;
using Plugin.Templates.UI.Tools.Properties;
using Plugin.Templates.UI.Tools.Properties.Adjusters.AdjustmentPoint;
using Plugin.Templates.UI.Tools.Properties.Adjusters.MeasuredLength;
using Plugin.Templates.UI.Tools.Properties.Adjusters.Radius;
using Plugin.Templates.UI.Tools.Properties.Adjusters.Tangent;
using Plugin.Templates.UI.Tools.Properties.Adjusters.Tool;
using Plugin.Templates.UI.Tools.Properties.Constraints.Angle;
using Plugin.Templates.UI.Tools.Properties.Constraints.Directional;
using Plugin.Templates.UI.Tools.Properties.Enhancers.Fillet;
using Plugin.Templates.UI.Tools.Properties.Expanders;
using Plugin.Templates.UI.Tools.Properties.Extenders;
using Plugin.Templates.UI.Tools.Properties.Modifiers.Array;
using Plugin.Templates.UI.Tools.Properties.Modifiers.PolarArray;
using Plugin.Templates.UI.Tools.Properties.Modifiers.Scaling;
using Plugin.Templates.UI.Tools.Variables.Importing;
using Plugin.Templates.UI.TemplateEditing.Helpers;
using Plugin.Templates.UI.TemplateEditing.VariableEditing;
using SharpDX;
using Plugin.Templates.UI.Extensions;
using Action = System.Action;
using Control = global::Templates.Engine.Controls.Control;
using Expander = global::Templates.Engine.Controls.Expanders.Expander;

namespace Plugin.Templates.UI.TemplateEditing
{
	/// <summary>
	/// OnApplyTemplate fetches all three parts through GetTemplatePart, which throws when any is
	/// missing or of another type, so a style for this control must supply each of them.
	/// </summary>
	[TemplatePart(Name = "PART_View", Type = typeof (Grid))]
	[TemplatePart(Name = "PART_Canvas", Type = typeof (Quaneren.Presentation.Core.Rendering.Canvas))]
	[TemplatePart(Name = "PART_Overlay", Type = typeof (System.Windows.Controls.Canvas))]
	public class TemplatesEditor : System.Windows.Controls.Control, IEditor, IResourceLifetimeManager, IGeometryCacheSource, IView, IZoomableView
	{
		/// <summary>
		/// Lifetime of each token source made for a visual rebuild. Five minutes after the source
		/// is created its token is cancelled, and factory tasks that have not started by then are
		/// cancelled with it.
		/// </summary>
		private const int CancellationMinutes = 5;

		/// <summary>
		/// Replaced at the start of every rebuild: initial load, pattern replacement, engine toggle
		/// and control visual rebuild. Cleanup cancels the current one, and Canvas_InitialRequested
		/// checks it before publishing its results.
		/// </summary>
		private CancellationTokenSource _factoryCts;
		/// <summary>
		/// Non-null only while the spatial grid overlay is on the canvas. BuildSpatialGrid
		/// re-requests the overlay when this is set, and RemoveSpatialGridVisual resets it to null.
		/// </summary>
		private SpatialGridVisual<IHitTestableVisual> _spatialGridVisual;
		/// <summary>
		/// Last value of the ShowControlInfo setting seen by SetControlVisibility. When the setting
		/// differs from it on a show request, the control visuals are rebuilt instead of only being
		/// made visible.
		/// </summary>
		private bool _oldControlInfoVisible;
		/// <summary>
		/// Set by Cleanup before ClearAllBindings. Clearing a binding can revert a dependency
		/// property to its default and run its change callback, and this flag keeps
		/// OnControlVisualSizeChanged from starting a rebuild during teardown.
		/// </summary>
		private bool _isCleaningUp;
		/// <summary>
		/// Maps a control's runtime type to the properties panel type that GetControlProperties
		/// builds by reflection. The lookup uses the exact type, so a subclass of a listed control
		/// is not found here. Expanders and extenders are not listed; they are handled by the
		/// switch in that method.
		/// </summary>
		private static readonly Dictionary<Type, Type> ControlPropertyDictionary = new Dictionary<Type, Type>
		{
			{typeof(DirectionalConstraint), typeof(DirectionalConstraintProperties)},
			{typeof(AngleConstraint), typeof(AngleConstraintProperties)},
			{typeof(ArcFilletEnhancer), typeof(ArcFilletEnhancerProperties)},
			{typeof(RadiusAdjuster), typeof(RadiusAdjusterProperties)},
			{typeof(TangentAdjuster), typeof(TangentAdjusterProperties)},
			{typeof(PointAdjuster), typeof(AdjustmentPointProperties)},
			{typeof(ToolAdjuster), typeof(ToolAdjusterProperties)},
			{typeof(MeasuredLengthAdjuster), typeof(MeasuredLengthAdjusterProperties)},
			{typeof(Scaler), typeof(ScalerProperties)},
			{typeof(ArrayModifier), typeof(ArrayModifierProperties)},
			{typeof(PolarArrayModifier), typeof(PolarArrayModifierProperties)}
		};

		/// <summary>
		/// Lazily filled with the Ready resource by the Status getter.
		/// </summary>
		private string _status;
		private readonly TemplatesSettings _settings;
		private Grid _partView;
		private Quaneren.Presentation.Core.Rendering.Canvas _partCanvas;
		private System.Windows.Controls.Canvas _partOverlay;
		/// <summary>
		/// Backing field of SpatialGrid. The initial build and the rebuild after each pattern
		/// change replace it on the dispatcher thread, and Cleanup sets it to null.
		/// </summary>
		private SpatialGrid<IHitTestableVisual> _spatialGrid;

		static TemplatesEditor()
		{
			// Points the default style key at this type, so the theme style that supplies the
			// template and its named parts is applied.
			DefaultStyleKeyProperty.OverrideMetadata(typeof(TemplatesEditor),
				new FrameworkPropertyMetadata(typeof(TemplatesEditor)));
		}

		/// <summary>
		/// The constructor registers the input profiles of every action here, and OnApplyTemplate
		/// initializes it with the view and canvas parts.
		/// </summary>
		public InputEventManager InputEventManager { get; } = new InputEventManager();

		private readonly WordGeometryDictionary _wordGeometryDictionary = new WordGeometryDictionary();

		/// <summary>
		/// Maps each template pattern to its visual. The initial build replaces the whole
		/// dictionary. Later rebuilds remove the old pattern keys and add the new ones, so lookups
		/// must use the pattern instance that is current after the last change.
		/// </summary>
		public TemplatePatternVisualDictionary Patterns { get; private set; } = new TemplatePatternVisualDictionary();

		/// <summary>
		/// The editor starts in the None state. Assignments through CurrentState clean up the
		/// previous state, while FinishControlCreation writes this field directly to skip that
		/// cleanup.
		/// </summary>
		private State _currentState = new None();

		public TemplatesEditor(TemplatesSettings settings)
		{
			// ShowControlInfo is captured here, so the first SetControlVisibility call only
			// rebuilds if the setting changed after construction.
			_settings = settings;
			_oldControlInfoVisible = settings.ShowControlInfo;

			var actions = new Presentation.Action[]
			{
				new ZoomIn(this),
				new ZoomOut(this),
				new ZoomAll(this),
				new ZoomSelected(this),
				new EnablePanning(this),
				new DisablePanning(this),
				new Presentation.Actions.Pan(this),
				new EnableSelectingMultiplePatterns(this),
				new DisableSelectingMultiplePatterns(this),
				new SelectPattern(this),
				new SelectControl(this),
				new RemoveControl(this),
				new DeselectAllPatterns(this),
				new UnselectAllPatterns(this),
				new Presentation.Actions.SelectMultiplePatterns(this),
				new SelectAllPatterns(this),
				new ResizePatternSelectionMarquee(this),
				new SelectPatternsByMarquee(this),
				new EnableStickyDrag(this),
				new DisableStickyDrag(this),
				new CommitDraggedControl(this),
				new CommitDraggedPatterns(this),
				new HoverOnVisual(this),
				new RenewPatternInfoTip(this),
				new Presentation.Actions.DragTwoPointControl(this),
				new Presentation.Actions.DragExpander(this),
				new Presentation.Actions.DragPatterns(this),
				new Undo(this),
				new Redo(this),
				new EditControlParameter(this),
				new FocusPanelContent(this),
				new ReactivateLastTool(this)
			};
			// An action may supply several input profiles. Each profile is registered with that
			// action's Execute as its handler, so one action can answer several gestures.
			foreach (var action in actions)
			foreach (var profile in action.GetProfiles())
				InputEventManager.ProfileManager.AddProfile(profile, action.Execute);

			HitTester = new VisualHitTester(this);
			// The marquee's Path is added to the overlay part in OnApplyTemplate and removed again
			// in ClearTemplateParts.
			_selectionMarquee = new RectangularSelectionMarquee(this);
			ProblemVisuals = new ProblemVisualCollection(this);

			// TemplatesEditor_Loaded detaches itself only after it has started the render thread.
			// SizeChanged is detached in Cleanup.
			Loaded += TemplatesEditor_Loaded;
			SizeChanged += TemplatesEditor_SizeChanged;
		}

		/// <summary>
		/// Tears the editor down in a fixed order. It first blocks undo/redo execution and input,
		/// marks cleanup, clears bindings and cancels any running visual build. It then queues
		/// canvas work: removing the spatial grid overlay, and disposing the pattern visuals and
		/// word geometry. A dispatched step then detaches the template parts and clears the undo
		/// history. Everything is queued before the render thread is stopped.
		/// </summary>
		public void Cleanup()
		{
			UndoRedoManager.PreventExecutionFrom(this);
			InputEventManager.Register(false);
			SizeChanged -= TemplatesEditor_SizeChanged;
			// Set before bindings are cleared, so that change callbacks fired by the cleared
			// bindings see it.
			_isCleaningUp = true;
			BindingOperations.ClearAllBindings(this);

			// Cancelling stops factory tasks that have not started yet, and makes
			// Canvas_InitialRequested return before it publishes anything.
			if (_factoryCts != null && !_factoryCts.IsCancellationRequested)
				_factoryCts.Cancel();

			// Dropping the grid here means a later read of SpatialGrid creates an empty one.
			_spatialGrid = null;

			// A parameter without a grid makes BuildSpatialGridVisual remove any existing overlay
			// and then return.
			Canvas.RequestChanges(new BuildSpatialGridVisualParameter<IHitTestableVisual>());
			// Disposal of the pattern visuals and the word geometry goes through the canvas's
			// change queue, after the overlay removal requested just before it.
			Canvas.RequestChanges(new LocalFunctionParameter(() =>
			{
				Patterns.Dispose();
				WordGeometryDictionary.Cleanup();
			}));
			Canvas.QueueDispatch(() =>
			{
				ClearTemplateParts();
				UndoRedoManager.ClearAll();
			});

			Canvas.StopRenderThread();
		}

		public string Status
		{
			get
			{
				// Falls back to the Ready resource when no status has been set, and keeps that
				// value.
				return _status ?? (_status = Properties.Resources.Ready);
			}
			set
			{
				// StatusChanged is raised on every assignment, even when the text is unchanged.
				_status = value;
				OnStatusChanged();
			}
		}

		public event EventHandler StatusChanged;

		private void OnStatusChanged()
		{
			var handler = this.StatusChanged;
			// Subscribers receive null event arguments.
			if (handler != null) handler(this, null);
		}

		private void TemplatesEditor_Loaded(object sender, EventArgs e)
		{
			// Returns without detaching this handler when the parts are not applied yet or when
			// running in the designer, so a later Loaded event tries again.
			if (this._partView == null || this._partCanvas == null || DesignerProperties.GetIsInDesignMode(new DependencyObject()))
				return;

			// Undo/redo execution stays blocked until Canvas_InitialRequested has published the
			// first set of visuals and permits it again.
			UndoRedoManager.PreventExecutionFrom(this);

			// The render thread starts with the view part's current size.
			this._partCanvas.StartRenderThread(this._partView.ActualWidth, this._partView.ActualHeight, null, null);

			this.Loaded -= TemplatesEditor_Loaded;
		}

		public TemplatesSettings Settings
		{
			get
			{
				return _settings;
			}
		}

		public Grid View
		{
			get { return _partView; }
		}

		public Quaneren.Presentation.Core.Rendering.Canvas Canvas
		{
			get { return _partCanvas; }
		}

		public System.Windows.Controls.Canvas Overlay
		{
			get { return _partOverlay; }
		}

		public WordGeometryDictionary WordGeometryDictionary
		{
			get { return _wordGeometryDictionary; }
		}

		private void BuildView()
		{
			// Without a render target there is nothing to draw into, so the request is skipped.
			// RequestInitial leads the canvas to raise InitialRequested, which
			// Canvas_InitialRequested handles.
			if (_partCanvas?.RenderTarget == null) return;
			_partCanvas.RequestInitial(null);
		}

		/// <summary>
		/// Runs whenever TemplateDefinition is assigned, so a new definition rebuilds the whole
		/// view.
		/// </summary>
		private static void OnTemplateDefinitionPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((TemplatesEditor)d).BuildView();
		}

		public Double SnappingTolerance
		{
			get { return 30d; }
		}

		public SpatialGrid<IHitTestableVisual> SpatialGrid
		{
			get
			{
				// Never returns null: a missing grid is replaced by an empty one on first read.
				return _spatialGrid ?? (_spatialGrid = new SpatialGrid<IHitTestableVisual>());
			}
			set
			{
				// Assigning null installs an empty grid rather than clearing the field.
				_spatialGrid = value ?? new SpatialGrid<IHitTestableVisual>();
			}
		}

		public VisualHitTester HitTester { get; }

		private void OnZoomFactorPropertyChanged(Single zoomFactor)
		{
			// The canvas may not exist yet when the property changes. OnApplyTemplate copies the
			// current ZoomFactor onto the canvas, so early values are not lost.
			if (Canvas != null)
				Canvas.ZoomFactorConstant = zoomFactor;
		}

		private static void OnZoomFactorPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((TemplatesEditor)d).OnZoomFactorPropertyChanged((Single)e.NewValue);
		}

		public Single ZoomFactor
		{
			get { return (Single)GetValue(ZoomFactorProperty); }
			set { SetValue(ZoomFactorProperty, value); }
		}

		/// <summary>
		/// Default 1.5, copied to the canvas's ZoomFactorConstant.
		/// </summary>
		public static readonly DependencyProperty ZoomFactorProperty =
			DependencyProperty.Register("ZoomFactor", typeof(Single), typeof(TemplatesEditor),
				new PropertyMetadata(1.5f, OnZoomFactorPropertyChanged));

		private void OnInvertZoomDirectionPropertyChanged(Boolean invertZoomDirection)
		{
			// As with the zoom factor, OnApplyTemplate copies the value once the canvas part
			// exists.
			if (Canvas != null)
				Canvas.InvertZoomDirection = invertZoomDirection;
		}

		private static void OnInvertZoomDirectionPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((TemplatesEditor)d).OnInvertZoomDirectionPropertyChanged((Boolean)e.NewValue);
		}

		public Boolean InvertZoomDirection
		{
			get { return (Boolean)GetValue(InvertZoomDirectionProperty); }
			set { SetValue(InvertZoomDirectionProperty, value); }
		}

		public static readonly DependencyProperty InvertZoomDirectionProperty =
			DependencyProperty.Register("InvertZoomDirection", typeof(Boolean), typeof(TemplatesEditor),
				new PropertyMetadata(false, OnInvertZoomDirectionPropertyChanged));

		/// <summary>
		/// Arrow size, label size and complex rendering share one change callback, and any of them
		/// rebuilds every control visual.
		/// </summary>
		public static readonly DependencyProperty ControlArrowSizeProperty =
			DependencyProperty.Register("ControlArrowSize", typeof(Single), typeof(TemplatesEditor),
				new PropertyMetadata(TemplatesSettings.ControlArrowSizeDefault, OnControlVisualSizeChanged));

		public static readonly DependencyProperty ControlLabelSizeProperty =
			DependencyProperty.Register("ControlLabelSize", typeof(Single), typeof(TemplatesEditor),
				new PropertyMetadata(TemplatesSettings.ControlLabelSizeDefault, OnControlVisualSizeChanged));

		public static readonly DependencyProperty EnableComplexControlRenderingProperty =
			DependencyProperty.Register("EnableComplexControlRendering", typeof(
				bool), typeof(TemplatesEditor),
				new PropertyMetadata(TemplatesSettings.EnableComplexControlRenderingDefault, OnControlVisualSizeChanged));

		public Single ControlArrowSize
		{
			get
			{
				return (Single)GetValue(ControlArrowSizeProperty);
			}
			set
			{
				SetValue(ControlArrowSizeProperty, value);
			}
		}

		public Single ControlLabelSize
		{
			get
			{
				return (Single)GetValue(ControlLabelSizeProperty);
			}
			set
			{
				SetValue(ControlLabelSizeProperty, value);
			}
		}

		public Boolean EnableComplexControlRendering
		{
			get
			{
				return (Boolean)GetValue(EnableComplexControlRenderingProperty);
			}
			set
			{
				SetValue(EnableComplexControlRenderingProperty, value);
			}
		}

		private static void OnControlVisualSizeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var editor = (TemplatesEditor)d;

			// Skips the rebuild before loading, without a canvas, during Cleanup and in the
			// designer. In each of those cases RebuildControlVisuals would either fail on a
			// missing canvas or work on an editor being torn down.
			if (!editor.IsLoaded || editor.Canvas == null || editor._isCleaningUp ||
			    DesignerProperties.GetIsInDesignMode(new DependencyObject()))
				return;

			editor.RebuildControlVisuals();
		}

		public TemplateDefinition TemplateDefinition
		{
			get
			{
				return (TemplateDefinition)GetValue(TemplateDefinitionProperty);
			}
			set
			{
				SetValue(TemplateDefinitionProperty, value);
			}
		}

		public static readonly DependencyProperty TemplateDefinitionProperty =
			DependencyProperty.Register("TemplateDefinition", typeof(
				TemplateDefinition), typeof(TemplatesEditor),
				new PropertyMetadata(null, OnTemplateDefinitionPropertyChanged));

		public TemplatePattern SelectedPattern
		{
			get
			{
				// Returns null unless exactly one pattern is selected. FinishControlCreation,
				// RemoveControl, ReplaceControl, StopGrouping and RemoveGroup all dereference it,
				// so they rely on a single selection.
				if (Patterns.Selected.Count != 1) return null;
				return Patterns.Selected[0];
			}
		}

		public PatternInfoTipView PatternInfoTipView
		{
			get { return _patternInfoTipView; }
		}

		public System.Windows.Point PatternInfoTipOffset
		{
			get { return new System.Windows.Point(16d, 18d); }
		}

		public Boolean ShowPatternInfoTip
		{
			get { return (Boolean)GetValue(ShowPatternInfoTipProperty); }
			set { SetValue(ShowPatternInfoTipProperty, value); }
		}

		public static readonly DependencyProperty ShowPatternInfoTipProperty =
			DependencyProperty.Register("ShowPatternInfoTip", typeof(Boolean), typeof(TemplatesEditor),
				new PropertyMetadata(true));

		private PatternInfoTipView _patternInfoTipView;

		/// <summary>
		/// True from RebuildControlVisuals until ChangeControlVisuals finishes its dispatcher step.
		/// </summary>
		public bool IsRebuildingControlVisuals { get; private set; }

		public ProblemVisualCollection ProblemVisuals { get; }

		public ToolGroupManager ToolGroupManager { get; internal set; }

		public MeasuredLengthManager MeasuredLengths { get; private set; }

		public ControlVisualGenerationContainer GetVisualDependencies()
			=> new ControlVisualGenerationContainer(this.Settings);

		public bool IsPatternHidden(TemplatePattern pattern) => this.TemplateDefinition.Template.IsPatternHidden(pattern);

		/// <summary>
		/// Enters control creation only when exactly one pattern is selected and the state is
		/// ViewerNavigation or None. The result tells the caller whether the Creating state was
		/// entered.
		/// </summary>
		public Boolean EnterCreation(ToolGroupManager manager)
		{
			if (!IsOnePatternSelected || !(CurrentState is ViewerNavigation || CurrentState is None))
				return false;

			if (CurrentState is IEditorInUseState && CurrentState as Creating == null)
				return false;

			CurrentState = new Creating(manager);

			// Focus is deferred at Background priority, so it is set after the dispatcher has
			// finished its current work.
			Dispatcher.BeginInvoke(new Action(() => { View?.Focus(); }), DispatcherPriority.Background);

			return true;
		}

		/// <summary>
		/// Ends the Creating state. Cancelling deactivates the manager's tool and returns to None.
		/// Committing takes the control from the creation tool, adds it to a clone of the selected
		/// pattern and records the change. A measure control is routed through
		/// AddMeasuredLengthControl, which also adds its measured variable. A one-shot handler runs
		/// once the visuals of the replaced pattern are rebuilt.
		/// </summary>
		public void FinishControlCreation(bool cancel)
		{
			var creating = CurrentState as Creating;
			if (creating == null) return;

			if (cancel)
			{
				DeactivateEditorTool(creating.Manager);
				return;
			}

			var control = creating.Manager.CreationTool.GetControl();

			var newPattern = SelectedPattern.CloneTemplatePattern();
			// A two-point control enters the pattern's controls, which the visuals, saving and
			// applying variables read.
			newPattern.AddControl(control, addToPattern: true);

			var report = new AddControlReport(control, creating.Manager.CreationTool.ImageName);

			// Runs after ReplacePatternVisuals raises PatternChangeCompleted. By then the new
			// pattern's visual exists and stays selected, because its helper copied the old
			// visual's selection. SelectedPattern therefore already names the clone.
			RegisterSingleActionOnPatternChangeCompleted(() =>
			{
				if (_settings.ConsecutiveControlCreation && creating.Manager.CanReactivateCurrentTool())
				{
					// Writing the field directly skips Creating's Cleanup and the
					// CurrentStateChanged event, so the tool group can be reactivated for the next
					// control.
					_currentState = new None();
					creating.Manager.ReactivateToolGroup();
				}
				else
				{
					creating.Manager.DeactivateCurrentTool();
					CurrentState = new None();
					// Selecting the new control's visual also opens its properties panel through
					// OnSelectedControlChanged.
					SelectControl(Patterns[SelectedPattern].ControlVisuals.FromControl(control));
				}
			});

			if (control.ControlType == ControlPositionerType.Measure)
				AddMeasuredLengthControl(SelectedPattern, newPattern, control, report);
			else
				ReplacePattern(SelectedPattern, newPattern, report);
		}

		/// <summary>
		/// Removes every control from a clone of the selected pattern as one undoable step. Measure
		/// controls name global variables, and those variables are removed too, together with the
		/// variables GetAffectedVariables reports for them. This path is taken even when there are
		/// no measure controls, in which case the variable list is empty.
		/// </summary>
		public void RemoveAllControls()
		{
			var newPattern = SelectedPattern.CloneTemplatePattern();
			var variables = new List<Variable>();

			// The control list is copied first because RemoveControl changes the collection being
			// enumerated.
			foreach (var control in newPattern.Controls.GetAllControls().ToList())
			{
				newPattern.RemoveControl(control);

				Variable variable;
				if (control.ControlType == ControlPositionerType.Measure &&
				    TemplateDefinition.Template.GlobalVariables.TryGetVariableByName(control.VariableName, out variable))
					variables.Add(variable);
			}

			variables.AddRangeWithoutDuplicates(EngineUtilities.GetAffectedVariables(variables,
				TemplateDefinition.Template.GlobalVariables));

			var report = new RemoveAllControlsReport(SelectedPattern, newPattern);
			var helper = new MeasuredLengthControlHelper(newPattern, SelectedPattern, variables);
			// The removal is the forward step here, so RemoveMeasuredLengthControlAction is the
			// second callback. The helper takes the clone and the current pattern in the reverse
			// order of AddMeasuredLengthControl. The remove action swaps the helper's NewPatterns
			// back to its OldPatterns.
			UndoRedoManager.DualAction(helper, AddMeasuredLengthControlAction, RemoveMeasuredLengthControlAction,
				report);
		}

		/// <summary>
		/// Removes one control from the selected pattern. Removing an enhancer also removes the
		/// measure adjuster attached at the enhancer's connecting point, and from then on that
		/// adjuster is the control that drives the report and the variable handling. For a measure
		/// control, every pattern that uses the removed variables is edited as well.
		/// </summary>
		public void RemoveControl(Control control)
		{
			var newPattern = SelectedPattern.CloneTemplatePattern();
			newPattern.RemoveControl(control);

			var enhancer = control as Enhancer;
			if (enhancer != null)
			{
				var adjuster =
					newPattern.Controls.Adjusters.FirstOrDefault(
						a => a.ControlType == ControlPositionerType.Measure && a.ElementId == enhancer.ConnectingPointId);
				if (adjuster != null)
				{
					// Swapping to the adjuster makes the report and the measure check below
					// describe the adjuster instead of the enhancer.
					control = adjuster;
					newPattern.RemoveControl(adjuster);
				}
			}

			// The private setter is used, so OnSelectedControlChanged is not raised. The panel is
			// cleared separately below.
			SelectedControl = null;

			if (PanelTool != null)
				PanelTool = null;

			var report = new RemoveControlReport(control);

			if (control.ControlType != ControlPositionerType.Measure)
			{
				ReplacePattern(SelectedPattern, newPattern, report);
				return;
			}

			Variable variable;
			// The lookup result is not checked, so the variable list starts with whatever the out
			// parameter received.
			TemplateDefinition.Template.GlobalVariables.TryGetVariableByName(control.VariableName, out variable);
			var variables = new List<Variable> {variable};
			variables.AddRangeWithoutDuplicates(EngineUtilities.GetAffectedVariables(variables,
				TemplateDefinition.Template.GlobalVariables));
			// Seeded with the selected pattern's clone, so edits to that pattern accumulate on the
			// clone already made above.
			var oldNewPatternsMap = new Dictionary<TemplatePattern, TemplatePattern> {{SelectedPattern, newPattern}};
			foreach (var templatePattern in TemplateDefinition.Template.TemplatePatterns)
			{
				foreach (var var in variables)
				{
					if (templatePattern.Controls.AnyControlsUseVariable(var.Name))
					{
						// Each other pattern is cloned once and reused for every further variable
						// it uses. For example, a pattern mentioning two removed variables gets
						// one clone with both edits.
						var p = oldNewPatternsMap.ContainsKey(templatePattern)
							? oldNewPatternsMap[templatePattern]
							: templatePattern.CloneTemplatePattern();
						// The RemoveControlsWithVariables setting chooses whether dependent
						// controls are deleted or only lose their variable references.
						if (_settings.RemoveControlsWithVariables)
							p.RemoveControlsUsingVariable(var.Name);
						else
							p.RemoveVariableMentions(var.Name);
						oldNewPatternsMap[templatePattern] = p;
					}
				}
			}

			var helper = new MeasuredLengthControlHelper(oldNewPatternsMap.Values.ToList(),
				oldNewPatternsMap.Keys.ToList(), variables);
			UndoRedoManager.DualAction(helper, AddMeasuredLengthControlAction, RemoveMeasuredLengthControlAction, report);
		}

		/// <summary>
		/// Replaces one control in a clone of the selected pattern. If the clone does not contain
		/// the old control, nothing is recorded. Offset changes get their own report type. If the
		/// old control was selected, the new one is selected once the rebuild completes. Measure
		/// controls rename their variable through a single action. That path always regenerates
		/// geometry, so resourceGeneration only applies to other controls.
		/// </summary>
		public void ReplaceControl(Control oldControl, Control newControl, ControlChangeType change,
			GeometryResourceGeneration resourceGeneration)
		{
			var newPattern = SelectedPattern.CloneTemplatePattern();

			if (!newPattern.ReplaceControl(oldControl, newControl))
				return;

			OperationReport report;
			if (change == ControlChangeType.Offset)
				report = new ChangeControlOffsetReport(oldControl, newControl);
			else
				report = new ModifyControlReport(oldControl, newControl, change);

			System.Diagnostics.Debug.Assert(SelectedPattern != null);

			// The selection is matched either by visual identity or by the control the selected
			// visual holds.
			if (SelectedControl == Patterns[SelectedPattern].ControlVisuals.FromControl(oldControl) ||
			    SelectedControl != null && SelectedControl.Control == oldControl)
			{
				RegisterSingleActionOnPatternChangeCompleted(
					() => { SelectControl(Patterns[newPattern].ControlVisuals.FromControl(newControl)); });
			}

			if (newControl.ControlType == ControlPositionerType.Measure)
			{
				Variable variable;
				TemplateDefinition.Template.GlobalVariables.TryGetVariableByName(oldControl.VariableName, out variable);
				// Both helpers list the selected pattern in both positions. The action takes the
				// old pattern list of the first helper and the new pattern list of the second.
				var oldHelper = new MeasuredLengthControlHelper(SelectedPattern, SelectedPattern, variable);
				var newHelper = new MeasuredLengthControlHelper(newPattern, newPattern,
					variable.With(newControl.VariableName));
				UndoRedoManager.SingleAction(oldHelper, newHelper, ReplaceMeasuredLengthControlAction, report);
			}
			else
			{
				ReplacePattern(SelectedPattern, newPattern, report, resourceGeneration);
			}
		}

		/// <summary>
		/// Variables are paired by index, so both helpers must list the same number of variables in
		/// the same order. Each old variable takes the name held at the same index by the new
		/// helper. The patterns are then swapped and both change events are raised.
		/// </summary>
		private void ReplaceMeasuredLengthControlAction(MeasuredLengthControlHelper oldHelper,
			MeasuredLengthControlHelper newHelper)
		{
			for (var i = 0; i < oldHelper.Variables.Count; i++)
			{
				TemplateDefinition.Template.GlobalVariables.ReplaceName(oldHelper.Variables[i], newHelper.Variables[i].Name);
			}

			ReplacePatterns(oldHelper.OldPatterns, newHelper.NewPatterns, GeometryResourceGeneration.New);
			OnVariableCollectionChanged(VariableCollectionChangeType.Complex);
			OnControlCollectionChanged();
		}

		/// <summary>
		/// The variables are added before the pattern swap is requested, so the template already
		/// holds them when the new visuals are built.
		/// </summary>
		private void AddMeasuredLengthControlAction(MeasuredLengthControlHelper helper)
		{
			foreach (var var in helper.Variables)
			{
				TemplateDefinition.Template.GlobalVariables.Add(var);
			}

			ReplacePatterns(helper.OldPatterns, helper.NewPatterns, GeometryResourceGeneration.New);
			OnVariableCollectionChanged(VariableCollectionChangeType.Complex);
			OnControlCollectionChanged();
		}

		/// <summary>
		/// Inverse of the add action: it removes the helper's variables and swaps its NewPatterns
		/// back to its OldPatterns.
		/// </summary>
		private void RemoveMeasuredLengthControlAction(MeasuredLengthControlHelper helper)
		{
			foreach (var var in helper.Variables)
			{
				TemplateDefinition.Template.GlobalVariables.Remove(var);
			}

			ReplacePatterns(helper.NewPatterns, helper.OldPatterns, GeometryResourceGeneration.New);
			OnVariableCollectionChanged(VariableCollectionChangeType.Complex);
			OnControlCollectionChanged();
		}

		/// <summary>
		/// Records a new measure control together with a measured global variable named after it.
		/// The second constructor argument is the adjuster's element id as a string. The cast means
		/// a measure control must be an Adjuster, and any other type throws. Adding is the forward
		/// callback and removing is its undo.
		/// </summary>
		private void AddMeasuredLengthControl(TemplatePattern oldPattern, TemplatePattern newPattern, Control control,
			OperationReport report)
		{
			var helper = new MeasuredLengthControlHelper(oldPattern, newPattern,
				new Variable(control.VariableName, ((Adjuster) control).ElementId.ToString(), null, global::Templates.Engine.Variables.ValueType.Measured, Settings.LengthUnits, false));

			UndoRedoManager.DualAction(helper, RemoveMeasuredLengthControlAction, AddMeasuredLengthControlAction, report);
		}

		public event EventHandler ControlCollectionChanged;

		private void OnControlCollectionChanged()
		{
			var handler = this.ControlCollectionChanged;
			if (handler != null) handler(this, new EventArgs());
		}

		public double PatternStickyInterval
		{
			get { return 100d; }
		}

		public double ControlStickyInterval
		{
			get { return 50d; }
		}

		public int Ppi
		{
			get { return 96; }
		}

		/// <summary>
		/// Cleanup runs on the outgoing state before the new one is stored, and CurrentStateChanged
		/// receives the previous state. Assigning the current instance again cleans it up and keeps
		/// it as the current state.
		/// </summary>
		public State CurrentState
		{
			get { return _currentState; }
			set
			{
				_currentState?.Cleanup();

				var previousState = _currentState;
				_currentState = value;

				OnCurrentStateChanged(previousState);
			}
		}

		public event EventHandler<State> CurrentStateChanged;

		private void OnCurrentStateChanged(State previousState)
		{
			var handler = CurrentStateChanged;
			if (handler != null) handler(this, previousState);
		}

		public bool HasFocus
		{
			get { return _partView != null && _partView.IsFocused; }
		}

		private readonly ISelectionMarquee _selectionMarquee;

		public ISelectionMarquee SelectionMarquee
		{
			get { return _selectionMarquee; }
		}

		public PrimeReport GetPrimeUndoReport()
		{
			// Used as the base entry of the lazily created undo/redo manager.
			return new PrimeReport(Properties.Resources.OpenTemplate, Properties.Resources.OpenTemplateDescription,
				"Open", "");
		}

		public Boolean IsOnePatternSelected
		{
			// The null check is redundant with the count, because SelectedPattern is non-null
			// whenever exactly one pattern is selected.
			get { return Patterns.Selected.Count == 1 && SelectedPattern != null; }
		}

		private Manager _undoRedoManager;

		public Manager UndoRedoManager
		{
			get
			{
				// Created on first use with the open-template report as its base entry. Cleanup
				// clears it but keeps the instance.
				return _undoRedoManager ?? (_undoRedoManager = new Manager(GetPrimeUndoReport()));
			}
			set { _undoRedoManager = value; }
		}

		private void OnCanvasStatisticsChanged()
		{
			if (_partCanvas == null) return;
			// OnApplyTemplate also copies the statistics, so a value set before the canvas exists
			// still reaches it.
			_partCanvas.Statistics = CanvasStatistics;
		}

		private static void OnCanvasStatisticsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((TemplatesEditor)d).OnCanvasStatisticsChanged();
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

		public static readonly DependencyProperty CanvasStatisticsProperty =
			DependencyProperty.Register("CanvasStatistics", typeof(
				CanvasStatistics), typeof(TemplatesEditor),
				new PropertyMetadata(null, OnCanvasStatisticsChanged));

		public object PanelContent
		{
			// Dereferences the panel tool, so this is only valid while a tool is set. The
			// PanelTool setter passes null instead of reading it when the tool is cleared.
			get { return _panelTool.View; }
		}

		private ContentTool _panelTool;

		public ContentTool PanelTool
		{
			get { return _panelTool; }
			set
			{
				// The previous tool is cleaned up even when the same instance is assigned again.
				_panelTool?.Cleanup();
				_panelTool = value;
				OnPanelContentChanged(value == null ? null : PanelContent);
			}
		}

		public event EventHandler<object> PanelContentChanged;

		private void OnPanelContentChanged(object content)
		{
			var handler = PanelContentChanged;
			if (handler != null) handler(this, content);
		}

		/// <summary>
		/// Unions the control presentation bounds of every pattern not listed as hidden. Each
		/// pattern's bounds first pass through InflateZeroDimension(3.0). With every pattern hidden
		/// the result is empty, which RequestBuildingSpatialGridVisual checks for.
		/// </summary>
		public static RectangularBounds GetBounds(Template template)
		{
			return new RectangularBounds(
				template.TemplatePatterns.Where(p => !template.HiddenPatterns.Contains(p.PersistentId)).Select(p => p.GetControlPresentationBounds().InflateZeroDimension(3.0)));
		}

		/// <summary>
		/// Created on the first canvas size change. When it fires it detaches the LayoutUpdated
		/// handler, so ZoomAll follows size changes only until the timer elapses.
		/// </summary>
		private DispatcherTimer _layoutUpdatedTimer;
		/// <summary>
		/// Last canvas size that triggered ZoomAll. Layout passes that change neither dimension by
		/// 0.1 or more are ignored.
		/// </summary>
		private double _lastCanvasWidth;
		private double _lastCanvasHeight;

		public void BuildCanvasBounds()
		{
			if (_partCanvas == null) return;
			_partCanvas.Bounds = GetBounds(TemplateDefinition.Template).ToRectangleF();
		}

		/// <summary>
		/// Supplies the bounds the spatial grid stores for each visual. A pattern visual uses its
		/// pattern's control presentation bounds. A control visual takes its control's bounds
		/// relative to the parent pattern, rotated by the pattern's rotation, then shifted by the
		/// pattern's location minus its bounds centre. Any other visual is given the unit square.
		/// </summary>
		private static RectangularBounds GetBounds(IHitTestableVisual visual)
		{
			switch (visual)
			{
				case TemplatePatternVisual v:
					return v.Pattern.GetControlPresentationBounds();
				case ControlVisual visual1:
				{
					var controlVisual = visual1;
					var transform = new Transform2d();
					transform.Rotate(controlVisual.Parent.Rotation);
					transform.Translate(controlVisual.Parent.Location - controlVisual.Parent.GetBounds().Center);
					return controlVisual.Control.GetBounds(controlVisual.Parent).Transform(transform);
				}
			}

			return RectangularBounds.UnitSquare;
		}

		/// <summary>
		/// Indexes every pattern visual and every control visual of every pattern in one grid, so
		/// hit testing finds both kinds.
		/// </summary>
		public SpatialGrid<IHitTestableVisual> BuildSpatialGrid(TemplatePatternVisualDictionary visuals,
			RectangularBounds bounds)
		{
			var visualList = visuals.Values.Cast<IHitTestableVisual>()
				.Concat(visuals.Values.SelectMany(v => v.ControlVisuals.GetAllVisuals())).ToList();
			// This method also runs from canvas change handlers, so the statistics dependency
			// property is read through the Dispatcher.
			var stats = Dispatcher.Invoke(() => CanvasStatistics);
			stats?.SpatialGridConstruction.Start();
			var spatialGrid = new SpatialGrid<IHitTestableVisual>(bounds, visualList, GetBounds,
				new System.Windows.Size(0.0195, 0.0195), 5);
			stats?.SpatialGridConstruction.Stop();

			// When the overlay is shown it is requested again, so it follows the rebuilt visuals.
			if (_spatialGridVisual != null)
				RequestBuildingSpatialGridVisual();

			return spatialGrid;
		}

		/// <summary>
		/// Rebuilds from the current Patterns and template bounds and stores the result, so it must
		/// run on the dispatcher thread after Patterns is updated.
		/// </summary>
		public void BuildSpatialGrid()
		{
			SpatialGrid = BuildSpatialGrid(Patterns, GetBounds(TemplateDefinition.Template));
		}

		private void RequestBuildingSpatialGridVisual()
		{
			// No overlay is requested when every pattern is hidden and the bounds are empty.
			if (GetBounds(TemplateDefinition.Template).IsEmpty)
				return;

			Canvas.RequestChanges(new BuildSpatialGridVisualParameter<IHitTestableVisual>(SpatialGrid));
		}

		/// <summary>
		/// None and Hovering count as the default. Creating, Measuring, Grouping and SelectingGroup
		/// are each ended without committing. Any other state is left as it is.
		/// </summary>
		public void GoToDefaultState()
		{
			if (CurrentState is None || CurrentState is Hovering)
				return;

			if (CurrentState is Creating)
			{
				FinishControlCreation(true);
				return;
			}

			if (CurrentState is Measuring)
			{
				StopMeasuring();
				return;
			}

			if (CurrentState is Grouping)
			{
				StopGrouping(true);
				return;
			}

			if (CurrentState is SelectingGroup)
			{
				StopSelectingGroup();
			}
		}

		// ReSharper disable once UnusedMember.Global
		public void ToggleSpatialGridRendering()
		{
			// Acts as a switch: with an overlay shown, the empty parameter removes it; otherwise
			// one is built from the current grid.
			if (_spatialGridVisual != null)
				_partCanvas.RequestChanges(new BuildSpatialGridVisualParameter<IHitTestableVisual>());
			else RequestBuildingSpatialGridVisual();
		}

		/// <summary>
		/// Undo callback for both applying and reverting variables. Hidden patterns are dropped
		/// from both sides. Before applying, each entity visual is copied as a non-hit-testable
		/// original under the Original brush, so the pre-engine shape can stay on screen. The
		/// variable state of each old visual is flipped, the status is set, and the canvas is asked
		/// for new visuals. VariablesApplied fires now, and EngineCompleted fires only after the
		/// rebuild.
		/// </summary>
		private void ToggleEngine(Dictionary<Guid, TemplatePattern> oldPatterns,
			Dictionary<Guid, TemplatePattern> newPatterns)
		{
			var reverting = false;

			oldPatterns = oldPatterns.Where(p => !IsPatternHidden(p.Value)).ToDictionary(p => p.Key, p => p.Value);
			newPatterns = newPatterns.Where(p => !IsPatternHidden(p.Value)).ToDictionary(p => p.Key, p => p.Value);

			foreach (var pattern in oldPatterns)
			{
				var visual = Patterns[pattern.Value];
				// The flag accumulates, so once a pattern with applied variables has been seen,
				// originals are no longer captured. RunEngine passes only unapplied patterns and
				// UndoEngine only applied ones, so each call sees a uniform set.
				reverting |= visual.VariablesApplied;

				if (!reverting)
					foreach (var pair in visual.EntityVisuals)
					{
						var originalVisual = new EntityVisual(this, pair.Key, pair.Value, visual.Transform, pair.Value.ToolMap)
						{
							IsHitTestable = false
						};
						originalVisual.SetBrush(Brushes.Common[TemplateBrush.Original]);

						originalVisual.RenderDescriptions.ForEach(r =>
						{
							r.ZOrder = TemplateRenderingZOrders.OriginalEntity;
							// Originals are shown only when ShowOriginals is on, and seam entities
							// only when ShowSeams is on as well.
							r.IsVisible = _settings.ShowOriginals &&
							(_settings.ShowSeams || !pair.Key.IsSeamEntity(pattern.Value));
						});

						visual.OriginalEntityVisuals[pair.Key] = originalVisual;
					}

				visual.ToggleVariableState();
			}

			Status = reverting ? Properties.Resources.Ready : Properties.Resources.VariablesApplied;

			ReplaceEnginePatterns(oldPatterns, newPatterns, reverting);
			OnVariablesApplied(reverting ? EngineDirection.Reverting : EngineDirection.Applying);
		}

		/// <summary>
		/// Selects one pattern as an undoable step and throws on null. Nothing happens if it is
		/// already selected. With nothing selected it is toggled on; otherwise it replaces the
		/// whole selection through SetPatternSelections.
		/// </summary>
		public void SelectPattern(TemplatePattern pattern)
		{
			if(pattern==null)
			{
				throw new ArgumentNullException("pattern");
			}


			if (Patterns[pattern].IsSelected) return;

			var patterns = new[] {pattern};
			var report = new SelectPatternsReport(patterns);

			if (Patterns.Selected.Count == 0)
				TogglePatternSelectionState(patterns, report);
			else ReplacePatternSelectionState(patterns, report);
		}

		/// <summary>
		/// Seeds the measured length manager for patterns that already have variables applied and
		/// are not being recomputed. Each measure adjuster records the arc length of the entity its
		/// element id names, keyed by pattern and element. If that entity is missing, it uses the
		/// first entity in pattern order that a transient template point maps to. The direct cast
		/// throws when the named entity is not continuous.
		/// </summary>
		private static void AddInitialMeasuredLengths(IEnumerable<Adjuster> measuredLenAdjusters, TemplatePattern pattern,
			MeasuredLengthManager measuredLengths)
		{
		    foreach (var adjuster in measuredLenAdjusters)
		    {
		        var entity = pattern.Entities.FirstOrDefault(e => e.PersistentId == adjuster.ElementId);
		        if (entity != null)
		        {
		            measuredLengths.TryAdd(pattern.PersistentId, adjuster.ElementId, ((ContinuousEntity) entity).GetArcLength());
		        }
		        else
		        {
		            var entityNotInPattern = pattern.Entities
		                                            .FirstOrDefault(e => pattern.TemplatePoints.Exists(
		                                                                             p => p.IsTransient && p.EntityMaps.HasRelationship(e.PersistentId)))
		                as ContinuousEntity;

		            if (entityNotInPattern != null)
		            {
		                measuredLengths.TryAdd(pattern.PersistentId, adjuster.ElementId, entityNotInPattern.GetArcLength());
		            }
		        }
		    }
		    
		}

		/// <summary>
		/// Applies variables as one undoable step and returns whether anything ran. It runs only in
		/// the None or ViewerNavigation state. Each run gets a fresh measured length manager over
		/// the combined basic and global variables. For example, with A selected, B unselected with
		/// an unapplied measure control, and C unselected without measure controls: A and B are
		/// applied and C is left alone.
		/// </summary>
		public Boolean RunEngine()
		{
			if (!(CurrentState is None) && !(CurrentState is ViewerNavigation) ||
			    CurrentState is IEditorInUseState)
				return false;

			var selectionExists = Patterns.Selected.Any();

			var patternsToApply = new List<TemplatePattern>();
			MeasuredLengths = new MeasuredLengthManager(VariableCollection.GetCombinedVariables(TemplateDefinition.Template.BasicData, TemplateDefinition.Template.GlobalVariables));
			foreach (var pair in Patterns)
			{
				// Unselected patterns still matter when they hold measure adjusters. If unapplied
				// they are applied too, and if applied their lengths are seeded for the engine.
				if (selectionExists && !pair.Value.IsSelected)
				{
					var measuredLenAdjusters = pair.Key.Controls.Adjusters
						.Where(a => a.ControlType == ControlPositionerType.Measure).ToList();
					if (measuredLenAdjusters.Any())
					{
						if (!pair.Value.VariablesApplied)
						{
							patternsToApply.Add(pair.Key);

						}
						else AddInitialMeasuredLengths(measuredLenAdjusters, pair.Key, MeasuredLengths);
					}
				}
				else
				{
					if (!pair.Value.VariablesApplied)
					{
						patternsToApply.Add(pair.Key);
					}
					else
					{
						var measuredLenAdjusters = pair.Key.Controls.Adjusters
							.Where(a => a.ControlType == ControlPositionerType.Measure).ToList();
						if (measuredLenAdjusters.Any())
						{
							AddInitialMeasuredLengths(measuredLenAdjusters, pair.Key, MeasuredLengths);
						}
					}
				}
			}

			// Returns false when every candidate already has its variables applied.
			if (!patternsToApply.Any()) return false;

			// Clears highlights left by an earlier DisplayEngineError before the affected patterns
			// are recomputed.
			if (ProblemVisuals.Any())
			{
				ProblemVisuals.ToggleProblemVisuals(patternsToApply);
				ProblemVisuals.Clear();
			}

			// Keeps each pattern's pre-engine version by persistent id, overwriting an earlier
			// entry. UndoEngine restores from this store.
			foreach (var pattern in patternsToApply)
				TemplateDefinition.OriginalEnginePatterns[pattern.PersistentId] = pattern;

			var engineSettings = new EngineSettings(_settings.UseCloserDistanceToDistance,
				_settings.UseCloserDistanceToVertical, _settings.UseCloserDistanceToHorizontal);
			var newPatterns = TemplateDefinition.Template.ApplyVariables(patternsToApply, engineSettings,
				TemplateDefinition.ToolMap, MeasuredLengths);

			var oldPatterns = patternsToApply.ToDictionary(p => p.PersistentId);
			var report = new RunEngineReport(Properties.Resources.ApplyVariables, Properties.Resources.VariablesAppliedReportDescription, true,
				oldPatterns, newPatterns, TemplateDefinition.Template.BasicData, TemplateDefinition.Template.GlobalVariables);

			// ToggleEngine is both the forward and the undo callback, with the old and new pattern
			// sets swapped.
			UndoRedoManager.SingleAction(oldPatterns, newPatterns, ToggleEngine, report);
			return true;
		}

		/// <summary>
		/// Reverts applied variables as an undoable step. Only the in-use state blocks it, which is
		/// looser than RunEngine. Candidates are hit-testable patterns with applied variables,
		/// limited to the selection when one exists. Each is replaced by its stored original, and a
		/// pattern with no stored original has no replacement in the new set.
		/// </summary>
		public Boolean UndoEngine()
		{
			if (CurrentState is IEditorInUseState)
				return false;

			var selectionExists = Patterns.Selected.Any();

			var oldPatterns = selectionExists
				? Patterns.Where(p => p.Value.IsHitTestable && p.Value.VariablesApplied && p.Value.IsSelected)
					.Select(p => p.Key).ToDictionary(p => p.PersistentId)
				: Patterns.Where(p => p.Value.IsHitTestable && p.Value.VariablesApplied).Select(p => p.Key)
					.ToDictionary(p => p.PersistentId);

			if (!oldPatterns.Any()) return false;

			var newPatterns = TemplateDefinition.OriginalEnginePatterns.Where(p => oldPatterns.ContainsKey(p.Key))
				.Select(p => p.Value).ToDictionary(p => p.PersistentId);
			var report = new RunEngineReport(Properties.Resources.UnapplyVariables, Properties.Resources.VariablesUnappliedReportDescription, false,
				oldPatterns, newPatterns, TemplateDefinition.Template.BasicData, TemplateDefinition.Template.GlobalVariables);

			UndoRedoManager.SingleAction(oldPatterns, newPatterns, ToggleEngine, report);
			return true;
		}

		/// <summary>
		/// Sets the flag until ChangeControlVisuals finishes. Only patterns that have controls are
		/// rebuilt. Without explicit variables, the combined basic data and global variables are
		/// used.
		/// </summary>
		public void RebuildControlVisuals(VariableCollection variables = null)
		{
			IsRebuildingControlVisuals = true;
			Canvas.RequestChanges(new ChangeControlVisualsParameter(Patterns.Where(p => p.Key.Controls.AnyControls).ToDictionary(p => p.Key, p => p.Value),
				variables ?? VariableCollection.GetCombinedVariables(TemplateDefinition.Template.BasicData, TemplateDefinition.Template.GlobalVariables), Canvas.Viewer,
				TemplateDefinition));
		}

		public void SetControlVisibility(Boolean show, bool render)
		{
			SetControlVisibility(show, render, Patterns.Values);
		}

		/// <summary>
		/// A show request made after ShowControlInfo changed triggers a full rebuild instead. For
		/// example, if the setting went from true to false since the last call, show=true rebuilds
		/// once and the next call only toggles visibility. Rendering is optional so callers that
		/// render later can batch the work.
		/// </summary>
		private void SetControlVisibility(Boolean show, Boolean render, ICollection<TemplatePatternVisual> visuals)
		{
			if (show && _oldControlInfoVisible != _settings.ShowControlInfo)
			{
				_oldControlInfoVisible = _settings.ShowControlInfo;
				RebuildControlVisuals();
				return;
			}
			_oldControlInfoVisible = _settings.ShowControlInfo;

			foreach (var visual in visuals)
				visual.ControlVisuals.ForEach(e => e.SetVisibility(show));

			if (render)
				_partCanvas.Render();
		}

		/// <summary>
		/// Toggles only the originals captured when variables were applied, then renders.
		/// </summary>
		public void SetOriginalEntityVisibility(bool show)
		{
			foreach (var pattern in Patterns)
				pattern.Value.OriginalEntityVisuals.ForEach(v => v.Value.SetVisibility(show));

			_partCanvas.Render();
		}

		// ReSharper disable once UnusedMember.Global
		public void SetSeamEntityVisibility(bool show)
		{
			foreach (var pattern in Patterns)
			foreach (var entityVisual in pattern.Value.EntityVisuals)
				if (entityVisual.Key.IsSeamEntity(pattern.Key))
					entityVisual.Value.SetVisibility(show);

			_partCanvas.Render();
		}

		/// <summary>
		/// Records a marquee selection. A rectangle under one unit in both width and height is
		/// ignored, so 0.5 by 3 still selects. A pattern is hit when its view rectangle intersects
		/// the marquee and it is hit-testable. In toggle mode the hits are toggled. Otherwise the
		/// hits and the old selection are toggled together, so a pattern in both lists flips twice
		/// and stays selected.
		/// </summary>
		public void SelectPatterns(Rect rect, OperationReport report, Boolean isTogglingSelection)
		{
			if (rect.Width < 1 && rect.Height < 1)
				return;

			var oldSelection = Patterns.Selected.ToList();
			var newSelection = Patterns.Where(
				p => p.Value.IsHitTestable && _partCanvas.Viewer.GetViewRectangle(p.Value.Bounds).ToRect().IntersectsWith(rect))
				.Select(p => p.Key).ToList();

			// For example, old {A} and hits {A,B} toggle A, B, A, giving {A,B}. Old {A} and no
			// hits toggle A off, reported as deselect-all.
			var toggledSelection = isTogglingSelection
				? newSelection
				: newSelection.Concat(oldSelection).ToList();
			if (toggledSelection.Count == 0) return;

			if (newSelection.Count == 0 && !isTogglingSelection)
				report = new DeselectAllPatternsReport(toggledSelection);
			else report = report.WithDetails(newSelection);

			UndoRedoManager.Transition(toggledSelection.AsReadOnly(), ToggleSelection, report);
		}

		/// <summary>
		/// ToggleSelection applied twice to the same collection restores the earlier selection.
		/// </summary>
		public void TogglePatternSelectionState(IEnumerable<TemplatePattern> patterns, OperationReport report)
		{
			var patternCollection = patterns.ToReadOnlyCollection();
			UndoRedoManager.Transition(patternCollection, ToggleSelection, report);
		}

		/// <summary>
		/// Toggles every listed pattern without drawing, then renders once. The selected control is
		/// dropped when no single pattern is selected, or when the control belongs to another
		/// pattern.
		/// </summary>
		private void ToggleSelection(ReadOnlyCollection<TemplatePattern> patterns)
		{
			foreach (var pattern in patterns)
				Patterns[pattern].ToggleSelectionState(SelectionStateRenderOption.DoNotRender);

			if (SelectedPattern == null || SelectedControl != null && SelectedControl.Parent != SelectedPattern)
				SelectControl(null, true);

			_partCanvas.Render();
			OnSelectedChanged();
			OnSelectedLocationsChanged();
		}

		/// <summary>
		/// Deselects first and selects second, so a pattern in both lists ends selected. The
		/// selected control is always cleared.
		/// </summary>
		private void SetPatternSelections(ReadOnlyCollection<TemplatePattern> deselectPatterns,
			ReadOnlyCollection<TemplatePattern> selectPatterns)
		{
			foreach (var pattern in deselectPatterns)
				Patterns[pattern].SetSelectionState(false, SelectionStateRenderOption.DoNotRender);

			foreach (var pattern in selectPatterns)
				Patterns[pattern].SetSelectionState(true, SelectionStateRenderOption.DoNotRender);

			SelectControl(null, true);

			_partCanvas.Render();
			OnSelectedChanged();
			OnSelectedLocationsChanged();
		}

		/// <summary>
		/// The current selection is snapshot here, so the step can switch between the two
		/// selections.
		/// </summary>
		public void ReplacePatternSelectionState(IEnumerable<TemplatePattern> patterns, OperationReport report)
		{
			var oldSelection = Patterns.Selected.ToReadOnlyCollection();
			var newSelection = patterns.ToReadOnlyCollection();

			UndoRedoManager.SingleAction(oldSelection, newSelection, SetPatternSelections, report);
		}

		/// <summary>
		/// Starts the measuring tool only when exactly one pattern is selected and the state is
		/// None or Hovering. Focus goes to the view so the editor's input reaches the tool.
		/// </summary>
		public void BeginMeasuring()
		{
			if (!CanActivateTool())
				return;

			var editingTool = new Tools.Measuring.Tool(this);
			CurrentState = new Measuring(editingTool);
			PanelTool = editingTool;
			View?.Focus();
		}

		public void StopMeasuring()
		{
			if (!(CurrentState is Measuring))
				return;
			DeactivateEditorTool();
		}

		public void BeginGrouping()
		{
			if (!CanActivateTool())
				return;

			var editingTool = new Tools.Groups.Tool(this);
			CurrentState = new Grouping(editingTool);
			PanelTool = editingTool;
			View?.Focus();
		}

		/// <summary>
		/// Committing reads the grouping tool's selected entities and insertion point before
		/// DeactivateEditorTool replaces the state and cleans up the panel tool. The group is then
		/// recorded as a replacement of the selected pattern.
		/// </summary>
		public void StopGrouping(bool cancel)
		{
			var grouping = CurrentState as Grouping;
			if (grouping == null) return;

			if (cancel)
			{
				DeactivateEditorTool();
				return;
			}

			var newPattern = SelectedPattern.CloneTemplatePattern();
			var group = newPattern.GroupEntities(grouping.GroupingTool.SelectedEntities,
				grouping.GroupingTool.InsertionPoint);
			DeactivateEditorTool();

			var report = new AddGroupReport(group);
			ReplacePattern(SelectedPattern, newPattern, report);
		}

		public void BeginSelectingGroup()
		{
			if (!CanActivateTool())
				return;

			var editingTool = new Tools.Groups.Selecting.Tool(this);
			CurrentState = new SelectingGroup(editingTool);
			PanelTool = editingTool;
			View?.Focus();
		}

		public void StopSelectingGroup()
		{
			if (!(CurrentState is SelectingGroup))
				return;
			DeactivateEditorTool();
		}

		/// <summary>
		/// Ends group selection first, then marks the group active and shows its properties panel.
		/// </summary>
		public void SelectGroup(GroupVisual group)
		{
			StopSelectingGroup();
			group.SetVisualState(VisualAvailabilityState.Active, SelectionStateRenderOption.Render);
			PanelTool = new GroupProperties(this, group);
		}

		/// <summary>
		/// The panel is cleared before the group is removed from a clone, so no properties view is
		/// left over for the removed group.
		/// </summary>
		public void RemoveGroup(GroupVisual groupVisual)
		{
			PanelTool = null;

			var newPattern = SelectedPattern.CloneTemplatePattern();
			newPattern.RemoveGroup(groupVisual.Group);

			var report = new RemoveGroupReport(groupVisual.Group);
			ReplacePattern(SelectedPattern, newPattern, report);
		}

		/// <summary>
		/// Tools need exactly one selected pattern and an idle editor, that is None or Hovering.
		/// </summary>
		public bool CanActivateTool()
		{
			if (!IsOnePatternSelected)
				return false;
			if (!(CurrentState is None) && !(CurrentState is Hovering))
				return false;

			return true;
		}

		/// <summary>
		/// A manager is passed only when a tool group owns the active tool.
		/// </summary>
		private void DeactivateEditorTool(ToolGroupManager manager = null)
		{
			if (manager != null)
				manager.DeactivateCurrentTool();

			CurrentState = new None();
			PanelTool = null;
		}

		/// <summary>
		/// Rebuilds control visuals for the requested patterns in parallel tasks and blocks until
		/// all finish. The old descriptions are removed before each task starts, and each new
		/// collection is swapped into its pattern visual. The dispatcher step then rebuilds the
		/// spatial grid, because control visuals are indexed there, clears the rebuild flag and
		/// applies the ShowControls setting.
		/// </summary>
		private void ChangeControlVisuals(ChangeControlVisualsParameter parameter)
		{
			_factoryCts = new CancellationTokenSource(TimeSpan.FromMinutes(CancellationMinutes));

			var builders =
				Task.WhenAll(
					parameter.Visuals.Select(
						p => StartControlFactoryBuildingTask(p.Value, p.Key, parameter.TemplateDefinition.ToolMap,
							parameter.Viewer.ScaleFactor, parameter.Variables, _settings.ShowControls,
							!parameter.TemplateDefinition.Template.IsPatternHidden(p.Key))))
					.Result;
			foreach (var visuals in builders)
				parameter.Visuals[visuals.Key].ReplaceControlVisuals(visuals.Value);

			Canvas.AddRenderDescriptions(parameter.Visuals.Values.SelectMany(v => v.AllRenderDescriptions));
			Dispatcher.Invoke(() =>
			{
				BuildSpatialGrid();
				IsRebuildingControlVisuals = false;
				if (!_settings.ShowControls)
					SetControlVisibility(false, false, parameter.Visuals.Values);
			});
		}

		/// <summary>
		/// Removes the old control descriptions at once and builds the new collection in a task.
		/// Brushes and hit-testability come from the old collection, so a state set through
		/// SetControlState survives the rebuild.
		/// </summary>
		private Task<KeyValuePair<TemplatePattern, ControlVisualCollection>> StartControlFactoryBuildingTask(
			TemplatePatternVisual visual, TemplatePattern pattern, ToolMap toolMap,
			float scaleFactor, VariableCollection variables, bool isVisible, bool isPatternVisible)
		{
			_partCanvas.RemoveRenderDescriptions(visual.ControlVisuals.GetAllRenderDescriptions(), false);
			return Task.Factory.StartNew(
				() => new KeyValuePair<TemplatePattern, ControlVisualCollection>(pattern,
					new ControlVisualCollection(this, this, toolMap, variables, pattern,
						visual.ControlVisuals.Brushes, scaleFactor, isVisible, visual.ControlVisuals.IsHitTestable, isPatternVisible)),
				_factoryCts.Token);
		}

		public event EventHandler SelectedChanged;

		public void OnSelectedChanged()
		{
			var handler = SelectedChanged;
			if (handler != null) handler(this, new EventArgs());
		}

		public ControlVisual SelectedControl { get; private set; }

		/// <summary>
		/// Returns the previous control's visual to Normal and marks the new one Active.
		/// Subscribers are notified even when both are null. A render happens only when a visual
		/// changed and rendering is not disabled.
		/// </summary>
		public void SelectControl(ControlVisual control, bool disableRendering = false)
		{
			var changed = false;

			if (SelectedControl != null)
			{
				changed = true;
				SelectedControl.SetVisualState(VisualAvailabilityState.Normal, SelectionStateRenderOption.DoNotRender);
			}

			SelectedControl = control;

			if (SelectedControl != null)
			{
				changed = true;
				SelectedControl.SetVisualState(VisualAvailabilityState.Active, SelectionStateRenderOption.DoNotRender);
			}

			OnSelectedControlChanged(control);

			if (!disableRendering & changed)
				Canvas.Render();
		}

		/// <summary>
		/// Builds the properties panel for a control. A listed type is constructed by reflection
		/// with the editor, the control and its positioner type. Horizontal expanders get Right and
		/// Left directions and vertical ones Up and Down. Extenders get the distance variant only
		/// for the Distance positioner. Any other control throws ArgumentOutOfRangeException.
		/// </summary>
		private ControlProperties GetControlProperties(Control control)
		{
			var type = control.GetType();
			Type propertyType;

			if (ControlPropertyDictionary.TryGetValue(type, out propertyType))
			{
				var constructor = propertyType.GetConstructor(new[] {typeof(IEditor), typeof(Control), typeof(ControlPositionerType)});
				// Throws when the mapped panel type lacks a constructor taking the editor, control
				// and positioner type.
				if (constructor == null || constructor.DeclaringType == null)
					throw new ArgumentOutOfRangeException("control");

				return (ControlProperties)constructor.Invoke(new object[] { this, control, control.ControlType });
			}

			switch (control)
			{
				case Expander expander:

					return !expander.IsVertical()
						? new ExpanderProperties(this, control, control.ControlType, ControlDirection.Right,
							ControlDirection.Left)
						: new ExpanderProperties(this, control, control.ControlType, ControlDirection.Up,
							ControlDirection.Down);

				case Extender _:
					if (control.ControlType != ControlPositionerType.Distance)
						return new ExtenderProperties(this, control, control.ControlType);

					return new DistanceExtenderProperties(this, control, ControlPositionerType.Distance);
			}

			throw new ArgumentOutOfRangeException("control");
		}

		private void OnSelectedControlChanged(ControlVisual control)
		{
			if (control == null)
			{
				PanelTool = null;
				return;
			}

			// Selecting a control also selects its pattern, which is recorded as an undo step when
			// that pattern was not already selected.
			SelectPattern(control.Parent);
			PanelTool = GetControlProperties(control.Control);
		}

		public event EventHandler<EngineDirection> VariablesApplied;

		private void OnVariablesApplied(EngineDirection direction)
		{
			var handler = VariablesApplied;
			if (handler != null) handler(this, direction);
		}

		public event EventHandler SelectedLocationChanged;

		public void OnSelectedLocationsChanged()
		{
			var handler = this.SelectedLocationChanged;
			if (handler != null) handler(this, EventArgs.Empty);
		}

		public TemplateBrushes Brushes { get; private set; }

		private void _partView_MouseLeave(object sender, MouseEventArgs e)
		{
			if (_patternInfoTipView != null)
				_patternInfoTipView.Visibility = Visibility.Hidden;
		}

		/// <summary>
		/// Moves keyboard focus to the view on the first mouse press, so later keyboard input goes
		/// to the view.
		/// </summary>
		private void View_PreviewMouseDown(object sender, MouseButtonEventArgs e)
		{
			if (View == null || View.IsKeyboardFocused)
				return;

			View.Focus();
		}

		private void ReplacePatternVisuals(IEnumerable<TemplatePattern> oldPatterns,
			TemplatePatternVisualDictionary visuals)
		{
			// Old keys are removed before the new ones are added, so a pattern passed as both old
			// and new ends up with its new visual.
			Patterns.RemoveRange(oldPatterns);
			Patterns.AddRange(visuals);
		}

		public event EventHandler Completed;
		public event EventHandler<EngineDirection> EngineCompleted;

		private void OnEngineCompleted(EngineDirection direction)
		{
			var handler = EngineCompleted;
			if (handler != null) handler(this, direction);
		}

		/// <summary>
		/// The handler detaches itself before running the action, so the action runs on the next
		/// EngineCompleted only. The variable is declared first so the lambda can refer to itself.
		/// </summary>
		private void RegisterSingleActionOnEngineCompleted(Action action)
		{
			EventHandler<EngineDirection> handler = null;
			handler = (sender, args) =>
			{
				EngineCompleted -= handler;
				action.Invoke();
			};

			EngineCompleted += handler;
		}

		public event EventHandler PatternChangeCompleted;

		private void OnPatternChangeCompleted()
		{
			var handler = PatternChangeCompleted;
			if (handler != null) handler(this, EventArgs.Empty);
		}

		private void RegisterSingleActionOnPatternChangeCompleted(Action action)
		{
			EventHandler handler = null;
			handler = (sender, args) =>
			{
				PatternChangeCompleted -= handler;
				action.Invoke();
			};

			PatternChangeCompleted += handler;
		}

		private void LayoutUpdatedEventCallback(object sender, EventArgs e)
		{
			// Runs once when the timer elapses, then stops auto-fitting on layout changes.
			_layoutUpdatedTimer.Stop();
			_layoutUpdatedTimer = null;
			_partCanvas.LayoutUpdated -= _partCanvas_LayoutUpdated;
		}

		void _partCanvas_LayoutUpdated(object sender, EventArgs e)
		{
			// A change of less than 0.1 in both width and height is ignored.
			if (Math.Abs(_lastCanvasWidth - _partCanvas.ActualWidth) < 0.1 && Math.Abs(_lastCanvasHeight - _partCanvas.ActualHeight) < 0.1)
				return;

			_partCanvas.ZoomAll();

			// Only the first qualifying change creates the timer; later changes do not restart it.
			if (_layoutUpdatedTimer == null)
			{
				_layoutUpdatedTimer = new DispatcherTimer(TimeSpan.FromSeconds(5), DispatcherPriority.ApplicationIdle, LayoutUpdatedEventCallback, Dispatcher);
			}

			_lastCanvasWidth = _partCanvas.ActualWidth;
			_lastCanvasHeight = _partCanvas.ActualHeight;
		}

		/// <summary>
		/// Builds the first full set of visuals when the canvas asks for them. The definition is
		/// read through the Dispatcher because dependency properties belong to the UI thread.
		/// Brushes are built and then assigned on that thread, and the scale factor is fitted to
		/// the render target. One task per pattern builds its visual, and the spatial grid is built
		/// over them. Once all are ready, everything is published on the dispatcher and Completed
		/// is raised.
		/// </summary>
		private void Canvas_InitialRequested(object sender, EventArgs e)
		{
			var definition = Dispatcher.Invoke(() => TemplateDefinition);
			var canvas = (Quaneren.Presentation.Core.Rendering.Canvas) sender;

			if (definition == null || canvas == null)
				return;

			_factoryCts = new CancellationTokenSource(ResourceFactory.ResourceWaitTimeout);

			Dispatcher.Invoke(new Action<TemplateBrushes>(b => { Brushes = b; }), TemplateBrushes.Build(_partCanvas, definition));

			var bounds = GetBounds(definition.Template);
			var scaleFactor = ComputeScaleFactor(bounds.ToRectangleF(), canvas.RenderTarget.Size);
			var tasks = GetPatternVisualCreationTasks(definition, scaleFactor);
			var visuals = new TemplatePatternVisualDictionary(Task.WhenAll(tasks).Result);

			var grid = BuildSpatialGrid(visuals, bounds);

			// A cancellation from Cleanup or the timeout skips publishing. In that case the
			// undo/redo execution blocked in the Loaded handler is not permitted again.
			if (_factoryCts.IsCancellationRequested) return;

			Canvas.AddRenderDescriptions(visuals.SelectMany(v => v.Value.AllRenderDescriptions));
			Dispatcher.Invoke(() =>
			{
				_spatialGrid = grid;
				_partCanvas.Bounds = bounds.ToRectangleF();

				if (CanvasStatistics != null)
				{
					CanvasStatistics.SpatialGridCount = _spatialGrid.AllGrids.Count();
					CanvasStatistics.MaximumSpatialGridDepth = _spatialGrid.MaximumDepth;
				}

				// The dictionary is replaced wholesale, so any visual held from before now belongs
				// to the discarded set.
				Patterns = visuals;

				if (!_settings.ShowControls)
					SetControlVisibility(false, false);

				Completed?.Invoke(this, EventArgs.Empty);
			});

			UndoRedoManager.PermitExecutionFrom(this);
		}

		/// <summary>
		/// The tasks start as Task.WhenAll enumerates this sequence. Each visual starts unselected
		/// and without applied variables, and is visible unless its pattern is hidden.
		/// </summary>
		private IEnumerable<Task<TemplatePatternVisual>> GetPatternVisualCreationTasks(
			TemplateDefinition templateDefinition, float scaleFactor)
		{
			foreach (var pattern in templateDefinition.Template.TemplatePatterns)
			{
				var helper = new TemplatePatternVisualHelper(scaleFactor, _settings.ShowSeams, false, false,
					!templateDefinition.Template.IsPatternHidden(pattern));
				yield return Task.Factory.StartNew(() => BuildVisual(this, templateDefinition, GeometryResourceGeneration.New, pattern, null, helper, false), _factoryCts.Token);
			}
		}

		/// <summary>
		/// Old originals are carried over only when requested and an old visual exists. Geometry is
		/// regenerated unless Recycle is asked for and an old visual is present to recycle from.
		/// </summary>
		private static TemplatePatternVisual BuildVisual(IEditor editor, TemplateDefinition templateDefinition,
			GeometryResourceGeneration resourceGeneration, TemplatePattern pattern, TemplatePatternVisual oldVisual, TemplatePatternVisualHelper helper, bool preserveOriginalEntities)
		{
			var originalVisuals = (preserveOriginalEntities && oldVisual != null) ? oldVisual.OriginalEntityVisuals : null;

			if (resourceGeneration != GeometryResourceGeneration.Recycle || oldVisual == null)
				return new TemplatePatternVisual(editor, editor, templateDefinition, pattern, originalVisuals, helper);

			return new TemplatePatternVisual(editor, templateDefinition, pattern, oldVisual, originalVisuals, helper);
		}

		public bool IsBuildingVisuals => _partCanvas != null && _partCanvas.IsRequestingChanges;

		/// <summary>
		/// The current overlay is always removed first, so a parameter without a grid only removes
		/// it. Descriptions are added under the overlay as their key, which is how
		/// RemoveSpatialGridVisual removes them together.
		/// </summary>
		private void BuildSpatialGridVisual(BuildSpatialGridVisualParameter<IHitTestableVisual> parameter)
		{
			RemoveSpatialGridVisual();
			if (parameter.SpatialGrid == null)
				return;

			_spatialGridVisual = new SpatialGridVisual<IHitTestableVisual>(_partCanvas, parameter.SpatialGrid,
				Brushes.Common[TemplateBrush.SpatialGridLine], Brushes.Common[TemplateBrush.Background],
				null);
			Canvas.AddRenderDescriptions(_spatialGridVisual.RenderDescriptions, collectionKey: _spatialGridVisual);
		}

		private void RemoveSpatialGridVisual()
		{
			if (_spatialGridVisual == null)
				return;

			_partCanvas.RemoveRenderDescriptions(_spatialGridVisual);
			_spatialGridVisual = null;
		}

		public void RequestVariableEdit(String variableName)
		{
			VariableEditRequested?.Invoke(this, variableName);
		}

		public event EventHandler<String> VariableEditRequested;

		/// <summary>
		/// Prepares variable and interior-point edits. It ends any active tool, clears the
		/// selection as a recorded step, and reverts applied variables before the action runs. When
		/// variables are applied, the action waits for EngineCompleted. Because the selection is
		/// cleared first, UndoEngine considers every applied, hit-testable pattern.
		/// </summary>
		private void ResetPatternSelectionAndEngine(Action completedAction)
		{
			if (Patterns.Selected.Any())
			{
				if (IsOnePatternSelected && CurrentState is IEditorInUseState)
				{
					DeactivateEditorTool((CurrentState as Creating)?.Manager);
				}

				TogglePatternSelectionState(Patterns.Selected, new DeselectAllPatternsReport(Patterns.Selected));
			}

			if (Patterns.Any(p => p.Value.VariablesApplied))
			{
				RegisterSingleActionOnEngineCompleted(completedAction);
				UndoEngine();
			}
			else completedAction.Invoke();
		}

		/// <summary>
		/// Looks up the visual of the old pattern and copies its selection, applied flag and
		/// visibility into the new visual's helper. The old descriptions are removed at once,
		/// before the build task starts.
		/// </summary>
		private Task<TemplatePatternVisual> StartFactoryBuildingTask(TemplateDefinition definition,
			IReadOnlyDictionary<TemplatePattern, TemplatePatternVisual> visuals, TemplatePattern pattern,
			TemplatePattern newPattern, GeometryResourceGeneration resourceGeneration, float scaleFactor, bool preserveOriginalEntities, bool showSeams)
		{
			var oldVisual = visuals[pattern];
			var helper = new TemplatePatternVisualHelper(scaleFactor, showSeams, oldVisual.IsSelected, oldVisual.VariablesApplied, oldVisual.IsVisible);
			_partCanvas.RemoveRenderDescriptions(oldVisual.AllRenderDescriptions, false);
			return Task.Factory.StartNew(() => BuildVisual(this, definition, resourceGeneration, newPattern, oldVisual, helper, preserveOriginalEntities),
				_factoryCts.Token);
        }

        /// <summary>
        /// Handles a ReplacePatternsParameter. Each old-to-new pair is rebuilt in parallel and the
        /// results are awaited. The dispatcher then swaps the visuals, undo/redo execution is
        /// permitted again, and PatternChangeCompleted is queued. The swap runs through a
        /// synchronous Invoke first, so one-shot handlers see the new visuals.
        /// </summary>
        private void ReplacePatternVisuals(ReplacePatternsParameter parameter)
		{
			if (parameter.TemplateDefinition == null)
				return;
			_factoryCts = new CancellationTokenSource(TimeSpan.FromMinutes(CancellationMinutes));

			var computated = new TemplatePatternVisualDictionary(
				Task.WhenAll(parameter.Select(i =>
					StartFactoryBuildingTask(parameter.TemplateDefinition, parameter.Visuals, i.Key, i.Value,
						parameter.ResourceGeneration, parameter.Canvas.Viewer.ScaleFactor, true, _settings.ShowSeams))).Result);
			// A recycled visual puts its descriptions on the canvas while it is built.
			if (parameter.ResourceGeneration != GeometryResourceGeneration.Recycle)
				Canvas.AddRenderDescriptions(computated.Values.SelectMany(v => v.AllRenderDescriptions));
			ReplacePatternVisualsCompleted(computated, parameter.Keys);

			UndoRedoManager.PermitExecutionFrom(this);
			Dispatcher.BeginInvoke(new Action(OnPatternChangeCompleted));
        }

		/// <summary>
		/// The hit-test cache is cleared before the swap, because cached hits may reference removed
		/// visuals. Bounds and the spatial grid are rebuilt afterwards, because both are computed
		/// from the current Patterns.
		/// </summary>
		private void ReplacePatternVisualsCompleted(TemplatePatternVisualDictionary visuals, IEnumerable<TemplatePattern> oldPatterns)
        {
	        Dispatcher.Invoke(() =>
	        {
		        HitTester.ClearCache();
		        ReplacePatternVisuals(oldPatterns, visuals);

		        if (!_settings.ShowControls)
			        SetControlVisibility(false, false, visuals.Values);
		        BuildCanvasBounds();
				BuildSpatialGrid();
		        OnSelectedChanged();
		        OnSelectedLocationsChanged();
			});
		}

		/// <summary>
		/// Same pipeline as pattern replacement for the engine. Originals are preserved only when
		/// applying. When reverting, the originals' descriptions are removed from the canvas,
		/// because they are not carried into the new visuals. EngineCompleted is queued with the
		/// direction and releases handlers registered by ResetPatternSelectionAndEngine.
		/// </summary>
		private void ToggleEnginePatternVisuals(ToggleEngineParameter parameter)
		{
			if (parameter.TemplateDefinition == null)
				return;
			_factoryCts = new CancellationTokenSource(TimeSpan.FromMinutes(CancellationMinutes));

			var computated = new TemplatePatternVisualDictionary(
				Task.WhenAll(parameter.Select(i =>
					StartFactoryBuildingTask(parameter.TemplateDefinition, parameter.Visuals, i.Key, i.Value,
						parameter.ResourceGeneration, parameter.Canvas.Viewer.ScaleFactor, !parameter.Reverting, _settings.ShowSeams))).Result);

			if (parameter.Reverting)
			{
				foreach (var visual in parameter.Visuals.Where(p => parameter.Keys.Contains(p.Key)))
					
					_partCanvas.RemoveRenderDescriptions(visual.Value.OriginalEntityVisuals.GetRenderDescriptions(), false);
			}

			Canvas.AddRenderDescriptions(computated.Values.SelectMany(v => v.AllRenderDescriptions));
			ReplacePatternVisualsCompleted(computated, parameter.Keys);

			UndoRedoManager.PermitExecutionFrom(this);
            Dispatcher.BeginInvoke(new Action<EngineDirection>(OnEngineCompleted), parameter.Reverting ? EngineDirection.Reverting : EngineDirection.Applying);
        }

		private static float ComputeScaleFactor(RectangleF bounds, Size2F size)
		{
			// Fits the bounds into the render target inset by 8 on every side and returns the
			// horizontal scale.
			return Viewer.LookAt(Viewer.GetViewRectangle(size, 8f, 8f, 8f, 8f), bounds).ScaleVector.X;
		}

		/// <summary>
		/// Routes canvas change requests by parameter type. Types not listed here, such as the
		/// local function used by Cleanup, are not handled by this method.
		/// </summary>
		private void Canvas_ChangesRequested(object sender, ChangesRequested e)
		{
			switch (e.Parameter)
			{
				case BuildSpatialGridVisualParameter<IHitTestableVisual> spatialGridParameter:
					BuildSpatialGridVisual(spatialGridParameter);
					break;
				case ReplacePatternsParameter patternsParameter:
					ReplacePatternVisuals(patternsParameter);
					break;
				case ToggleEngineParameter engineParameter:
					ToggleEnginePatternVisuals(engineParameter);
					break;
				case ChangeControlVisualsParameter controlParameter:
					ChangeControlVisuals(controlParameter);
					break;
			}
		}

		#region ExposeInteriorPoints Actions

		/// <summary>
		/// PatternChanges maps each current pattern to its version with the flag applied. The
		/// forward step sets the flag and swaps keys for values; the undo sets the opposite flag
		/// and swaps back.
		/// </summary>
		private void ExposeInteriorPointsAction(ExposeInteriorPointsHelper helper)
		{
			TemplateDefinition.Template.ExposeInteriorPoints = helper.Expose;
			ReplacePatterns(helper.PatternChanges.Keys.ToReadOnlyCollection(),
				helper.PatternChanges.Values.ToReadOnlyCollection(), GeometryResourceGeneration.New);
		}

		private void UndoExposeInteriorPointsAction(ExposeInteriorPointsHelper helper)
		{
			TemplateDefinition.Template.ExposeInteriorPoints = !helper.Expose;
			ReplacePatterns(helper.PatternChanges.Values.ToReadOnlyCollection(),
				helper.PatternChanges.Keys.ToReadOnlyCollection(), GeometryResourceGeneration.New);
		}

		#endregion

		/// <summary>
		/// Runs after the selection is cleared and variables are reverted, and computes interior
		/// points for every pattern of the template.
		/// </summary>
		public void ExposeInteriorPoints(Boolean expose)
		{
			ResetPatternSelectionAndEngine(() =>
			{
				var report = new ToggleInteriorPointsReport(expose);

				UndoRedoManager.DualAction(
					new ExposeInteriorPointsHelper(TemplateDefinition.Template.TemplatePatterns.ToDictionary(p => p, p => p.ComputeInteriorTemplatePoints(expose)), expose), 
					UndoExposeInteriorPointsAction,
					ExposeInteriorPointsAction, report);
			});
		}

		/// <summary>
		/// Updates the hidden set and the pattern's visual directly, without an undo step. First
		/// throws for an unknown id. Hiding ends a tool-manager state, deselects the pattern
		/// without recording, and drops the control selection when nothing stays selected. Bounds
		/// and the spatial grid are always recomputed, because GetBounds skips hidden patterns.
		/// </summary>
		public void SetPatternVisibility(Guid patternId, Boolean show)
		{
			if (show)
			{
				TemplateDefinition.Template.HiddenPatterns.Remove(patternId);
			}
			else
			{
				TemplateDefinition.Template.HiddenPatterns.Add(patternId);
			}


			var visual = Patterns[TemplateDefinition.Template.TemplatePatterns.First(p => p.PersistentId == patternId)];
			visual.SetVisibility(show);
			if (!show)
			{
				var toolManagerState = CurrentState as IToolManagerState;
				if (toolManagerState != null)
				{
					DeactivateEditorTool(toolManagerState.Manager);
				}

				visual.SetSelectionState(false, SelectionStateRenderOption.DoNotRender);


				if (!Patterns.Selected.Any())
				{
					SelectControl(null, true);
				}
			}

			var bounds = GetBounds(this.TemplateDefinition.Template);
			if (_partCanvas != null)
			{
				_partCanvas.Bounds = bounds.ToRectangleF();
			}

			this.SpatialGrid = BuildSpatialGrid(Patterns, bounds);
			_partCanvas?.Render();
		}


		/// <summary>
		/// Clears any engine error highlights on all patterns and renders once.
		/// </summary>
		public void ResetVisuals()
		{
			if (!ProblemVisuals.Any()) return;

			ProblemVisuals.ToggleProblemVisuals(Patterns.Keys);
			ProblemVisuals.Clear();
			_partCanvas.Render();
		}

		/// <summary>
		/// Highlights where an engine exception occurred, after clearing earlier highlights. The
		/// exception type is matched exactly, so a subclass of a listed type marks nothing. A point
		/// failure disables that pattern's controls and marks the point. An entity failure disables
		/// the other entities and controls and marks the entity. A template point failure marks
		/// each listed point. A path failure marks the first and last path points, which may lie in
		/// different patterns.
		/// </summary>
		public void DisplayEngineError(Exception exception)
		{
			void AddControlVisuals(TemplatePatternVisual pattern)
			{
				ProblemVisuals.AddRange(pattern.ControlVisuals.GetAllVisuals()
					.Select(i => new ProblemVisual(i, VisualAvailabilityState.Disabled)));
			}

			var renderOnExit = false;

			if (ProblemVisuals.Any())
			{
				renderOnExit = true;
				ProblemVisuals.ToggleProblemVisuals(Patterns.Keys);
				ProblemVisuals.Clear();
			}

			var patterns = new List<TemplatePattern>();
			var type = exception.GetType();

			if (type == typeof(PositionerComputationException))
			{
				var point = ((PositionerComputationException)exception).Point;

				foreach (var pair in Patterns)
				{
					var foundPoint = pair.Value.TemplatePointVisuals.Keys.FirstOrDefault(p => p.Id == point.Id);
					if (foundPoint != null)
					{
						patterns.Add(pair.Key);

						AddControlVisuals(pair.Value);

						ProblemVisuals.Add(new ProblemVisual(pair.Value.TemplatePointVisuals[foundPoint],
							VisualAvailabilityState.Active));

						break;
					}
				}
			}
			else if (type == typeof(EntityComputationException))
			{
				var entityId = ((EntityComputationException)exception).EntityId;

				foreach (var pair in Patterns)
				{
					var entity = pair.Value.EntityVisuals.Keys.FirstOrDefault(e => e.PersistentId == entityId);

					if (entity != null)
					{
						foreach (var kv in pair.Value.EntityVisuals.Where(e => e.Key != entity))
							ProblemVisuals.Add(new ProblemVisual(kv.Value, VisualAvailabilityState.Disabled));

						patterns.Add(pair.Key);
						AddControlVisuals(pair.Value);
						ProblemVisuals.Add(new ProblemVisual(pair.Value.EntityVisuals[entity],
							VisualAvailabilityState.Active));
						break;
					}
				}
			}
			else if (type == typeof(TemplatePointException))
			{
				var templatePoints = ((TemplatePointException)exception).TemplatePoints;
				// An empty point list returns at once, before any rendering.
				if (!templatePoints.Any())
					return;

				foreach (var pair in Patterns)
				{
					// The first point identifies the pattern. The lookup below uses First, so a
					// listed point missing from that pattern's visuals throws.
					if (pair.Key.TemplatePoints.ContainsKey(templatePoints[0].Id))
					{
						patterns.Add(pair.Key);
						AddControlVisuals(pair.Value);
						foreach (var point in templatePoints)
						{
							var visual = pair.Value.TemplatePointVisuals.First(p => p.Key.Id == point.Id).Value;
							ProblemVisuals.Add(new ProblemVisual(visual, VisualAvailabilityState.Active));
						}

						break;
					}
				}
			}
			else if (type == typeof(TemplatePathException))
			{
				var pathException = (TemplatePathException)exception;

				// The loop stops once both endpoints are found. No controls are disabled and no
				// pattern is listed for this case.
				var start = false;
				var end = false;
				foreach (var pair in Patterns)
				{
					if (!start)
					{
						var foundPoint =
							pair.Value.TemplatePointVisuals.Keys.FirstOrDefault(p => p.Id == pathException.FirstPathPoint.Id);

						if (foundPoint != null)
						{
							start = true;

							ProblemVisuals.Add(new ProblemVisual(pair.Value.TemplatePointVisuals[foundPoint],
								VisualAvailabilityState.Active));

							if (end) break;
						}
					}

					if (!end)
					{
						var foundPoint =
							pair.Value.TemplatePointVisuals.Keys.FirstOrDefault(p => p.Id == pathException.LastPathPoint.Id);

						if (foundPoint != null)
						{
							end = true;

							ProblemVisuals.Add(new ProblemVisual(pair.Value.TemplatePointVisuals[foundPoint],
								VisualAvailabilityState.Active));

							if (start) break;
						}
					}
				}
			}

			// Skips rendering only when nothing was highlighted before and nothing is highlighted
			// now.
			if (!renderOnExit && !ProblemVisuals.Any())
				return;

			ProblemVisuals.ToggleProblemVisuals(patterns);
			_partCanvas.Render();
		}

		/// <summary>
		/// Defaults to every pattern. Disabled controls get the disabled brushes and stop taking
		/// hits. No render is triggered here.
		/// </summary>
		public void SetControlState(bool enabled, IEnumerable<TemplatePattern> patterns = null)
		{
			patterns = patterns ?? Patterns.Keys;

			foreach (var pattern in patterns)
			{
				Patterns[pattern].ControlVisuals.Brushes = enabled ? this.Brushes.Controls : this.Brushes.DisabledControls;
				Patterns[pattern].ControlVisuals.IsHitTestable = enabled;
			}
		}

		private void TemplatesEditor_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			if (_patternInfoTipView.Visibility == Visibility.Visible)
				_patternInfoTipView.Visibility = Visibility.Hidden;
		}

		public T GetFeature<T>() where T : class
		{
			return null;
		}

		/// <summary>
		/// Returns -1 when no definition is set, the entity's layer has no tool, or the tool has no
		/// brush. Otherwise it returns the brush index mapped to that tool.
		/// </summary>
		public int GetToolBrushIndex(Entity entity)
		{
			if (TemplateDefinition == null || !TemplateDefinition.ToolMap.ContainsKey(entity.Layer))
				return -1;

			var tool = TemplateDefinition.ToolMap[entity.Layer];

			if (!Brushes.Tools.ContainsKey(tool))
				return -1;

			return Brushes.Tools[tool];
		}

		public void ZoomAll()
		{
			if (!CanZoomAll())
				return;

			_partCanvas.ZoomAll();
		}

		public bool CanZoomAll()
		{
			return _partCanvas != null;
		}

		public void ZoomSelected()
		{
			if (!CanZoomSelected())
				return;

			// Aggregate would throw on an empty selection, which CanZoomSelected rules out.
			var bounds = Patterns.Selected.Select(p => Patterns[p].Bounds)
				.Aggregate((b1, b2) => b1.Union(b2, 1f));
			_partCanvas.ZoomTo(bounds);
		}

		public bool CanZoomSelected()
		{
			return _partCanvas != null && Patterns.Selected.Count > 0;
		}

		/// <summary>
		/// Patterns not in the editor are ignored. A pattern that is not selected is added to the
		/// selection by a recorded toggle, not made the only selection.
		/// </summary>
		public void ZoomTo(TemplatePattern pattern)
		{
			if (!Patterns.ContainsKey(pattern)) return;

			_partCanvas.ZoomTo(Patterns[pattern].Bounds);

			if (Patterns[pattern].IsSelected) return;

			var patterns = new [] { pattern };
			var report = new SelectPatternsReport(patterns);
			TogglePatternSelectionState(patterns, report);
		}

		private static string GetPatternName(Pattern pattern)
		{
            return string.IsNullOrWhiteSpace(pattern.Name) ? Properties.Resources.NoName : pattern.Name;
		}

		/// <summary>
		/// Builds an undo header from a list of patterns. For example, header "Select" with one
		/// pattern named "Front" and id 7 gives Select: "Front" (7), including the trailing comma
		/// and space. Unnamed patterns use the NoName resource.
		/// </summary>
		public string GetPatternsUndoHeader(string header, IEnumerable<Pattern> patterns)
		{
			var patternsText = new StringBuilder();
			foreach (var pattern in patterns)
			{
				patternsText.Append("\"");
				patternsText.Append(GetPatternName(pattern));
				patternsText.Append("\" (");
				patternsText.Append(pattern.Id);
				patternsText.Append("), ");
			}

			return string.Format("{0}: {1}", header, patternsText);
		}

		/// <summary>
		/// Updates the template model first, then blocks undo/redo execution until
		/// ReplacePatternVisuals has finished the rebuild this request starts. Controls may have
		/// changed with the patterns, so ControlCollectionChanged is raised at once.
		/// </summary>
		private void ReplacePatterns(ReadOnlyCollection<TemplatePattern> oldPatterns,
			ReadOnlyCollection<TemplatePattern> newPatterns, GeometryResourceGeneration resourceGeneration)
		{
			var parameter = new ReplacePatternsParameter(TemplateDefinition, Patterns, oldPatterns, newPatterns, Canvas, resourceGeneration);

			TemplateDefinition.Template.ReplacePatterns(parameter);
			UndoRedoManager.PreventExecutionFrom(this);
			Canvas.RequestChanges(parameter);
			OnControlCollectionChanged();
		}

		/// <summary>
		/// Like ReplacePatterns but always regenerates geometry, carries the direction to the
		/// rebuild and raises no control event.
		/// </summary>
		private void ReplaceEnginePatterns(Dictionary<Guid, TemplatePattern> oldPatterns,
			Dictionary<Guid, TemplatePattern> newPatterns, bool reverting)
		{
			var parameter = new ToggleEngineParameter(TemplateDefinition, Patterns, oldPatterns, newPatterns, Canvas,
				reverting, GeometryResourceGeneration.New);

			TemplateDefinition.Template.ReplacePatterns(parameter);
			UndoRedoManager.PreventExecutionFrom(this);
			Canvas.RequestChanges(parameter);
		}

		/// <summary>
		/// Two-argument wrappers let the undo manager replay a replacement in either direction with
		/// the same geometry mode.
		/// </summary>
		public void ReplacePatternsWithRecycling(ReadOnlyCollection<TemplatePattern> oldPatterns,
			ReadOnlyCollection<TemplatePattern> newPatterns)
		{
			ReplacePatterns(oldPatterns, newPatterns, GeometryResourceGeneration.Recycle);
		}

		public void ReplacePatternsWithNoRecycling(ReadOnlyCollection<TemplatePattern> oldPatterns,
			ReadOnlyCollection<TemplatePattern> newPatterns)
		{
			ReplacePatterns(oldPatterns, newPatterns, GeometryResourceGeneration.New);
		}

		/// <summary>
		/// Chooses the wrapper by geometry mode, so undo and redo rebuild the same way the original
		/// change did. Any other mode throws.
		/// </summary>
		public void ReplacePatterns(ReadOnlyCollection<TemplatePattern> oldPatterns,
			ReadOnlyCollection<TemplatePattern> newPatterns,
			OperationReport report,
			GeometryResourceGeneration resourceGeneration = GeometryResourceGeneration.New)
		{
			switch (resourceGeneration)
			{
				case GeometryResourceGeneration.New:
					UndoRedoManager.SingleAction(oldPatterns, newPatterns, ReplacePatternsWithNoRecycling, report);
					break;
				case GeometryResourceGeneration.Recycle:
					UndoRedoManager.SingleAction(oldPatterns, newPatterns, ReplacePatternsWithRecycling, report);
					break;
				default:
					throw new ArgumentOutOfRangeException(nameof(resourceGeneration), resourceGeneration, null);
			}
		}

		public void ReplacePattern(TemplatePattern oldPattern, TemplatePattern newPattern, OperationReport report, GeometryResourceGeneration resourceGeneration = GeometryResourceGeneration.New)
		{
			var oldCollection = new[] { oldPattern }.ToReadOnlyCollection();
			var newCollection = new[] { newPattern }.ToReadOnlyCollection();

			ReplacePatterns(oldCollection, newCollection, report, resourceGeneration);
		}

		public bool IsOutsideView(System.Windows.Point point)
		{
			// Points exactly on an edge count as inside.
			return point.X < 0 || point.X > _partView.ActualWidth ||
				point.Y < 0 || point.Y > _partView.ActualHeight;
		}

		private T GetTemplatePart<T>(string partName) where T : class
		{
			var templatePart = this.GetTemplateChild(partName) as T;

			if (templatePart == null)
			{
				// Thrown both when the part is missing and when it has another type.
				throw new NullReferenceException("Required template part not implemented.");
			}

			return templatePart;
		}

		/// <summary>
		/// Detaches handlers and releases the view and overlay. The canvas field is kept, with only
		/// its two request handlers removed.
		/// </summary>
		private void ClearTemplateParts()
		{
			if (_partView != null)
			{
				_partView.MouseLeave -= _partView_MouseLeave;
				_partView.PreviewMouseDown -= View_PreviewMouseDown;
				_partView = null;
			}

			if (_partCanvas != null)
			{
				_partCanvas.InitialRequested -= Canvas_InitialRequested;
				_partCanvas.ChangesRequested -= Canvas_ChangesRequested;
			}

			if (_partOverlay != null)
			{
				_partOverlay.Children.Remove(_selectionMarquee.Path);
				_partOverlay.Children.Remove(_patternInfoTipView);
				_partOverlay = null;
			}
		}

		/// <summary>
		/// Clears earlier parts first, so reapplying the template does not subscribe twice. Then it
		/// wires the view, configures the canvas with current property values, initializes input,
		/// and puts the marquee and info tip on the overlay.
		/// </summary>
		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();
			ClearTemplateParts();

			_partView = GetTemplatePart<Grid>("PART_View");
			_partView.MouseLeave += _partView_MouseLeave;
			_partView.PreviewMouseDown += View_PreviewMouseDown;

			_partCanvas = this.GetTemplatePart<Quaneren.Presentation.Core.Rendering.Canvas>("PART_Canvas");
			_partCanvas.DebugIdentifier = this;
			_partCanvas.Statistics = CanvasStatistics;
			_partCanvas.LayoutUpdated += _partCanvas_LayoutUpdated;
			_partCanvas.InitialRequested += Canvas_InitialRequested;
			_partCanvas.ChangesRequested += Canvas_ChangesRequested;
			_partCanvas.ZoomFactorConstant = ZoomFactor;
			_partCanvas.InvertZoomDirection = InvertZoomDirection;

			InputEventManager.Initialize(_partView, _partCanvas, null);

			_partOverlay = GetTemplatePart<System.Windows.Controls.Canvas>("PART_Overlay");
			_partOverlay.Children.Add(_selectionMarquee.Path);

			// The info tip starts hidden and transparent and takes no hit tests, so it never
			// intercepts mouse input over the canvas.
			_patternInfoTipView = new PatternInfoTipView
			{
				IsHitTestVisible = false,
				Visibility = Visibility.Hidden,
				Opacity = 0
			};
			_partOverlay.Children.Add(_patternInfoTipView);
		}

		#region Variable Management Implementation

		/// <summary>
		/// The target collection follows the helper's flag. Both add and remove use NewVariable, so
		/// one helper serves both directions.
		/// </summary>
		private void AddVariableAction(VariableHelper helper)
		{
			if (helper.IsBasicData)
				TemplateDefinition.Template.BasicData.Add(helper.NewVariable);
			else TemplateDefinition.Template.GlobalVariables.Add(helper.NewVariable);

			OnVariableCollectionChanged(helper.IsBasicData ? VariableCollectionChangeType.BasicData : VariableCollectionChangeType.Globals);
		}

		private void RemoveVariableAction(VariableHelper helper)
		{
			if (helper.IsBasicData)
				TemplateDefinition.Template.BasicData.Remove(helper.NewVariable);
			else TemplateDefinition.Template.GlobalVariables.Remove(helper.NewVariable);

			OnVariableCollectionChanged(helper.IsBasicData ? VariableCollectionChangeType.BasicData : VariableCollectionChangeType.Globals);
		}

		public void AddVariable(Variable @var, Boolean isBasicData)
		{
			var report = new AddVariableReport(@var, isBasicData);

			UndoRedoManager.DualAction(new VariableHelper(var, isBasicData), RemoveVariableAction, AddVariableAction,
				report);
		}

		/// <summary>
		/// After evaluation, the instance stored in the target collection is looked up by name and
		/// written back into the helper, so undo removes the exact object the collection holds.
		/// </summary>
		private void MoveVariableAction(VariableHelper helper)
		{
			// if moving from global to basic = true
			// else moving from basic to global = false
			// we need to add the variable to the target collection, then reevaluate the variables
			// to the calculations needed by engine calculations, then update the variable to the
			// new value that was computed.
			if (helper.IsBasicData)
			{
				TemplateDefinition.Template.GlobalVariables.Remove(helper.OldVariable);
				TemplateDefinition.Template.BasicData.Add(helper.NewVariable);
				TemplateDefinition.Template.BasicData.EvaluateVariables();
				TemplateDefinition.Template.GlobalVariables.EvaluateVariables(TemplateDefinition.Template.BasicData.GetEvaluatedResults());
				Variable found;
				if(TemplateDefinition.Template.BasicData.TryGetVariableByName(helper.NewVariable.Name, out found))
				{
					helper.NewVariable = found;
				}
			}
			else
			{

				TemplateDefinition.Template.BasicData.Remove(helper.OldVariable);
				TemplateDefinition.Template.GlobalVariables.Add(helper.NewVariable);
				TemplateDefinition.Template.GlobalVariables.EvaluateVariables(TemplateDefinition.Template.BasicData.GetEvaluatedResults());
				Variable found;
				if (TemplateDefinition.Template.GlobalVariables.TryGetVariableByName(helper.NewVariable.Name, out found))
				{
					helper.NewVariable = found;
				}

			}


			OnVariableCollectionChanged(VariableCollectionChangeType.Both);
		}

		/// <summary>
		/// Mirrors the move: it removes the new variable, restores the old one and re-evaluates.
		/// The restored instance is written back to the helper so a redo removes that object.
		/// </summary>
		private void UndoMoveVariableAction(VariableHelper helper)
		{
			if (helper.IsBasicData)
			{
				TemplateDefinition.Template.BasicData.Remove(helper.NewVariable);
				TemplateDefinition.Template.GlobalVariables.Add(helper.OldVariable);
				TemplateDefinition.Template.BasicData.EvaluateVariables();
				TemplateDefinition.Template.GlobalVariables.EvaluateVariables(TemplateDefinition.Template.BasicData.GetEvaluatedResults());
				Variable found;
				if (TemplateDefinition.Template.GlobalVariables.TryGetVariableByName(helper.OldVariable.Name, out found))
				{
					helper.OldVariable = found;
				}
			}
			else
			{
				TemplateDefinition.Template.GlobalVariables.Remove(helper.NewVariable);
				TemplateDefinition.Template.BasicData.Add(helper.OldVariable);
				TemplateDefinition.Template.GlobalVariables.EvaluateVariables(TemplateDefinition.Template.BasicData.GetEvaluatedResults());
				Variable found;
				if (TemplateDefinition.Template.BasicData.TryGetVariableByName(helper.OldVariable.Name, out found))
				{
					helper.OldVariable = found;
				}
			}

			OnVariableCollectionChanged(VariableCollectionChangeType.Both);
		}

		/// <summary>
		/// isBasicData true moves the variable into basic data, false into the global variables.
		/// </summary>
		public void MoveVariable(Variable oldVariable, Variable newVariable, bool isBasicData)
		{
			var report = new ModifyVariablesReport(new[] { newVariable });

			UndoRedoManager.DualAction(new VariableHelper(oldVariable, newVariable, isBasicData), UndoMoveVariableAction, MoveVariableAction, report);
		}

		/// <summary>
		/// Every affected variable must have the mention replaced in the global variables or,
		/// failing that, in basic data, otherwise this throws. Patterns whose mentions changed are
		/// edited in place, so each is passed as both old and new pattern and rebuilt against its
		/// current visual. Undo/redo execution is blocked until that rebuild completes.
		/// </summary>
		private void ReplaceVariablesAction(ReplaceVariableHelper helper)
		{
			// Any stops at the first variable that could not be updated, so later affected
			// variables are left unchanged.
			if (helper.AffectedVariables.Select(
					affectedVar =>
						TemplateDefinition.Template.GlobalVariables.ReplaceMention(affectedVar.Name,
							helper.OldVariable.Name, helper.NewVariable) ||
						TemplateDefinition.Template.BasicData.ReplaceMention(affectedVar.Name, helper.OldVariable.Name,
							helper.NewVariable)).Any(replaced => !replaced))
				throw new ArgumentException(
					"All affected variables must exist in the Template in order to have their mentions replaced.");

			var visuals = new TemplatePatternVisualDictionary();
			foreach (var templatePattern in TemplateDefinition.Template.TemplatePatterns)
			{
				if (templatePattern.ReplaceVariableMentions(helper.OldVariable.Name, helper.NewVariable.Name))
					visuals.Add(templatePattern, Patterns[templatePattern]);
			}
			TemplateDefinition.Template.GlobalVariables.EvaluateVariables(TemplateDefinition.Template.BasicData.GetEvaluatedResults());
			if (visuals.Any())
			{
				UndoRedoManager.PreventExecutionFrom(this);
				var patterns = visuals.Keys.ToReadOnlyCollection();
				Canvas.RequestChanges(new ReplacePatternsParameter(TemplateDefinition, visuals, patterns, patterns,
					Canvas, GeometryResourceGeneration.New));
			}

			OnVariableCollectionChanged(VariableCollectionChangeType.Both);
		}

		/// <summary>
		/// Runs after the selection is cleared and variables are reverted. The two helpers hold the
		/// same replacement in opposite directions, so one callback serves both undo and redo.
		/// </summary>
		public void ReplaceVariables(List<Variable> affectedVariables, Variable oldVariable, Variable newVariable)
		{
			ResetPatternSelectionAndEngine(() =>
			{
				var report = new ModifyVariablesReport(affectedVariables);
				var oldHelper = new ReplaceVariableHelper(oldVariable, newVariable, affectedVariables);
				var newHelper = new ReplaceVariableHelper(newVariable, oldVariable, affectedVariables);
				UndoRedoManager.SingleAction(newHelper, oldHelper, ReplaceVariablesAction, report);
			});
		}

		/// <summary>
		/// Undo of removal: each variable returns to the collection RemoveVariablesAction recorded
		/// in BasicDataMap, and the edited patterns are swapped back for their originals.
		/// </summary>
		private void AddVariablesAction(RemoveVariableHelper helper)
		{
			foreach (var variable in helper.Variables)
			{
				if (helper.BasicDataMap[variable.Name])
					TemplateDefinition.Template.BasicData.Add(variable);
				else TemplateDefinition.Template.GlobalVariables.Add(variable);
			}

			ReplacePatterns(helper.PatternChanges.Values.ToReadOnlyCollection(),
				helper.PatternChanges.Keys.ToReadOnlyCollection(), GeometryResourceGeneration.New);
			OnVariableCollectionChanged(VariableCollectionChangeType.Both);
		}

		/// <summary>
		/// Global variables are tried before basic data, and the map records where each variable
		/// came from. A variable in neither collection throws.
		/// </summary>
		private void RemoveVariablesAction(RemoveVariableHelper helper)
		{
			foreach (var variable in helper.Variables)
			{
				if (TemplateDefinition.Template.GlobalVariables.Remove(variable))
					helper.BasicDataMap[variable.Name] = false;
				else if (TemplateDefinition.Template.BasicData.Remove(variable))
					helper.BasicDataMap[variable.Name] = true;
				else throw new ArgumentException("Variable must exist in the Template in order to be removed.");
			}

			ReplacePatterns(helper.PatternChanges.Keys.ToReadOnlyCollection(),
				helper.PatternChanges.Values.ToReadOnlyCollection(), GeometryResourceGeneration.New);
			OnVariableCollectionChanged(VariableCollectionChangeType.Both);
		}

		/// <summary>
		/// Runs after the selection is cleared and variables are reverted. Each pattern using a
		/// removed variable is cloned once, and that clone collects the edits for every variable it
		/// uses. The removeControls flag decides whether dependent controls are deleted or only
		/// lose their references. A caller-supplied report replaces the default one.
		/// </summary>
		public void RemoveVariables(IReadOnlyList<Variable> variables, Boolean removeControls,
			OperationReport operationReport = null)
		{
			ResetPatternSelectionAndEngine(() =>
			{
				var helper = new RemoveVariableHelper(variables, removeControls);

				foreach (var templatePattern in TemplateDefinition.Template.TemplatePatterns)
				foreach (var var in helper.Variables)
					if (templatePattern.Controls.AnyControlsUseVariable(var.Name))
					{
						var p = helper.PatternChanges.ContainsKey(templatePattern)
							? helper.PatternChanges[templatePattern]
							: templatePattern.CloneTemplatePattern();
						if (helper.RemoveControls)
							p.RemoveControlsUsingVariable(var.Name);
						else
							p.RemoveVariableMentions(var.Name);

						helper.PatternChanges[templatePattern] = p;
					}

				var report = operationReport ?? new RemoveVariablesReport(Properties.Resources.RemoveVariableReportTitle,
								 Properties.Resources.RemoveVariableReportDescription, variables);
				UndoRedoManager.DualAction(helper, AddVariablesAction, RemoveVariablesAction, report,
					CleanupRemoveVariableResources);
			});
		}

		/// <summary>
		/// Passed as the cleanup callback for variable removal; its body does nothing.
		/// </summary>
		public void CleanupRemoveVariableResources(Operation operation)
		{
		}

		/// <summary>
		/// Same as RemoveVariables with the remove-all report.
		/// </summary>
		public void RemoveAllVariables(IReadOnlyList<Variable> vars, Boolean removeControls)
		{
			var report = new RemoveVariablesReport(Properties.Resources.RemoveAllVariablesReportTitle,
				Properties.Resources.RemoveAllVariablesReportDescription, vars);
			RemoveVariables(vars, removeControls, report);
		}

		/// <summary>
		/// Swaps in the prepared collections wholesale, then evaluates basic data and the global
		/// variables from its results. The undo restores the snapshots the same way.
		/// </summary>
		private void ImportVariablesAction(ImportVariablesHelper helper)
		{
			TemplateDefinition.Template.BasicData.ReplaceAllWith(helper.NewBasicData);
			TemplateDefinition.Template.GlobalVariables.ReplaceAllWith(helper.NewVariables);
			TemplateDefinition.Template.BasicData.EvaluateVariables();
			TemplateDefinition.Template.GlobalVariables.EvaluateVariables(TemplateDefinition.Template.BasicData.GetEvaluatedResults());
			OnVariableCollectionChanged(VariableCollectionChangeType.Both);
		}

		private void RemoveImportedVariablesAction(ImportVariablesHelper helper)
		{
			TemplateDefinition.Template.BasicData.ReplaceAllWith(helper.OldBasicData);
			TemplateDefinition.Template.GlobalVariables.ReplaceAllWith(helper.OldVariables);
			TemplateDefinition.Template.BasicData.EvaluateVariables();
			TemplateDefinition.Template.GlobalVariables.EvaluateVariables(TemplateDefinition.Template.BasicData.GetEvaluatedResults());
			OnVariableCollectionChanged(VariableCollectionChangeType.Both);
		}

		/// <summary>
		/// Prepares copies of both current collections. Imported variables with no conflict entry
		/// are added to basic data or the global variables by kind. Conflicts are handled only for
		/// Overwrite: the imported variable of that name replaces the existing one. It moves
		/// between collections when the kinds differ. For example, an existing global W and an
		/// imported basic W leave W only in basic data, holding the imported value.
		/// </summary>
		internal void ImportVariables(VariableCollection newVariables, VariableConflictResolutions actions)
		{
			var basicVariables = new VariableCollection(TemplateDefinition.Template.BasicData);
			var globalVariables = new VariableCollection(TemplateDefinition.Template.GlobalVariables);

			foreach (var variable in newVariables)
			{
				if (actions.Contains(variable)) continue;

				if (variable.IsBasic())
					basicVariables.Add(variable);
				else
					globalVariables.Add(variable);
			}

			actions.ForEach((newVariable, resolution) =>
			{
				switch (resolution.Operation)
				{
					case ConflictResolutionOperation.Overwrite:

						var isExistingBasic = basicVariables.ContainsVariable(newVariable.Name);

						Variable existing;
						// The imported variable of that name is taken from the import set. Without
						// one, this entry is skipped.
						if (!newVariables.TryGetVariableByName(newVariable.Name, out existing)) return;

						if (newVariable.IsBasic())
						{
							if (isExistingBasic)
							{
								basicVariables.ReplaceFromName(newVariable.Name, existing);
							}
							else
							{
								globalVariables.Remove(newVariable);
								basicVariables.Add(existing);
							}

							break;
						}

						if (isExistingBasic)
						{
							basicVariables.Remove(newVariable);
							globalVariables.Add(existing);
						}
						else globalVariables.ReplaceFromName(newVariable.Name, existing);

						break;
				}
			});

			var report = new ImportVariablesReport(newVariables);
			// Snapshots are taken before the selection reset and engine revert, which both run
			// before the step is recorded.
			var helper = new ImportVariablesHelper(
				new VariableCollection(TemplateDefinition.Template.BasicData),
				new VariableCollection(TemplateDefinition.Template.GlobalVariables), basicVariables,
				globalVariables);

			ResetPatternSelectionAndEngine(() =>
			{
				UndoRedoManager.DualAction(helper, RemoveImportedVariablesAction, ImportVariablesAction, report);
			});
		}

		#endregion Variable Management

		public event EventHandler<VariableCollectionChangeType> VariableCollectionChanged;

		/// <summary>
		/// Subscribers learn which collections changed: basic data, global variables, both, or a
		/// complex change.
		/// </summary>
		private void OnVariableCollectionChanged(VariableCollectionChangeType type)
		{
			var handler = this.VariableCollectionChanged;
			if (handler != null) handler(this, type);
		}
	}
}
