/*
 * Declares the editor surface that the templates editor's tools, actions and views are written
 * against. It exposes the view parts: the rendering Canvas, the WPF Overlay, brushes, spatial grid
 * and hit tester. It also exposes the selection of patterns and controls, and the operations that
 * change variables, controls and patterns, many of which take an OperationReport as their
 * undo-history entry. CurrentState holds the interaction state that actions swap, as
 * DisablePanning does when it restores the state a pan interrupted. Change events let views follow
 * variable, control, selection and state changes.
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
    /// The templates editor as its tools, actions, visuals and views use it; TemplatesEditor
    /// implements it and InterfaceWrapper forwards every member to the editor it wraps.
    /// </summary>
    public interface IEditor : IResourceLifetimeManager
    {
        InputEventManager InputEventManager { get; }
        MeasuredLengthManager MeasuredLengths { get; }
        TemplatesSettings Settings { get; }
        string Status { get; set; }
        int Ppi { get; }
        Grid View { get; }
        bool HasFocus { get; }
        /// <summary>
        /// Fully qualified because System.Windows.Controls is imported as well; this is the
        /// rendering canvas, and Overlay below is the WPF panel.
        /// </summary>
        Quaneren.Presentation.Core.Rendering.Canvas Canvas { get; }
        CanvasStatistics CanvasStatistics { get; }
        System.Windows.Controls.Canvas Overlay { get; }
        TemplateBrushes Brushes { get; }
        TemplateDefinition TemplateDefinition { get; }
        TemplatePattern SelectedPattern { get; }
        ControlVisual SelectedControl { get; }
        bool IsOnePatternSelected { get; }
        Manager UndoRedoManager { get; }
        /// <summary>
        /// Actions read and replace it; DisablePanning, for one, sets it back to the pan state's
        /// PreviousState.
        /// </summary>
        State CurrentState { get; set; }
        event EventHandler<State> CurrentStateChanged;
        /// <summary>
        /// The argument tells whether the basic data, the complex globals, or Both changed.
        /// </summary>
        event EventHandler<VariableCollectionChangeType> VariableCollectionChanged;
        event EventHandler ControlCollectionChanged;
        double PatternStickyInterval { get; }
        double ControlStickyInterval { get; }
        ISelectionMarquee SelectionMarquee { get; }
        Point PatternInfoTipOffset { get; }
        bool ShowPatternInfoTip { get; }
        object PanelContent { get; }
        ContentTool PanelTool { get; set; }
        bool IsRebuildingControlVisuals { get; }
        ProblemVisualCollection ProblemVisuals { get; }
        ToolGroupManager ToolGroupManager { get; }
        /// <summary>
        /// FinishControlCreation ends what this starts, and its cancel flag tells the two endings
        /// apart.
        /// </summary>
        bool EnterCreation(ToolGroupManager manager);
        void FinishControlCreation(bool cancel);
        double SnappingTolerance { get; }
        TemplatePatternVisualDictionary Patterns { get; }
        SpatialGrid<IHitTestableVisual> SpatialGrid { get; set; }
        VisualHitTester HitTester { get; }
        PatternInfoTipView PatternInfoTipView { get; }
        T GetFeature<T>() where T : class;
        void BuildCanvasBounds();
        void BuildSpatialGrid();
        /// <summary>
        /// isTogglingSelection chooses between flipping and replacing the selection, as
        /// TogglePatternSelectionState and ReplacePatternSelectionState do for explicit patterns.
        /// </summary>
        void SelectPatterns(Rect rect, OperationReport report, bool isTogglingSelection);
        void SelectPattern(TemplatePattern pattern);
        /// <summary>
        /// The report, such as a SelectPatternsReport, becomes the undo-history entry for the
        /// change.
        /// </summary>
        void TogglePatternSelectionState(IEnumerable<TemplatePattern> patterns, OperationReport report);
        void ReplacePatternSelectionState(IEnumerable<TemplatePattern> patterns, OperationReport report);
        void OnSelectedChanged();
        event EventHandler SelectedLocationChanged;
        event EventHandler SelectedChanged;
        void OnSelectedLocationsChanged();
        bool IsOutsideView(Point point);
        void ZoomTo(TemplatePattern pattern);
        void ZoomSelected();
        int GetToolBrushIndex(Entity entity);
        void ToggleSpatialGridRendering();
        /// <summary>
        /// isBasicData chooses the basic data over the complex globals, the same split that
        /// VariableCollectionChanged reports.
        /// </summary>
        void AddVariable(Variable var, bool isBasicData);
        /// <summary>
        /// global:: is needed because inside Plugin.Templates a bare Templates would resolve to
        /// Plugin.Templates, not to the engine namespace.
        /// </summary>
        void RemoveControl(global::Templates.Engine.Controls.Control control);
        void ReplaceControl(global::Templates.Engine.Controls.Control oldControl, global::Templates.Engine.Controls.Control newControl, ControlChangeType change, GeometryResourceGeneration resourceGeneration);
        void ReplaceVariables(List<Variable> affectedVariables, Variable oldVariable, Variable newVariable);
        void RemoveAllVariables(IReadOnlyList<Variable> vars, bool removeControls);
        event EventHandler<string> VariableEditRequested;
        event EventHandler<EngineDirection> VariablesApplied;
        void RequestVariableEdit(string variableName);
        /// <summary>
        /// Each Begin has a matching Stop; only StopGrouping takes a cancel flag.
        /// </summary>
        void BeginMeasuring();
        void StopMeasuring();
        void BeginGrouping();
        void StopGrouping(bool cancel);
        void BeginSelectingGroup();
        void StopSelectingGroup();
        /// <summary>
        /// The @ prefix on group is allowed but not required, since group is only a contextual
        /// query keyword.
        /// </summary>
        void SelectGroup(GroupVisual @group);
        void RemoveGroup(GroupVisual groupVisual);
        void DisplayEngineError(Exception exception);
        ControlVisualGenerationContainer GetVisualDependencies();
        string GetPatternsUndoHeader(string header, IEnumerable<Pattern> patterns);
        void ReplacePatternsWithRecycling(ReadOnlyCollection<TemplatePattern> oldPatterns, ReadOnlyCollection<TemplatePattern> newPatterns);
        void ReplacePatternsWithNoRecycling(ReadOnlyCollection<TemplatePattern> oldPatterns, ReadOnlyCollection<TemplatePattern> newPatterns);
        void RebuildControlVisuals(VariableCollection variables = null);
        /// <summary>
        /// Unlike in ReplacePatterns, the report is optional here.
        /// </summary>
        void RemoveVariables(IReadOnlyList<Variable> variables, bool removeControls, OperationReport operationReport = null);
        void ReplacePatterns(ReadOnlyCollection<TemplatePattern> oldPatterns, ReadOnlyCollection<TemplatePattern> newPatterns, OperationReport report, GeometryResourceGeneration resourceGeneration = default);
        void ReplacePattern(TemplatePattern oldPattern, TemplatePattern newPattern, OperationReport report, GeometryResourceGeneration resourceGeneration = default);
        void SelectControl(ControlVisual control, bool disableRendering = false);
        void SetControlState(bool enabled, IEnumerable<TemplatePattern> patterns = null);
    }
}
