/*
 * Tool that adds and removes tangent guides at geometry handles, using an offset the user edits in
 * a side panel. It sets up the same selection behaviors, handle mode and Track/AddRemove flow as
 * the normal guide tool. The difference is that it adds guides through AddTangentGuide with the
 * offset. The offset is loaded from the stored ToolSettings when the tool is created. In Cleanup
 * it is written back when OffsetUpdate is on, and the settings are then saved.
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
using Quaneren.Presentation.Core.VisualModel;
using Quaneren.Presentation.Core.VisualModel.Handles;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Guides.TangentGuide
{
    [Obfuscation(Exclude = true)]
    public sealed class Tool : ContentTool
    {
        public Tool(IToolHost host, Branch branch) : base(host, branch)
        {
            var capabilities = new VisualInstance(host.StickyInterval);
            _handleInstance = new HandleInstance(host.StickyInterval);

            InitializeBehavior(new Behaviors.Select(host, capabilities, _handleInstance));
            InitializeBehavior(new SelectAll(host));
            InitializeBehavior(new DeselectAll(host));
            InitializeBehavior(new Multiselect(host, capabilities));
            InitializeBehavior(new MarqueeSelect(host, capabilities, _handleInstance));
            InitializeBehavior(new Behaviors.Remove(host));

            ConfigureHandles(true);

            // When no ToolSettings are stored, _offset keeps its field default of 0.
            ToolSettings toolSettings = host.EditingSource.SettingsSource.PatternEditorSettings.GetSettings<ToolSettings>();

            if (toolSettings != null)
            {
                _offset = toolSettings.Offset;
            }
        }

        public override string Name { get { return Quaneren.Presentation.Core.Properties.Resources.TangentGuideTool; } }
        public override string Description { get { return Quaneren.Presentation.Core.Properties.Resources.TangentGuideToolDescription; } }
        /// <summary>
        /// Created on first access; its DataContext is this tool, so the panel can bind to Offset.
        /// </summary>
        public override object View { get { return _view ?? (_view = new ToolPanelView { DataContext = this }); } }
        public override string ImageName { get { return "GuideTangent"; } }

        public override void Cleanup()
        {
            // The settings are saved whenever they exist, but Offset is copied into them only when
            // OffsetUpdate is true; otherwise the stored offset stays as it was loaded.
            ToolSettings toolSettings = Host.EditingSource.SettingsSource.PatternEditorSettings.GetSettings<ToolSettings>();

            if (toolSettings != null)
            {
                if (toolSettings.OffsetUpdate)
                {
                    toolSettings.Offset = Offset;
                }

                Host.EditingSource.SettingsSource.Save();
            }

            base.Cleanup();
            ConfigureHandles(false);
            Host.SetViewCursor(string.Empty);
        }

        /// <summary>
        /// Same handle switching as the normal guide tool: true clears cursors and shows snapping
        /// handles, and false restores cursors and hides them.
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

        protected override bool CanAccept()
        {
            return false;
        }

        /// <summary>
        /// Hit test in view units, with a radius of half the handle width plus
        /// GeometryHandle.Tolerance around each selected handle.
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

            if (Host.Guides.ExistsNear(point))
            {
                Host.SetViewCursor("Resources/Cursors/RemoveTangentGuide.cur");

                return;
            }

            Host.SetViewCursor(IsNearHandle(point) ? 
                "Resources/Cursors/AddTangentGuide.cur" : 
                "Resources/Cursors/AddRemoveTangentGuide.cur");
        }

        /// <summary>
        /// Same removal order as the normal guide: guide at the clicked point, then guide at the
        /// selected handle, otherwise add a new one.
        /// </summary>
        private void AddRemove(ProfileData data)
        {
            Point releasedPoint = Host.ClickedPoint;
            // The offset is read before any removal, as a non-negative value with tiny magnitudes
            // snapped to zero.
            double offset = GetOffset();

            if (Host.Guides.TryRemoveAt(releasedPoint))
            {
                Host.SetViewCursor("Resources/Cursors/AddTangentGuide.cur");

                return;
            }

            if (_handleInstance.Handle == null)
            {
                return;
            }

            Point viewPoint = Host.CanvasManager.GetViewPosition(_handleInstance.Handle.Point);

            if (Host.Guides.TryRemoveAt(viewPoint))
            {
                Host.SetViewCursor("Resources/Cursors/AddTangentGuide.cur");

                return;
            }

            // The new guide receives the handle itself, not just its point, together with the
            // offset.
            Host.Guides.AddTangentGuide(_handleInstance.Handle, offset);

            // Converts the handle hit radius from view units to canvas units. If half the width
            // plus the tolerance is 6 and ZoomFactor is 2, minOffset is 3.
            double minOffset = (GeometryHandle.DefaultSize.Width / 2.0 + GeometryHandle.Tolerance) / Host.CanvasManager.ZoomFactor;

            // An offset within that radius counts as lying on the handle, so the cursor switches
            // to removal. A larger offset leaves the cursor unchanged.
            if (Math.Abs(offset) <= minOffset)
            {
                Host.SetViewCursor("Resources/Cursors/RemoveTangentGuide.cur");
            }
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

        public override IEnumerable<string> ActionIds
        {
            get
            {
                yield return TrackId;
                yield return AddRemoveId;
            }
        }

        /// <summary>
        /// Returns the magnitude of _offset and treats anything below 0.001 as 0. For example, -2.5
        /// gives 2.5 and 0.0004 gives 0, so the sign of the stored value has no effect on added
        /// guides.
        /// </summary>
        private double GetOffset()
        {
            double absOffset = Math.Abs(_offset);

            if (Math.Abs(absOffset) < 0.001)
            {
                return 0.0;
            }

            return absOffset;
        }

        /// <summary>
        /// Bound from the tool panel; the setter assigns through the base Set helper, keyed by this
        /// property.
        /// </summary>
        public double Offset
        {
            get { return _offset; }
            set { Set(() => Offset, ref _offset, value); }
        }

        public static readonly string TrackId = nameof(Track);
        /// <summary>
        /// Uses the same "Select" action id as the normal guide tool.
        /// </summary>
        public static readonly string AddRemoveId = "Select";
        private ToolPanelView _view;
        private readonly HandleInstance _handleInstance;
        private double _offset;
    }
}
