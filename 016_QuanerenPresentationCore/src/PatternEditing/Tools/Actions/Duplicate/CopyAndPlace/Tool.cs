/*
 * Copies the selected interactable visuals and places the copies at a picked canvas position. A
 * CopyLocation mouse press builds a preview: the target is the tracked canvas position, the source
 * is the center of the selection's combined bounds, and each selected entity is previewed moved by
 * the difference between the two. Return or the second mouse profile confirms through Accept,
 * which adds the moved copies through the pattern manager as one undo step, then queues a
 * selection refresh and a close request. Cancel cancels pattern-manager work, clears the selection
 * and closes the tool with false.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Core.PatternEditing.DataSources;
using Quaneren.Presentation.Core.Properties;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Actions.Duplicate.CopyAndPlace
{
    [System.Reflection.Obfuscation(Exclude = true)]
    public sealed class Tool : ContentTool
    {
        private ToolPanelView _view;
        /// <summary>
        /// Set by ShowPreview only when something is selected, and cleared at the end of Accept.
        /// CanAccept, Accept and ConfirmAction all check it, so nothing is confirmed before a
        /// preview exists.
        /// </summary>
        private bool _isPreviewing;
        /// <summary>
        /// _newLocation is the target point and _currentLocation is the center of the selection's
        /// bounds. ShowPreview sets both, and only their difference, from GetDelta, is used.
        /// </summary>
        private Point2d _newLocation;
        private Point2d _currentLocation;

        public static readonly string CopyLocationId = "Copy Location";
        public static readonly string ConfirmLocationId = "Confirm Location";
        public static readonly string ConfirmLocationWithMouseId = "Confirm Location With Mouse";

        public Tool(IToolHost host, Branch branch)
          : base(host, branch)
        {
            _isPreviewing = false;
            _newLocation = Point2d.Zero;
            _currentLocation = Point2d.Zero;
        }

        public override string Name => Quaneren.Presentation.Core.Properties.Resources.CopyAndPlaceTool;

        public override string Description => Quaneren.Presentation.Core.Properties.Resources.CopyAndPlaceToolDescription;

        public override object View => _view ?? (_view = new ToolPanelView { DataContext = this });

        public override string ImageName => "DuplicatePlace";

        protected override bool CanAccept() => _isPreviewing;

        protected override void Accept()
        {
            if (!_isPreviewing)
            {
                return;
            }

            base.Accept();

            // The delta is computed once here. ToArray builds the sources before DeselectAll,
            // while the selection still holds the visuals. Example: a bounds center of (10, 5) and
            // a target of (30, 20) give a delta of (20, 15), and each copy moves by that amount.
            var delta = GetDelta();
            var sources = Host.Visuals.SelectedInteractable.Select(v => new PointSource(v, delta)).ToArray();
            if (sources.Any())
            {
                Host.DeselectAll();
            }

            // Record and Stop bracket the loop, so all copies added here form one undo step under
            // the CopyAndPlace header.
            Host.UndoRedo.Record(this.PreviewVisuals);
            foreach (object state in sources)
            {
                Host.PatternManager.Add(state, MakeOffsetEntity, this.AddToHost, true);
            }

            Host.UndoRedo.Stop(Resources.CopyAndPlaceUndoHeader);

            // BeginInvoke queues both calls on the dispatcher instead of running them now, so the
            // selection refresh and the close request (with true) run after Accept returns.
            Host.Dispatcher.BeginInvoke(new System.Action(Host.OnSelectedChanged));
            Host.Dispatcher.BeginInvoke(new System.Action<CloseToolEventArgs>(OnCloseRequested), new CloseToolEventArgs(true));

            _isPreviewing = false;
        }

        private void ShowPreview(ProfileData data)
        {
            if (!Host.Visuals.SelectedInteractable.Any())
            {
                return;
            }

            this.Preview();
            _isPreviewing = true;

            _newLocation = Host.CanvasManager.GetPosition(Host.TrackedPosition);

            List<Entity> selectedEntities = Host.Visuals.SelectedInteractable.Select(v => v.Entity).ToList();

            RectangleBuilder builder = new RectangleBuilder();
            builder.Include(selectedEntities);
            _currentLocation = builder.GetBounds().Center;

            foreach (Entity entity in selectedEntities)
            {
                // Every entity gets the same delta. Both points must be set above before this
                // loop, or the offset would come from stale values.
                this.AddPreviewEntity(MakeOffsetEntity(entity, GetDelta()));
            }
        }

        private void ConfirmAction(object state)
        {
            if (_isPreviewing)
            {
                Accept();
            }
        }

        protected override void AddToHost(object state, Entity entity)
        {
            if (entity is null)
            {
                return;
            }

            Host.AddVisual(entity, true, true);
        }

        private static Entity MakeOffsetEntity(object state)
        {
            // Factory callback for PatternManager.Add. The state must be a PointSource, as Accept
            // creates, or the cast throws; its Point is passed on as the offset.
            PointSource source = (PointSource)state;
            return MakeOffsetEntity(source.Visual.Entity, source.Point);
        }

        private static Entity MakeOffsetEntity(Entity entity, Point2d offset)
        {
            // The transform is applied to the result of Copy, not to the entity passed in.
            Entity newEntity = entity.Copy();

            Transform2d transform = new Transform2d();
            transform.Translate(offset);

            newEntity.Transform(transform);

            return newEntity;
        }

        private Point2d GetDelta() => new Point2d(_newLocation.X - _currentLocation.X, _newLocation.Y - _currentLocation.Y);

        #region Cancel
        public override void Cancel(ProfileData data)
        {
            Host.PatternManager.Cancel();
            Host.DeselectAll();
            Host.FocusView();

            this.OnCloseRequested(new CloseToolEventArgs(false));
        }
        #endregion

        #region Actions
        public override IEnumerable<Profile> GetProfiles(string id)
        {
            if (id == CopyLocationId)
            {
                // CopyLocation and ConfirmLocationWithMouse are both mouse-down profiles that
                // differ only in the order of their two button states. An unknown id yields no
                // profile.
                yield return new MouseProfile(CopyLocationId, MouseEvent.MouseDown, MouseButtonState.Pressed, MouseButtonState.Released);
            }

            if (id == ConfirmLocationId)
            {
                yield return new KeyProfile(ConfirmLocationId, Key.Return, KeyState.Down, false);
            }

            if (id == ConfirmLocationWithMouseId)
            {
                yield return new MouseProfile(ConfirmLocationWithMouseId, MouseEvent.MouseDown, MouseButtonState.Released, MouseButtonState.Pressed);
            }
        }

        public override IEnumerable<string> ActionIds
        {
            get
            {
                yield return CopyLocationId;
                yield return ConfirmLocationId;
                yield return ConfirmLocationWithMouseId;

                foreach (string id in base.ActionIds)
                {
                    yield return id;
                }
            }
        }

        /// <summary>
        /// ConfirmAction takes object, which still converts to Action&lt;ProfileData&gt;. Ids not
        /// handled here fall through to the base tool.
        /// </summary>
        public override System.Action<ProfileData> GetAction(string id) => id == CopyLocationId ? new System.Action<ProfileData>(this.ShowPreview) :
                                                                            id == ConfirmLocationId ? new System.Action<ProfileData>(this.ConfirmAction) :
                                                                            id == ConfirmLocationWithMouseId ? new System.Action<ProfileData>(this.ConfirmAction) :
                                                                             base.GetAction(id);
        #endregion
    }
}
