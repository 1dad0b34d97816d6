/*
 * Base for interactive tools that place a template control on the selected pattern. The
 * constructor hides the pattern's reference-pattern render description and fixes a translation
 * from the pattern location. Cleanup makes that description visible again, removes any creation
 * visual and resets the state. Input arrives through profiles whose ids GetAction maps to virtual
 * handlers that subclasses override. The back action steps the ToolState from Subsequent to
 * Initial to None, and from None it cancels the creation through the editor. Accept and Cancel
 * both finish through Editor.FinishControlCreation.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.Rendering.Extensions;
using GalaSoft.MvvmLight.CommandWpf;
using Plugin.Templates.UI.Presentation;
using Plugin.Templates.UI.Presentation.Editor;
using Plugin.Templates.UI.TemplateEditing;
using Plugin.Templates.UI.Tools.Properties;
using Plugin.Templates.UI.Tools.Properties.Adjusters.Radius;
using Templates.Engine.Controls;
using Templates.Engine.Controls.Adjusters;
using Templates.Engine.Controls.Constraints;
using Templates.Engine.Controls.Enhancers;
using Templates.Engine.Controls.Expanders;
using Templates.Engine.Controls.Extenders;
using Templates.Engine.Controls.Modifiers;

namespace Plugin.Templates.UI.Tools.Creation
{
    internal abstract class ControlCreationTool : ProfileTool
    {
        #region Constants

        private const string MouseMoveId = "Move";
        private const string MouseClickId = "Click";
        private const string BackId = "Escape";

        /// <summary>
        /// Brush looks up ElementType here by exact Type, so a subclass must report one of these
        /// keys exactly; a derived type that is not listed throws KeyNotFoundException on the first
        /// use of Brush.
        /// </summary>
        private static readonly Dictionary<Type, TemplateBrush> TypeBrushes = new Dictionary<Type, TemplateBrush>
        {
            { typeof(DirectionalConstraint), TemplateBrush.DirectionalConstraint },
            { typeof(AngleConstraint), TemplateBrush.AngleConstraint },
            { typeof(Adjuster), TemplateBrush.Adjuster },
            { typeof(Expander), TemplateBrush.Expander },
            { typeof(Extender), TemplateBrush.Extender },
            { typeof(Enhancer), TemplateBrush.Enhancer },
            { typeof(Modifier), TemplateBrush.Modifier }
        };
        #endregion

        #region Fields

        /// <summary>
        /// Render descriptions that subclasses add for the control being drawn;
        /// CleanupCreationVisual removes them from the canvas when the field is set.
        /// </summary>
        protected RenderDescriptions CreationVisual;
        private ToolState _state;
        private RelayCommand _acceptCommand;
        private ToolPanelView _view;
        /// <summary>
        /// Cached brush index; null until Brush is first read.
        /// </summary>
        private int? _brush;

        #endregion

        #region Properties

        public abstract bool CanBeCreatedWithoutSelection { get; }
        protected abstract ControlProperties ControlProperties { get; }

        public abstract Type ElementType { get; }

        protected abstract ControlPositionerType ControlType { get; }

        /// <summary>
        /// Built once on first access; CanAccept returns true unless a subclass overrides it, so
        /// the command is enabled by default.
        /// </summary>
        public RelayCommand AcceptCommand => _acceptCommand ?? (_acceptCommand = new RelayCommand(Accept, CanAccept));

        /// <summary>
        /// The panel view is created once and binds to the tool itself.
        /// </summary>
        public override object View => _view ?? (_view = new ToolPanelView { DataContext = this });

        public sealed override string ImageName => ControlProperties.ImageName;

        #endregion

        #region Constructors

        protected ControlCreationTool(IEditor editor)
            : base(editor)
        {
            _state = ToolState.None;

            var location = SelectedPattern.Pattern.Location;
            // Computed once here and exposed as a get-only property, so it keeps the pattern
            // location as it was when the tool was constructed.
            PatternLocationTransform = SharpDX.Matrix3x2.Translation(location.ToVector2());
            // Ensure reference pattern is hidden
            SelectedPattern.NamedRenderDescriptions[PatternElement.ReferencePattern].IsVisible = false;
        }
        #endregion

        #region Methods

        #region Accept/Cancel

        public void Cancel()
        {
            // cancel: true asks the editor to end creation and discard the control; Accept passes
            // false.
            Editor.FinishControlCreation(cancel: true);
        }

        public void Accept()
        {
            Editor.FinishControlCreation(cancel: false);
        }

        protected virtual bool CanAccept()
        {
            return true;
        }

        #endregion

        #region Generic

        public abstract Control GetControl();

        protected abstract double GetControlValue();

        protected abstract void ChangeStateVisuals(ToolState newState);

        #endregion

        #endregion

        protected override IEnumerable<Profile> GetProfiles()
        {
            // Click requires the first button state Pressed and the second Released; the move
            // profile requires both Released, so a move with a button held does not reach
            // HandleMouseMove.
            yield return new MouseProfile(MouseClickId, MouseEvent.MouseDown, MouseButtonState.Pressed, MouseButtonState.Released);
            yield return new MouseProfile(MouseMoveId, MouseEvent.MouseMove, MouseButtonState.Released, MouseButtonState.Released);
            // The Escape key and a mouse-down with the reverse button pattern share BackId, so
            // both go to HandleBack.
            yield return new KeyProfile(BackId, Key.Escape, KeyState.Down, false);
            yield return new MouseProfile(BackId, MouseEvent.MouseDown, MouseButtonState.Released, MouseButtonState.Pressed);
        }

        protected override Action<ProfileData> GetAction(string id)
        {
            // Every id yielded by GetProfiles has a case here; any other id throws.
            switch (id)
            {
                case MouseClickId:
                    return HandleMouseDown;
                case MouseMoveId:
                    return HandleMouseMove;
                case BackId:
                    return HandleBack;
                default:
                    throw new InvalidOperationException($"No action for input id: {id}");
            }
        }

        /// <summary>
        /// Gets the current state of the controller
        /// </summary>
        protected virtual ToolState State
        {
            get => _state;
            set => _state = value;
        }

        public string PatternName => SelectedPattern.Pattern.Name;

        /// <summary>
        /// The first read resolves ElementType to a TemplateBrush and then to the editor's control
        /// brush index, then caches it in _brush.
        /// </summary>
        protected virtual int Brush => _brush ?? (_brush = Editor.Brushes.Controls[TypeBrushes[ElementType]]).Value;

        #region Input Handlers

        protected virtual void HandleMouseDown(ProfileData data)
        {
        }

        protected virtual void HandleMouseMove(ProfileData data)
        {
        }

        protected virtual void ModifyVisual()
        {

        }

        /// <summary>
        /// Each back action undoes one step. Example: in Subsequent it goes to Initial, a second
        /// press clears the creation visual and goes to None, and a third press cancels the tool.
        /// </summary>
        protected virtual void HandleBack(ProfileData data)
        {
            switch (State)
            {
                case ToolState.None:
                    Cancel();
                    break;
                case ToolState.Initial:
                    // Leaving Initial also removes the creation visual, so nothing drawn for the
                    // control stays on the canvas once the state is None.
                    SetViewCursor(InitialStateCursor);
                    CleanupCreationVisual();
                    ChangeStateVisuals(ToolState.None);
                    State = ToolState.None;
                    break;
                case ToolState.Subsequent:
                    SetViewCursor(SubsequentStateCursor);
                    ChangeStateVisuals(ToolState.Initial);
                    State = ToolState.Initial;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // Renders once after any branch, including after Cancel.
            Canvas.Render();
        }

        #endregion

        public override void Cleanup()
        {
            // Order: properties clean up first, then the reference pattern hidden in the
            // constructor is shown again, the creation visual is removed and the state is reset,
            // all before the base cleanup.
            ControlProperties.Cleanup();
            SelectedPattern.NamedRenderDescriptions[PatternElement.ReferencePattern].IsVisible = true;
            CleanupCreationVisual();
            State = ToolState.None;

            base.Cleanup();
        }

        protected void CleanupCreationVisual()
        {
            if (CreationVisual != null)
            {
                Canvas.RemoveRenderDescriptions(CreationVisual);
            }
        }


        protected SharpDX.Matrix3x2 PatternLocationTransform { get; }

        protected Point2d TrackedPoint { get; set; }
    }
}
