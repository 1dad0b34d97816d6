/*
 * Base for tools whose input comes from profiles. Each tool owns an InputEventManager attached to
 * the editor's view and canvas and registers profiles, each mapped by id to an action from
 * GetAction. Profiles come from the given Branch when there is one, otherwise from the subclass's
 * GetProfiles. Cleanup clears them again.
 */
using Quaneren.CadShotVision.Presentation;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using System;
using System.Collections.Generic;
using Quaneren.Presentation.Core.Rendering.Elements;

namespace Quaneren.CadShotVision.Tools
{
    public abstract class ProfileTool : EditorTool
    {
        protected const string MouseDownId = "MouseDown";

        protected const string MouseMoveId = "MouseMove";

        protected const string MouseDownMoveId = "MouseDownMove";

        protected const string MouseUpId = "MouseUp";

        protected const string BackId = "Escape";
        private readonly Branch _branch;

        private readonly InputEventManager _inputEventManager = new InputEventManager();

        protected ProfileTool(ICadShotEditor editor, Branch branch)
            : base(editor)
        {
            _branch = branch;

            // Each tool instance gets its own manager, so its profiles live and die with the tool.
            _inputEventManager.Initialize(Editor.View, Editor.Canvas, null);

            // This runs inside the base constructor, so GetProfiles and GetAction overrides
            // execute before any derived constructor body and cannot rely on fields set there.
            InitializeProfiles();
        }

        protected abstract IEnumerable<Profile> GetProfiles();

        protected abstract Action<ProfileData> GetAction(string id);

        private void InitializeProfiles()
        {
            if (_branch == null)
            {
                foreach (Profile profile in GetProfiles())
                {
                    _inputEventManager.ProfileManager.AddProfile(profile, GetAction(profile.ID));
                }

                return;
            }

            // With a branch, GetProfiles is never called, yet every branch profile's id still
            // needs an action from GetAction.
            foreach (Profile profile in _branch.Profiles)
            {
                _inputEventManager.ProfileManager.AddProfile(profile, GetAction(profile.ID));
            }
        }
        public override void Cleanup()
        {
            _inputEventManager.ProfileManager.Clear();

            base.Cleanup();
        }
    }
}
