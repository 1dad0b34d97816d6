/*
 * Lets the user pick an existing group on the canvas by hovering and clicking. On each mouse move,
 * the GroupSelector highlights the group under the tracked point. Its only valid points are
 * template points that belong to some group in the selected pattern. A click while a group is
 * highlighted passes that group to the editor's SelectGroup. Escape, or the second mouse profile
 * that shares its id, stops group selection. Cleanup re-renders the canvas only when the selector
 * reports that it changed something.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Core.Rendering.Extensions;
using GalaSoft.MvvmLight.CommandWpf;
using Plugin.Templates.UI.Properties;
using Plugin.Templates.UI.Presentation.Visuals;
using Plugin.Templates.UI.Presentation.Visuals.Selectors;
using Plugin.Templates.UI.TemplateEditing;
using Plugin.Templates.UI.Tools.Groups.Properties;
using Templates.Engine;

namespace Plugin.Templates.UI.Tools.Groups.Selecting
{
    public sealed class Tool : ProfileTool
    {
        #region Constants

        private const string MouseMoveId = "Move";
        private const string MouseClickId = "Click";
        private const string CancelId = "Escape";

        #endregion
        #region Fields

        private readonly GroupSelector _selector;

        #endregion
        #region Constructor

        public Tool(IEditor editor) : base(editor)
        {
            SetViewCursor(InitialStateCursor);
            _selector = new GroupSelector(editor, IsPointValid);
            // Visual states are switched on for ToolState.None, the same state that mouse moves
            // pass when activating a visual.
            _selector.ToggleVisualStates(ToolState.None, true);
        }

        #endregion
        #region Overrides

        public override object View => null;
        public override string Name => null;
        public override string ImageName => null;
        protected override Cursor InitialStateCursor => Cursors.Cross;

        private void HandleMouseMove(ProfileData data)
        {
            _selector.TryActivateVisual(Editor.InputEventManager.TrackedPoint.ToVector2(), ToolState.None);
        }

        private void HandleMouseDown(ProfileData data)
        {
            // A click with no highlighted group is ignored, so the tool stays active.
            if (_selector.ActiveGroup == null) return;
            Editor.SelectGroup(_selector.ActiveGroup);
        }

        private void HandleCancel(ProfileData data)
        {
            Editor.StopSelectingGroup();
        }

        protected override IEnumerable<Profile> GetProfiles()
        {
            yield return new MouseProfile(MouseClickId, MouseEvent.MouseDown, MouseButtonState.Pressed,
                MouseButtonState.Released);

            yield return new MouseProfile(MouseMoveId, MouseEvent.MouseMove, MouseButtonState.Released,
                MouseButtonState.Released);

            yield return new KeyProfile(CancelId, Key.Escape, KeyState.Down, false);

            // This profile reuses the cancel id, so GetAction maps both it and the Escape key to
            // HandleCancel.
            yield return new MouseProfile(CancelId, MouseEvent.MouseDown, MouseButtonState.Released,
                MouseButtonState.Pressed);
        }

        protected override Action<ProfileData> GetAction(string id)
        {
            switch (id)
            {
                case MouseClickId:
                    return HandleMouseDown;
                case MouseMoveId:
                    return HandleMouseMove;
                case CancelId:
                    return HandleCancel;
                default:
                    // Every id yielded by GetProfiles has a case here. A new profile needs a
                    // matching case, or this throws when its action is requested.
                    throw new InvalidOperationException($"No action for input id: {id}");
            }
        }

        private bool IsPointValid(TemplatePoint point, ToolState state)
        {
            // The tool state is ignored; only whether the point's id lies in some group of the
            // selected pattern counts.
            return SelectedPattern.Pattern.Groups.GroupContainsPoint(point.Id);
        }
        public override void Cleanup()
        {
            if (_selector.Cleanup())
            {
                Canvas.Render();
            }
            base.Cleanup();
        }

        #endregion
    }
}
