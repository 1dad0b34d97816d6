/*
 * Keeps one active creation tool for an editor and the seventeen one-tool groups that the checkbox
 * properties and commands bind to. Checkbox setters and toggle commands go through
 * ActivateToolInGroup, while ActivateToolCommand goes through ActivateTool. Both ask the editor to
 * enter creation, pick the group holding the type, and replace the tool through the
 * CreationToolType setter, which cleans up the old tool, builds the new one by reflection and
 * requests panel activation. Only the current tool's CloseRequested is subscribed, and it leads to
 * DeactivateCurrentTool.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Quaneren.Core;
using Quaneren.Presentation.Core.Tools;
using GalaSoft.MvvmLight.CommandWpf;
using Plugin.Templates.UI.Presentation.States;
using Plugin.Templates.UI.TemplateEditing;
using Plugin.Templates.UI.Tools.Creation;
using Plugin.Templates.UI.Tools.Creation.Modifiers.Array;
using Plugin.Templates.UI.Tools.Creation.Modifiers.PolarArray;
using Templates.Engine.Controls.Modifiers;

namespace Plugin.Templates.UI.Tools
{
    public class ToolGroupManager : ObservableObject
    {
        #region Private Fields

        /// <summary>
        /// Type that ReactivateToolGroup and ActivateLastCommand bring back; null means there is
        /// nothing to reactivate.
        /// </summary>
        private Type _lastToolType;
        /// <summary>
        /// Current tool instance built by CreateTool, null when no tool is active; its close
        /// handler has to be removed before this field is replaced.
        /// </summary>
        private ControlCreationTool _creationTool;

        /// <summary>
        /// Built once in InitializeToolGroups; its ActiveGroup is what every checkbox getter tests.
        /// </summary>
        private ToolGroupCollection _toolGroups;

        private RelayCommand<Type> _activateToolCommand;
        private RelayCommand<Type> _toggleToolGroupCommand;
        private RelayCommand<Type> _toggleScalerToolGroupCommand;
        private RelayCommand _activateLastCommand;

        private readonly IEditor _editor;
        #endregion
        #region Constructor
        public ToolGroupManager(IEditor editor)
        {
            _editor = editor;
            InitializeToolGroups();
            // CanActivateTool depends on the selected pattern, so selection changes must
            // re-announce the command properties.
            _editor.SelectedChanged += Editor_SelectedChanged;
        }
        #endregion

        #region Commands

        /// <summary>
        /// Each command is created on first read and the same instance is returned afterwards; this
        /// one runs ActivateTool with the command parameter as the tool type.
        /// </summary>
        public RelayCommand<Type> ActivateToolCommand
        {
            get
            {
                return _activateToolCommand ?? 
                    (_activateToolCommand = new RelayCommand<Type>(ActivateTool, CanActivateTool));
            }
        }

        /// <summary>
        /// Runs ReactivateToolGroup; enabled only while a type is remembered, the editor is not in
        /// Creating, and that type passes CanActivateTool.
        /// </summary>
        public RelayCommand ActivateLastCommand
        {
            get
            {
                return _activateLastCommand ??
                    (_activateLastCommand = new RelayCommand(ReactivateToolGroup, CanActivateLastTool));
            }
        }

        /// <summary>
        /// Switches the group holding the parameter type on or off, gated by the same check as
        /// ActivateToolCommand.
        /// </summary>
        public RelayCommand<Type> ToggleToolGroupCommand
        {
            get
            {
                return _toggleToolGroupCommand ??
                    (_toggleToolGroupCommand = new RelayCommand<Type>(ToggleToolGroup, CanActivateTool));
            }
        }

        /// <summary>
        /// Scaler variant, additionally disabled when the selected pattern already carries a Scale
        /// modifier.
        /// </summary>
        public RelayCommand<Type> ToggleScalerToolGroupCommand
        {
            get
            {
                return _toggleScalerToolGroupCommand ??
                    (_toggleScalerToolGroupCommand = new RelayCommand<Type>(ToggleScalerToolGroup, CanActivateScalerTool));
            }
        }

        private void ToggleScalerToolGroup(Type type)
        {
            ToggleToolGroup(type);
            // Clearing the remembered type after the toggle keeps the scaler from ever being
            // offered by ActivateLastCommand or CanReactivateCurrentTool.
            _lastToolType = null;
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// Delegates to the collection; DeactivateCurrentTool sets it to null.
        /// </summary>
        public ToolGroup ActiveToolGroup
        {
            get { return _toolGroups.ActiveGroup; }
            set { _toolGroups.ActiveGroup = value; }
        }
        #endregion

        #region Commands

        /// <summary>
        /// True only when exactly one pattern is selected, its VariablesApplied is false, and the
        /// editor state is None or ViewerNavigation while also being either not an
        /// IEditorInUseState or a Creating state; every other case gives false.
        /// </summary>
        private bool CanActivateTool(Type type)
        {
            if ((_editor.IsOnePatternSelected) &&
                (!_editor.Patterns[_editor.Patterns.Selected.First()].VariablesApplied))
            {
                if ((!(_editor.CurrentState is IEditorInUseState)) || (_editor.CurrentState is Creating))
                {
                    return ((_editor.CurrentState is Quaneren.Presentation.Core.Editors.States.None) ||
                        (_editor.CurrentState is ViewerNavigation));
                }
            }
            return false;
        }

        private bool CanActivateScalerTool(Type type)
        {
            // The general check runs first, which also makes sure one pattern is selected before
            // First() below.
            if (!CanActivateTool(type)) 
                return false;

            var patterns = _editor.Patterns.Selected.First();
            // Example: if the selected pattern already holds a modifier whose ControlType is
            // Scale, the scaler command stays disabled even when CanActivateTool is true.
            return !patterns.Controls.Modifiers.Exists(m => m.ControlType == global::Templates.Engine.Controls.ControlPositionerType.Scale);
        }

        public bool CanReactivateCurrentTool() => _lastToolType != null;

        private bool CanActivateLastTool()
        {
            return _lastToolType != null &&
                   !(_editor.CurrentState is Creating) &&
                   CanActivateTool(_lastToolType);
        }

        #endregion

        #region CheckBoxes

        /// <summary>
        /// Each checkbox property reads true when the active group contains its tool type. Setting
        /// true deactivates the current tool and activates that type's group; setting false asks
        /// the editor to finish control creation. Example: setting IsCreateFilletEnhancerChecked
        /// true while Radius is active unsubscribes and cleans up the Radius tool, remembers the
        /// Fillet type, and builds a Fillet tool if the editor enters creation.
        /// </summary>
        public bool IsCreateRadiusAdjusterChecked
        {
            get { return IsGroupActive<Creation.Adjusters.Radius.Tool>(); }
            set { ActivateToolInGroup<Creation.Adjusters.Radius.Tool>(value); }
        }

        public bool IsCreateTangentAdjusterChecked
        {
            get { return IsGroupActive<Creation.Adjusters.Tangent.Tool>(); }
            set { ActivateToolInGroup<Creation.Adjusters.Tangent.Tool>(value); }
        }

        public bool IsCreateFilletEnhancerChecked
        {
            get { return IsGroupActive<Creation.Enhancers.Fillet.Tool>(); }
            set { ActivateToolInGroup<Creation.Enhancers.Fillet.Tool>(value); }
        }

        public bool IsCreateAdjustmentPointAdjusterChecked
        {
            get { return IsGroupActive<Creation.Adjusters.AdjustmentPoint.Tool>(); }
            set { ActivateToolInGroup<Creation.Adjusters.AdjustmentPoint.Tool>(value); }
        }

        public bool IsCreateMeasuredLengthAdjusterChecked
        {
            get { return IsGroupActive<Creation.Adjusters.MeasuredLength.Tool>(); }
            set { ActivateToolInGroup<Creation.Adjusters.MeasuredLength.Tool>(value); }
        }

        public bool IsCreateToolAdjusterChecked
        {
            get { return IsGroupActive<Creation.Adjusters.Tool.Tool>(); }
            set { ActivateToolInGroup<Creation.Adjusters.Tool.Tool> (value); }
        }

        public bool IsCreateAngleConstraintChecked
        {
            get { return IsGroupActive<Creation.Constraints.Angle.Tool>(); }
            set { ActivateToolInGroup<Creation.Constraints.Angle.Tool>(value); }
        }

        public bool IsCreateVerticalConstraintChecked
        {
            get { return IsGroupActive<Creation.Constraints.Vertical.Tool>(); }
            set { ActivateToolInGroup<Creation.Constraints.Vertical.Tool>(value); }
        }

        public bool IsCreateHorizontalConstraintChecked
        {
            get { return IsGroupActive<Creation.Constraints.Horizontal.Tool>(); }
            set { ActivateToolInGroup<Creation.Constraints.Horizontal.Tool>(value); }
        }
        
        public bool IsCreateDistanceExtenderChecked
        {
            get { return IsGroupActive<Creation.Extenders.Distance.Tool>(); }
            set { ActivateToolInGroup<Creation.Extenders.Distance.Tool>(value); }
        }

        public bool IsCreateVerticalExtenderChecked
        {
            get { return IsGroupActive<Creation.Extenders.Vertical.Tool>(); }
            set { ActivateToolInGroup<Creation.Extenders.Vertical.Tool>(value); }
        }

        public bool IsCreateHorizontalExtenderChecked
        {
            get { return IsGroupActive<Creation.Extenders.Horizontal.Tool>(); }
            set { ActivateToolInGroup<Creation.Extenders.Horizontal.Tool>(value); }
        }

        public bool IsCreateHorizontalExpanderChecked
        {
            get { return IsGroupActive<Creation.Expanders.Horizontal.Tool>(); }
            set { ActivateToolInGroup<Creation.Expanders.Horizontal.Tool>(value); }
        }

        public bool IsCreateVerticalExpanderChecked
        {
            get { return IsGroupActive<Creation.Expanders.Vertical.Tool>(); }
            set { ActivateToolInGroup<Creation.Expanders.Vertical.Tool>(value); }
        }

        public bool IsCreateScalerChecked
        {
            get { return IsGroupActive<Creation.Modifiers.Scaling.Tool>(); }
            set { ActivateToolInGroup<Creation.Modifiers.Scaling.Tool>(value); }
        }

        public bool IsCreateArrayModifierChecked
        {
            get { return IsGroupActive<ArrayModifierCreationTool>(); }
            set { ActivateToolInGroup<ArrayModifierCreationTool>(value); }
        }

        public bool IsCreatePolarArrayModifierChecked
        {
            get { return IsGroupActive<PolarArrayModifierCreationTool>(); }
            set { ActivateToolInGroup<PolarArrayModifierCreationTool>(value); }
        }
        #endregion

        #region Activation

        /// <summary>
        /// Adds or removes the manager's close handler; null is ignored so callers can pass
        /// _creationTool whether or not a tool exists. Calls must be paired around every change of
        /// _creationTool, or an old tool could still close the current one or be subscribed twice.
        /// </summary>
        private void RegisterClosableTool(ContentTool tool, bool isRegistering)
        {
            if (tool == null)
                return;

            if (isRegistering)
                tool.CloseRequested += ClosableTool_CloseRequested;
            else
                tool.CloseRequested -= ClosableTool_CloseRequested;
        }

        private void ClosableTool_CloseRequested(object sender, EventArgs e)
        {
            // The sender is not checked; because only the current tool is subscribed, this tears
            // that tool down.
            DeactivateCurrentTool();
        }

        #endregion

        #region Utilities

        private bool IsActiveTool(Type type)
        {
            // With no active group the comparison is null against a non-null type, so the result
            // is false.
            return (ActiveToolGroup?.CurrentTool.CurrentType == type);
        }

        private bool IsGroupActive<T>()
        {
            return IsGroupActive(typeof(T));
        }

        private bool IsGroupActive(Type type)
        {
            // False when no group is active, so every checkbox reads unchecked after
            // DeactivateCurrentTool.
            return ((ActiveToolGroup != null) && (ActiveToolGroup.ContainsType(type)));
        }

        #endregion

        #region Tool Activation

        private void ActivateToolInGroup<T>(bool isEnabled)
        {
            ActivateToolInGroup(typeof(T), isEnabled);
        }

        private void ActivateToolInGroup(Type type, bool isEnabled)
        {
            // The unchecked path only asks the editor to finish creation and changes no state in
            // this class.
            if (!isEnabled)
            {
                _editor.FinishControlCreation(true);
            }
            else
            {
                // Deactivating first unsubscribes and cleans up the previous tool and re-notifies
                // its group before anything new is built.
                DeactivateCurrentTool();
                // The type is remembered before EnterCreation, so if the editor refuses, nothing
                // is active but ReactivateToolGroup can still retry this type.
                _lastToolType = type;

                if (!_editor.EnterCreation(this))
                    return;

                // GetToolGroup throws when no group, or more than one, contains the type.
                ActiveToolGroup = GetToolGroup(type);
                ActiveToolGroup.RaiseProperty();
                // Building the tool through CreationToolType also raises
                // PanelContentActivationRequested; registering afterwards subscribes the new
                // instance rather than the old one.
                CreationToolType = ActiveToolGroup.CurrentTool.CurrentType;
                RegisterClosableTool(_creationTool, true);
            }
        }

        /// <summary>
        /// Ignores a null type or the already current one and does nothing if the editor will not
        /// enter creation. Unlike ActivateToolInGroup it remembers the outgoing tool's type, not
        /// the new one, and does not call DeactivateCurrentTool.
        /// </summary>
        private void ActivateTool(Type type)
        {
            if (type == null)
                return;

            if (IsActiveTool(type))
                return;

            if (!_editor.EnterCreation(this))
                return;

            var oldToolGroup = ActiveToolGroup;
            // Outgoing tool's type, null if none was active.
            _lastToolType = CreationToolType;
            // Unsubscribing must precede the CreationToolType assignment, which replaces
            // _creationTool.
            RegisterClosableTool(_creationTool, false);
            CreationToolType = type;
            RegisterClosableTool(_creationTool, true);

            ActiveToolGroup = GetToolGroup(type);
            // The chosen type becomes the group's current tool, then both the new and the previous
            // group are re-notified so checkboxes for each refresh.
            ActiveToolGroup.SetCurrentTool(type);
            ActiveToolGroup.RaiseProperty();
            if (oldToolGroup != null)
                oldToolGroup.RaiseProperty();
        }

        /// <summary>
        /// Example: with Angle active, toggling Angle passes false and finishes creation, while
        /// toggling Vertical passes true and switches to Vertical.
        /// </summary>
        private void ToggleToolGroup(Type type)
        {
            var isEnabled = IsGroupActive(type);
            ActivateToolInGroup(type, !isEnabled);
        }

        public void ReactivateToolGroup()
        {
            // Nothing happens when no type has been remembered.
            if (_lastToolType == null)
                return;

            ActivateToolInGroup(_lastToolType, true);
        }

        public void DeactivateCurrentTool()
        {
            // ActiveToolGroup is cleared before the old group is re-notified so its checkbox
            // getter reads false; setting CreationToolType to null cleans up the tool and leaves
            // _creationTool null.
            var oldToolGroup = ActiveToolGroup;
            ActiveToolGroup = null;
            RegisterClosableTool(_creationTool, false);
            CreationToolType = null;
            if (oldToolGroup != null)
                oldToolGroup.RaiseProperty();
        }

        private ToolGroup GetToolGroup(Type type)
        {
            // Exactly one group must contain the type; zero or several matches throw
            // InvalidOperationException.
            var toolGroups = _toolGroups.Where(g => g.ContainsType(type)).ToArray();
            if (toolGroups.Length == 1)
                return toolGroups[0];
            throw new InvalidOperationException("Tool group for type " + type + " does not exist.");
        }
        #endregion

        #region Properties For Tool Group Items

        /// <summary>
        /// Builds a tool from a public constructor taking IEditor; returns null for a null type or
        /// when no such constructor exists. A type that is not a ControlCreationTool makes the cast
        /// throw. Each new tool is also assigned to the editor's PanelTool.
        /// </summary>
        private ControlCreationTool CreateTool(Type type)
        {
            if (type == null)
                return null;
            var ctor = type.GetConstructor(new[] { typeof(IEditor) });
            if (ctor?.DeclaringType == null)
                return null;
            var newtool = (ControlCreationTool)ctor.Invoke(new object[]{_editor});
            _editor.PanelTool = newtool; 

            return newtool;
        }

        internal ControlCreationTool CreationTool
        {
            get { return _creationTool; }
            private set
            {
                // Assigning the same instance raises nothing and requests no panel.
                if (_creationTool == value)
                    return;
                Set(() => CreationTool, ref _creationTool, value);
                // CreationToolType is computed from _creationTool, so its change is raised here
                // too.
                RaisePropertyChanged(() => CreationToolType);
                // Panel activation is requested only for a non-null tool.
                if (value != null) ActivatePanelContent();
            }
        }

        public Type CreationToolType
        {
            // Null when no tool exists.
            get { return _creationTool?.GetType(); }
            set
            {
                // The outgoing tool is cleaned up even when the new type yields no tool, so
                // assigning null simply clears the current tool.
                _creationTool?.Cleanup();
                CreationTool = CreateTool(value);
            }
        }

        #endregion

        #region Tool Group Initialization

        /// <summary>
        /// Each group holds a single ToolType, which is also its initial current tool, plus the
        /// action that raises the matching checkbox property.
        /// </summary>
        private static ToolGroup MakeToolGroup(Type type, Action raisePropertyAction)
        {
            var toolType = new ToolType(type);
            return new ToolGroup(new List<ToolType> { toolType }, toolType, raisePropertyAction, null);
        }

        /// <summary>
        /// One group per checkbox property; each lambda names the property whose getter tests the
        /// same type, so a new tool needs its type, group and property added together.
        /// </summary>
        private void InitializeToolGroups()
        {
            var me = this;
            me._toolGroups = new ToolGroupCollection()
                {
                    MakeToolGroup(typeof(Plugin.Templates.UI.Tools.Creation.Adjusters.Tangent.Tool),
                        () => RaisePropertyChanged(() => IsCreateTangentAdjusterChecked)),
                    MakeToolGroup(typeof(Plugin.Templates.UI.Tools.Creation.Adjusters.Radius.Tool),
                        () => RaisePropertyChanged(() => IsCreateRadiusAdjusterChecked)),
                    MakeToolGroup(typeof(Plugin.Templates.UI.Tools.Creation.Adjusters.AdjustmentPoint.Tool),
                        () => RaisePropertyChanged(() => IsCreateAdjustmentPointAdjusterChecked)),
                    MakeToolGroup(typeof(Plugin.Templates.UI.Tools.Creation.Adjusters.MeasuredLength.Tool),
                        () => RaisePropertyChanged(() => IsCreateMeasuredLengthAdjusterChecked)),
                    MakeToolGroup(typeof(Plugin.Templates.UI.Tools.Creation.Adjusters.Tool.Tool),
                        () => RaisePropertyChanged(() => IsCreateToolAdjusterChecked)),
                    MakeToolGroup(typeof(Plugin.Templates.UI.Tools.Creation.Enhancers.Fillet.Tool),
                        () => RaisePropertyChanged(() => IsCreateFilletEnhancerChecked)),
                    MakeToolGroup(typeof(Plugin.Templates.UI.Tools.Creation.Constraints.Angle.Tool),
                        () => RaisePropertyChanged(() => IsCreateAngleConstraintChecked)),
                    MakeToolGroup(typeof(Plugin.Templates.UI.Tools.Creation.Constraints.Vertical.Tool),
                        () => RaisePropertyChanged(() => IsCreateVerticalConstraintChecked)),
                    MakeToolGroup(typeof(Plugin.Templates.UI.Tools.Creation.Constraints.Horizontal.Tool),
                        () => RaisePropertyChanged(() => IsCreateHorizontalConstraintChecked)),
                    MakeToolGroup(typeof(Plugin.Templates.UI.Tools.Creation.Expanders.Horizontal.Tool),
                        () => RaisePropertyChanged(() => IsCreateHorizontalExpanderChecked)),
                    MakeToolGroup(typeof(Plugin.Templates.UI.Tools.Creation.Expanders.Vertical.Tool),
                        () => RaisePropertyChanged(() => IsCreateVerticalExpanderChecked)),
                    MakeToolGroup(typeof(Plugin.Templates.UI.Tools.Creation.Extenders.Distance.Tool),
                        () => RaisePropertyChanged(() => IsCreateDistanceExtenderChecked)),
                    MakeToolGroup(typeof(Plugin.Templates.UI.Tools.Creation.Extenders.Vertical.Tool),
                        () => RaisePropertyChanged(() => IsCreateVerticalExtenderChecked)),
                    MakeToolGroup(typeof(Plugin.Templates.UI.Tools.Creation.Extenders.Horizontal.Tool),
                        () => RaisePropertyChanged(() => IsCreateHorizontalExtenderChecked)),
                    MakeToolGroup(typeof(Plugin.Templates.UI.Tools.Creation.Modifiers.Scaling.Tool),
                        () => RaisePropertyChanged(() => IsCreateScalerChecked)),
                    MakeToolGroup(typeof(ArrayModifierCreationTool),
                        () => RaisePropertyChanged(() => IsCreateArrayModifierChecked)),
                    MakeToolGroup(typeof(PolarArrayModifierCreationTool),
                        () => RaisePropertyChanged(() => IsCreatePolarArrayModifierChecked))
                };
        }
        #endregion

        #region Event handlers

        /// <summary>
        /// Fired when the fly out control is created and needs to have
        /// its panel content activated.
        /// </summary>
        public event EventHandler PanelContentActivationRequested;

        private void ActivatePanelContent()
        {
            // The delegate is copied to a local before the null check and call.
            var baseTab = PanelContentActivationRequested;
            baseTab?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// Fires when selection state changes. Raise the selection-based CanExecute() conditions.
        /// </summary>
        /// <param name="sender">object that fired this event. the editor.</param>
        /// <param name="eventArgs">information about the event.</param>
        void Editor_SelectedChanged(object sender, EventArgs eventArgs)
        {
            // All four command properties are re-announced because each command's enablement reads
            // the selected pattern.
            RaisePropertyChanged(() => ActivateToolCommand);
            RaisePropertyChanged(() => ToggleToolGroupCommand);
            RaisePropertyChanged(() => ActivateLastCommand);
            RaisePropertyChanged(() => ToggleScalerToolGroupCommand);
        }
        #endregion
    }
}
