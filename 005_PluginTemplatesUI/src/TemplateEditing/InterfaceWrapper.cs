/*
 * InterfaceWrapper presents a full IEditor (also declared as IResourceLifetimeManager and
 * IGeometryCacheSource) by forwarding every shown property, method and event to one wrapped editor
 * held in Editor. The wrapper keeps no state of its own: reads are taken from the editor at each
 * access, setters write straight through, and event add and remove accessors attach handlers to
 * the editor's own events. Its constructor is protected, so only a derived class can create one,
 * and the wrapped editor is fixed for the wrapper's lifetime. Tools and feature modules receive
 * this wrapper in place of the editor, so a call made through it reaches the same editor.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.Visuals;
using Quaneren.Presentation.Core.Overlays;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.UndoRedo;
using Plugin.Templates.UI.Presentation;
using Plugin.Templates.UI.Presentation.Visuals;
using Plugin.Templates.UI.Settings;
using Plugin.Templates.UI.TemplateEditing.VariableEditing;
using Plugin.Templates.UI.Tools;
using Templates.Engine;
using Templates.Engine.Controls;
using Templates.Engine.Utilities;
using Templates.Engine.Variables;

namespace Plugin.Templates.UI.TemplateEditing
{
    /// <summary>
    /// A derivative of the <see cref="IEditor"/> interface passed to tools and feature modules within the context of a <see cref="ToolGroup"/>.
    /// This class provides all of the functionality of the original <see cref="IEditor"/>, but makes it possible to intercept certain method calls that
    /// would conflict with the functionality of tools and feature modules as they are initialized and torn down.
    /// </summary>
    public class InterfaceWrapper : IEditor, IResourceLifetimeManager, IGeometryCacheSource
    {
        #region Constructors

        /// <summary>
        /// Initializes the <see cref="InterfaceWrapper"/> with its underlying instance of <see cref="IEditor"/> that substantiates all
        /// of its methods.
        /// </summary>
        /// <param name="editor">The <see cref="IEditor"/> that supplies each underlying method for this <see cref="InterfaceWrapper"/>.</param>
        /// <exception cref="ArgumentNullException">When <paramref name="editor"/> is <see langword="null"/>.</exception>
        protected InterfaceWrapper(IEditor editor)
        {
            // Every member below dereferences Editor with no null check of its own, so a null
            // editor is rejected here rather than failing at the first forwarded call.
            Editor = editor ?? throw new ArgumentNullException(nameof(editor));
        } 
        #endregion

        #region External Private Interface

        /// <summary>
        /// The <see cref="IEditor"/> that supplies each underlying method for this <see cref="InterfaceWrapper"/>. 
        /// </summary>
        public IEditor Editor { get; }

        #endregion

        #region IEditor Implementation

        #region Reporting and Measuring Members

        /// <summary>
        /// These getters are evaluated on every access rather than cached, so each read shows the
        /// editor's current value even if the editor has replaced the object since the wrapper was
        /// built.
        /// </summary>
        public InputEventManager InputEventManager => Editor.InputEventManager;
        public MeasuredLengthManager MeasuredLengths => Editor.MeasuredLengths;
        public TemplatesSettings Settings => Editor.Settings;
        /// <summary>
        /// Both accessors go to the editor, so a status set through the wrapper is what the editor
        /// and any other holder of it will read back.
        /// </summary>
        public string Status { get => Editor.Status; set => Editor.Status = value; }
        /// <summary>
        /// Only this member needs the wrapped editor to also implement IGeometryCacheSource; the
        /// direct cast throws InvalidCastException on access if it does not, while every other
        /// member works without it.
        /// </summary>
        public WordGeometryDictionary WordGeometryDictionary => ((IGeometryCacheSource)Editor).WordGeometryDictionary;
        #endregion

        #region Visual Members

        public int Ppi => Editor.Ppi;
        public Grid View => Editor.View;
        public bool HasFocus => Editor.HasFocus;
        /// <summary>
        /// Two unrelated Canvas types are in scope here, so each is fully qualified: this one is
        /// the rendering canvas and Overlay below is the WPF panel canvas.
        /// </summary>
        public Quaneren.Presentation.Core.Rendering.Canvas Canvas => Editor.Canvas;
        public CanvasStatistics CanvasStatistics => Editor.CanvasStatistics;
        public System.Windows.Controls.Canvas Overlay => Editor.Overlay;
        public TemplateBrushes Brushes => Editor.Brushes;
        #endregion

        #region General Template Document Members

        public TemplateDefinition TemplateDefinition => Editor.TemplateDefinition;
        public TemplatePattern SelectedPattern => Editor.SelectedPattern;
        public ControlVisual SelectedControl => Editor.SelectedControl;
        public bool IsOnePatternSelected => Editor.IsOnePatternSelected;
        public Manager UndoRedoManager => Editor.UndoRedoManager;
        /// <summary>
        /// Assigning a state here changes the editor's state directly. A handler added through this
        /// wrapper's CurrentStateChanged is attached to the editor itself.
        /// </summary>
        public State CurrentState { get => Editor.CurrentState; set => Editor.CurrentState = value; }

        #region Events

        /// <inheritdoc cref="IEditor.CurrentStateChanged"/>
        public event EventHandler<State> CurrentStateChanged
        {
            // There is no backing delegate in the wrapper, so a handler added here is stored on
            // the editor's event and stays attached even if the wrapper is no longer referenced;
            // it must be removed explicitly to detach it.
            add => Editor.CurrentStateChanged += value;
            remove => Editor.CurrentStateChanged -= value;
        }
        /// <inheritdoc cref="IEditor.VariableCollectionChanged"/>
        public event EventHandler<VariableCollectionChangeType> VariableCollectionChanged
        {
            add => Editor.VariableCollectionChanged += value;
            remove => Editor.VariableCollectionChanged -= value;
        }
        /// <inheritdoc cref="IEditor.ControlCollectionChanged"/>
        public event EventHandler ControlCollectionChanged
        {
            add => Editor.ControlCollectionChanged += value;
            remove => Editor.ControlCollectionChanged -= value;
        }
        #endregion

        #endregion

        #region Selection Members

        public double PatternStickyInterval => Editor.PatternStickyInterval;
        public double ControlStickyInterval => Editor.ControlStickyInterval;
        public ISelectionMarquee SelectionMarquee => Editor.SelectionMarquee;
        public Point PatternInfoTipOffset => Editor.PatternInfoTipOffset;
        public bool ShowPatternInfoTip => Editor.ShowPatternInfoTip;
        public object PanelContent => Editor.PanelContent;
        /// <summary>
        /// The setter assigns the panel tool on the editor, so PanelContent read afterwards comes
        /// from the editor's state, not from anything kept here.
        /// </summary>
        public ContentTool PanelTool { get => Editor.PanelTool; set => Editor.PanelTool = value; }
        public bool IsRebuildingControlVisuals => Editor.IsRebuildingControlVisuals;

        #endregion

        #region Results Management Members

        public ProblemVisualCollection ProblemVisuals => Editor.ProblemVisuals;
        #endregion

        #region Tool Members

        public ToolGroupManager ToolGroupManager => Editor.ToolGroupManager;

        /// <summary>
        /// The editor's boolean result is returned unchanged.
        /// </summary>
        public bool EnterCreation(ToolGroupManager manager) => Editor.EnterCreation(manager);
        public void FinishControlCreation(bool cancel)
        {
            Editor.FinishControlCreation(cancel);
        }

        /// <summary>
        /// When the caller omits the argument, the default null is still passed on explicitly, so
        /// the editor alone decides what rebuilding with no variable collection means.
        /// </summary>
        public void RebuildControlVisuals(VariableCollection variables = null)
        {
            Editor.RebuildControlVisuals(variables);
        }

        public double SnappingTolerance => Editor.SnappingTolerance;
        #endregion

        #region Visual Dependencies Members

        public TemplatePatternVisualDictionary Patterns => Editor.Patterns;
        /// <summary>
        /// Replacing the grid here replaces it on the editor; BuildSpatialGrid below also acts on
        /// the editor, so both routes change the same grid seen by HitTester users.
        /// </summary>
        public SpatialGrid<IHitTestableVisual> SpatialGrid { get => Editor.SpatialGrid; set => Editor.SpatialGrid = value; }
        public VisualHitTester HitTester => Editor.HitTester;
        public PatternInfoTipView PatternInfoTipView => Editor.PatternInfoTipView;

        /// <inheritdoc cref="IEditor.GetFeature{T}"/>
        public T GetFeature<T>() where T : class
        {
            // The lookup is done entirely by the editor; the class constraint matches the one on
            // IEditor.GetFeature, and whatever the editor returns, including null, is passed back
            // as is.
            return Editor.GetFeature<T>();
        }

        public void BuildCanvasBounds() => Editor.BuildCanvasBounds();
        public void BuildSpatialGrid() => Editor.BuildSpatialGrid();
        /// <summary>
        /// The rectangle, report and toggle flag are forwarded in the same order; any changes the
        /// editor records in the report are visible to the caller through the same report object.
        /// </summary>
        public void SelectPatterns(Rect rect, OperationReport report, bool isTogglingSelection) =>
            Editor.SelectPatterns(rect, report, isTogglingSelection);
        public void SelectPattern(TemplatePattern pattern) => Editor.SelectPattern(pattern);
        public void TogglePatternSelectionState(IEnumerable<TemplatePattern> patterns, OperationReport report) =>
            Editor.TogglePatternSelectionState(patterns, report);
        public void ReplacePatternSelectionState(IEnumerable<TemplatePattern> patterns, OperationReport report) =>
            Editor.ReplacePatternSelectionState(patterns, report);
        public void OnSelectedChanged() => Editor.OnSelectedChanged();
        public void SelectControl(ControlVisual control, bool disableRendering = false) =>
            Editor.SelectControl(control, disableRendering);

        /// <summary>
        /// These two events forward to the wrapped editor's events, so a handler added here is
        /// attached to the wrapped editor's events.
        /// </summary>
        public event EventHandler SelectedLocationChanged
        {
            add => Editor.SelectedLocationChanged += value;
            remove => Editor.SelectedLocationChanged -= value;
        }
        public event EventHandler SelectedChanged
        {
            add => Editor.SelectedChanged += value;
            remove => Editor.SelectedChanged -= value;
        }
        /// <summary>
        /// Notifying goes to the wrapped editor, which raises its own events, reaching handlers
        /// added through SelectedLocationChanged or SelectedChanged on this wrapper.
        /// </summary>
        public void OnSelectedLocationsChanged() => Editor.OnSelectedLocationsChanged();
        public bool IsOutsideView(Point point) => Editor.IsOutsideView(point);
        public void ZoomTo(TemplatePattern pattern) => Editor.ZoomTo(pattern);
        public void ZoomSelected() => Editor.ZoomSelected();
        /// <summary>
        /// The index is computed by the editor for the given entity; the wrapper adds no lookup or
        /// caching.
        /// </summary>
        public int GetToolBrushIndex(Entity entity) => Editor.GetToolBrushIndex(entity);
        public void ToggleSpatialGridRendering() => Editor.ToggleSpatialGridRendering();
        /// <summary>
        /// Adds a <see cref="Variable"/> and optionally registers it as a "basic data" variable that should be 
        /// serialized along with XML template files.
        /// </summary>
        /// <param name="var">The new <see cref="Variable"/> to add.</param>
        /// <param name="isBasicData"><see langword="true"/> if the added variable should be serialized as basic data; <see langword="false"/> otherwise.</param>
        public void AddVariable(Variable var, bool isBasicData)
        {
            Editor.AddVariable(var, isBasicData);
        }
        /// <summary>
        /// The global:: prefix is needed because inside Plugin.Templates.UI a bare Templates would
        /// resolve to Plugin.Templates, and a bare Control would clash with
        /// System.Windows.Controls.Control imported above.
        /// </summary>
        public void RemoveControl(global::Templates.Engine.Controls.Control control) => Editor.RemoveControl(control);
        public void ReplaceControl(global::Templates.Engine.Controls.Control oldControl, global::Templates.Engine.Controls.Control newControl, ControlChangeType change,
            GeometryResourceGeneration resourceGeneration) =>
            Editor.ReplaceControl(oldControl, newControl, change, resourceGeneration);
        /// <summary>
        /// The list of affected variables is passed by reference, so the editor sees the caller's
        /// list itself.
        /// </summary>
        public void ReplaceVariables(List<Variable> affectedVariables, Variable oldVariable, Variable newVariable) =>
            Editor.ReplaceVariables(affectedVariables, oldVariable, newVariable);
        /// <summary>
        /// An omitted operation report reaches the editor as null, leaving the editor to decide how
        /// to handle a missing report.
        /// </summary>
        public void RemoveVariables(IReadOnlyList<Variable> variables, bool removeControls, OperationReport operationReport = null) =>
            Editor.RemoveVariables(variables, removeControls, operationReport);
        public void RemoveAllVariables(IReadOnlyList<Variable> vars, bool removeControls) => Editor.RemoveAllVariables(vars, removeControls);

        #region Events

        /// <inheritdoc cref="IEditor.VariableEditRequested"/>
        public event EventHandler<string> VariableEditRequested
        {
            // As with the other events, subscription happens on the editor, so requests raised by
            // RequestVariableEdit below reach handlers added through this wrapper.
            add => Editor.VariableEditRequested += value;
            remove => Editor.VariableEditRequested -= value;
        }
        /// <inheritdoc cref="IEditor.VariablesApplied"/>
        public event EventHandler<EngineDirection> VariablesApplied
        {
            add => Editor.VariablesApplied += value;
            remove => Editor.VariablesApplied -= value;
        }
        #endregion

        #region Template Feature Management Members

        /// <summary>
        /// Each begin and stop pair here forwards independently; the wrapper does not track whether
        /// a measuring, grouping or group-selection mode is active, so pairing the calls correctly
        /// is the editor's and caller's concern.
        /// </summary>
        public void RequestVariableEdit(string variableName) => Editor.RequestVariableEdit(variableName);
        public void BeginMeasuring() => Editor.BeginMeasuring();
        public void StopMeasuring() => Editor.StopMeasuring();
        public void BeginGrouping() => Editor.BeginGrouping();
        public void StopGrouping(bool cancel) => Editor.StopGrouping(cancel);
        public void BeginSelectingGroup() => Editor.BeginSelectingGroup();
        public void StopSelectingGroup() => Editor.StopSelectingGroup();
        public void SelectGroup(GroupVisual @group) => Editor.SelectGroup(@group);
        public void RemoveGroup(GroupVisual groupVisual) => Editor.RemoveGroup(groupVisual);
        public void DisplayEngineError(Exception exception) => Editor.DisplayEngineError(exception);
        /// <summary>
        /// A null pattern sequence is the default and is forwarded as null.
        /// </summary>
        public void SetControlState(bool enabled, IEnumerable<TemplatePattern> patterns = null) =>
            Editor.SetControlState(enabled, patterns);
        #endregion

        #region Visual Command Management Members
        /// <summary>
        /// The container comes directly from the editor, so changes made to it act on the editor's
        /// own dependencies.
        /// </summary>
        public ControlVisualGenerationContainer GetVisualDependencies() => Editor.GetVisualDependencies();
        public string GetPatternsUndoHeader(string header, IEnumerable<Pattern> patterns) =>
            Editor.GetPatternsUndoHeader(header, patterns);
        /// <summary>
        /// The recycling and non-recycling variants map to two distinct editor methods; the wrapper
        /// never chooses between them, so the caller's choice is what the editor receives.
        /// </summary>
        public void ReplacePatternsWithRecycling(ReadOnlyCollection<TemplatePattern> oldPatterns, ReadOnlyCollection<TemplatePattern> newPatterns) =>
            Editor.ReplacePatternsWithRecycling(oldPatterns, newPatterns);
        public void ReplacePatternsWithNoRecycling(ReadOnlyCollection<TemplatePattern> oldPatterns, ReadOnlyCollection<TemplatePattern> newPatterns) =>
            Editor.ReplacePatternsWithNoRecycling(oldPatterns, newPatterns);
        /// <summary>
        /// When resourceGeneration is omitted, the default value of GeometryResourceGeneration is
        /// passed on explicitly, so callers through the wrapper get the same behaviour as calling
        /// the editor with that default.
        /// </summary>
        public void ReplacePatterns(
            ReadOnlyCollection<TemplatePattern> oldPatterns,
            ReadOnlyCollection<TemplatePattern> newPatterns, 
            OperationReport report,
            GeometryResourceGeneration resourceGeneration = default
        ) =>
            Editor.ReplacePatterns(oldPatterns, newPatterns, report, resourceGeneration);

        /// <summary>
        /// The single-pattern form forwards its own editor method rather than wrapping the patterns
        /// into collections for ReplacePatterns, so any difference between the two paths is decided
        /// by the editor.
        /// </summary>
        public void ReplacePattern(
            TemplatePattern oldPattern, 
            TemplatePattern newPattern, 
            OperationReport report, 
            GeometryResourceGeneration resourceGeneration = default
        ) =>
            Editor.ReplacePattern(oldPattern, newPattern, report, resourceGeneration);
        #endregion

        #endregion

        #endregion
    }
}
