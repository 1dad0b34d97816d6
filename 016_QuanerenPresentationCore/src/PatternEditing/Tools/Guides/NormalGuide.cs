/*
 * Tool that adds and removes normal guides at geometry handles on the pattern canvas. The
 * constructor sets up the selection and removal behaviors, which share one HandleInstance, and
 * puts every interactable handle into guide mode; Cleanup undoes this. Actions and their mouse
 * profiles are looked up by id. Track runs on mouse moves and only changes the cursor. AddRemove
 * runs on mouse down and either removes a guide or adds one at the selected handle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Core.PatternEditing.Tools.Behaviors;
using Quaneren.Presentation.Core.Properties;
using Quaneren.Presentation.Core.VisualModel;
using Quaneren.Presentation.Core.VisualModel.Handles;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Guides
{
    [Obfuscation(Exclude = true)]
    public sealed class NormalGuide : BehaviorTool
    {
        public NormalGuide(IToolHost host, Branch branch) : 
            base(host, branch)
        {
            // capabilities is shared by Select, Multiselect and MarqueeSelect. _handleInstance is
            // shared by Select and MarqueeSelect, and AddRemove later reads its Handle, so these
            // must stay the same instances.
            var capabilities = new VisualInstance(host.StickyInterval);
            _handleInstance = new HandleInstance(host.StickyInterval);

            InitializeBehavior(new Behaviors.Select(host, capabilities, _handleInstance));
            InitializeBehavior(new SelectAll(host));
            InitializeBehavior(new DeselectAll(host));
            InitializeBehavior(new Multiselect(host, capabilities));
            InitializeBehavior(new MarqueeSelect(host, capabilities, _handleInstance));
            InitializeBehavior(new Behaviors.Remove(host));

            ConfigureHandles(true);
        }

        /// <summary>
        /// With true, clears each handle's cursor and shows the snapping handles; with false,
        /// restores the cursors and hides them. Only the handles that exist at the time of the call
        /// are affected.
        /// </summary>
        private void ConfigureHandles(bool isConfigured)
        {
            foreach (var handle in Host.Visuals.Interactable.SelectMany(v => v.Handles))
            {
                if (isConfigured)
                {
                    handle.SetCursor(null);

                    if (handle is SnappingHandle)
                    {
                        handle.Show();
                    }

                    continue;
                }

                handle.RestoreCursor();

                if (handle is SnappingHandle)
                {
                    handle.Hide();
                }
            }
        }

        /// <summary>
        /// Hit test in view coordinates against each selected handle, with a radius of half the
        /// handle width plus GeometryHandle.Tolerance. For example, a width of 8 and a point 3
        /// units from the handle centre gives 3 ≤ 4 + Tolerance, which is true.
        /// </summary>
        private bool IsNearHandle(Point point)
        {
            return Host.Visuals.SelectedInteractable.SelectMany(v => v.Handles)
                .Select(h => new
                {
                    Position = Host.CanvasManager.GetViewPosition(h.Point),
                    Size = h.Size.Width / 2.0
                })
                .Any(a => (a.Position - point).Length <= a.Size + GeometryHandle.Tolerance);
        }

        private void Track(ProfileData data)
        {
            Point point = Host.TrackedPosition;

            // An existing guide under the pointer takes precedence, so the cursor offers removal
            // even when a handle is also near.
            if (Host.Guides.ExistsNear(point))
            {
                Host.SetViewCursor("Resources/Cursors/RemoveNormalGuide.cur");

                return;
            }

            Host.SetViewCursor(IsNearHandle(point) ? 
                "Resources/Cursors/AddNormalGuide.cur" : 
                "Resources/Cursors/AddRemoveNormalGuide.cur");
        }

        /// <summary>
        /// The order matters: a guide under the clicked point is removed first, then a guide at the
        /// selected handle, and only when neither exists is a new guide added.
        /// </summary>
        private void AddRemove(ProfileData data)
        {
            Point releasedPoint = Host.ClickedPoint;

            if (Host.Guides.TryRemoveAt(releasedPoint))
            {
                Host.SetViewCursor("Resources/Cursors/AddNormalGuide.cur");

                return;
            }

            // When _handleInstance holds no handle, there is nowhere to add a guide, so the click
            // does nothing.
            if (_handleInstance.Handle == null)
            {
                return;
            }

            // Guides are hit-tested in view coordinates, so the handle's canvas point is converted
            // before the second removal check.
            Point viewPoint = Host.CanvasManager.GetViewPosition(_handleInstance.Handle.Point);

            if (Host.Guides.TryRemoveAt(viewPoint))
            {
                Host.SetViewCursor("Resources/Cursors/AddNormalGuide.cur");

                return;
            }

            Host.Guides.AddNormalGuide(_handleInstance.Handle.Point);
            Host.SetViewCursor("Resources/Cursors/RemoveNormalGuide.cur");
        }

        public override Action<ProfileData> GetAction(string id)
        {
            if (id == TrackId)
            {
                return Track;
            }

            if (id == AddRemoveId)
            {
                return AddRemove;
            }

            return null;
        }

        public override IEnumerable<Profile> GetProfiles(string id)
        {
            if (id == TrackId)
            {
                yield return new MouseProfile(TrackId, MouseEvent.MouseMove, MouseButtonState.Released, MouseButtonState.Released);
            }

            if (id == AddRemoveId)
            {
                yield return new MouseProfile(AddRemoveId, MouseEvent.MouseDown, MouseButtonState.Pressed, MouseButtonState.Released);
            }
        }

        /// <summary>
        /// Restores the handle cursors and visibility after the base cleanup, then clears the tool
        /// cursor.
        /// </summary>
        public override void Cleanup()
        {
            base.Cleanup();
            ConfigureHandles(false);
            Host.SetViewCursor(string.Empty);
        }

        public override string Name { get { return Resources.NormalGuideTool; } }
        public override string Description { get { return Resources.NormalGuideToolDescription; } }

        public override IEnumerable<string> ActionIds
        {
            get
            {
                yield return TrackId;
                yield return AddRemoveId;
            }
        }

        public static readonly string TrackId = nameof(Track);
        /// <summary>
        /// The add/remove action is registered under the id "Select"; profiles and actions are
        /// matched on this string.
        /// </summary>
        public static readonly string AddRemoveId = "Select";
        private readonly HandleInstance _handleInstance;
    }
}
