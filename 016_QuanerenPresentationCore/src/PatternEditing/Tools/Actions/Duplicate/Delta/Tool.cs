/*
 * Provides the duplicate-by-offset tool, which copies the selected entities a set number of times,
 * each copy moved by a multiple of one X/Y offset. The constructor sets up selection behaviors and
 * reads the last-used values from the editor settings. Changing the offset or the count refreshes
 * the on-screen preview, but only after the preview command has turned previewing on. Accept adds
 * the copies to the pattern as one undo step, moves the selection to the new entities and then
 * closes the tool. Cleanup writes the current values back to the settings, for each value whose
 * update flag is set.
 */
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.PatternEditing.DataSources;
using Quaneren.Presentation.Core.PatternEditing.Tools.Behaviors;
using Quaneren.Presentation.Core.Properties;
using GalaSoft.MvvmLight.CommandWpf;
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Controls;
using Quaneren.Presentation.Core.VisualModel;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Actions.Duplicate.Delta
{
    [Obfuscation(Exclude = true)]
    public sealed class Tool : ContentTool
    {
        /// <summary>
        /// Every selection behavior shares one VisualInstance and one HandleInstance, both built
        /// from the host's sticky interval. If no stored settings exist, the fields keep their
        /// initializers: the offset stays (1.0, 1.0) and the copy count stays 0, so no copies are
        /// made until CopyCount is set.
        /// </summary>
        public Tool(IToolHost host, Branch branch) : base(host, branch)
        {
            var visualInstance = new VisualInstance(host.StickyInterval);
            var handleInstance = new HandleInstance(host.StickyInterval);

            InitializeBehavior(new Select(host, visualInstance, handleInstance));
            InitializeBehavior(new SelectAll(host));
            // OnSelectedChanged is passed here so that a selection change which leaves nothing
            // selected closes the tool.
            InitializeBehavior(new Multiselect(host, visualInstance, OnSelectedChanged));
            InitializeBehavior(new SelectLinked(host, visualInstance, OnSelectedChanged));
            InitializeBehavior(new MarqueeSelect(host, visualInstance, handleInstance, OnSelectedChanged));
            // Deselecting everything closes the tool with false, the same close argument that
            // Cancel uses.
            InitializeBehavior(new DeselectAll(host, () => OnCloseRequested(new CloseToolEventArgs(false))));

            var settings = host.EditingSource.SettingsSource.PatternEditorSettings.GetSettings<ToolSettings>();
            if (settings is null)
                return;

            _deltaX = settings.DeltaX;
            _deltaY = settings.DeltaY;
            _copyCount = settings.CopyCount;
        }

        public override string Name => Resources.DuplicateDeltaTool;

        public override string Description => Resources.DuplicateDeltaToolDescription;

        /// <summary>
        /// The view is created on first use and then reused. Its DataContext is the tool itself, so
        /// the panel binds directly to DeltaX, DeltaY, CopyCount and the preview commands.
        /// </summary>
        public override object View => _view ?? (_view = new ToolPanelView{DataContext = this});
        private ToolPanelView _view;

        public override string ImageName => "DuplicateDelta";


        //
        // Misc
        //

        public override void Cleanup()
        {
            // The current property values are stored only for the groups whose update flag is set.
            // The settings are saved whenever they exist, even if neither flag is set.
            var settings = Host.EditingSource.SettingsSource.PatternEditorSettings.GetSettings<ToolSettings>();
            if (settings != null)
            {
                if (settings.DeltaUpdate)
                {
                    settings.DeltaX = DeltaX;
                    settings.DeltaY = DeltaY;
                }

                if (settings.CopyCountUpdate)
                {
                    settings.CopyCount = CopyCount;
                }

                Host.EditingSource.SettingsSource.Save();
            }

            base.Cleanup();
        }

        private void OnSelectedChanged()
        {
            // The tool stays open while at least one interactable visual is still selected.
            if (Host.Visuals.SelectedInteractable.Any())
                return;

            OnCloseRequested(new CloseToolEventArgs(true));
        }

        public override void Cancel(ProfileData data)
        {
            // The pattern manager cancels before the selection is cleared and the view gets focus
            // back, and the close request comes last.
            Host.PatternManager.Cancel();
            Host.DeselectAll();
            Host.FocusView();
            OnCloseRequested(new CloseToolEventArgs(false));
        }

        /// <summary>
        /// Gets the delta offset.
        /// </summary>
        private Point2d? GetDelta()
        {
            // Both components must be under 0.001 in magnitude to count as no offset. For example,
            // (0.0005, 0) gives null, so CanAccept is false and Preview adds nothing, while
            // (0.0005, 0.002) gives a real offset.
            if (Math.Abs(DeltaX) < 0.001 && Math.Abs(DeltaY) < 0.001)
                return null;

            return new Point2d(DeltaX, DeltaY);
        }

        /// <summary>
        /// Makes a delta entity.
        /// </summary>
        private static Entity MakeDeltaEntity(object state)
        {
            // The state must be a PointSource, otherwise the cast throws.
            var pointSource = (PointSource)state;

            // The copy is moved, so the selected original stays where it is.
            var entity = pointSource.Visual.Entity.Copy();
            var transform = new Transform2d();
            transform.Translate(pointSource.Point);

            entity.Transform(transform);
            return entity;
        }

        protected override void Preview()
        {
            base.Preview();
            // Previewing stays off until ShowPreview sets the flag, so editing values before that
            // only runs the base Preview.
            if (!_isPreviewing)
                return;

            var deltas = GetDelta();
            if (deltas is null)
            {
                return;
            }

            // Copy i is offset by i times the delta. With a delta of (2, 3) and a count of 3, the
            // copies sit at (2,3), (4,6) and (6,9).
            for (var i = 1; i <= _copyCount; i++)
            {
                var multipleDeltas = new Point2d(deltas.Value.X * i, deltas.Value.Y * i);
                foreach (var entity in Host.Visuals.SelectedInteractable.Select(v => MakeDeltaEntity(new PointSource(v, multipleDeltas))).ToArray())
                {
                    AddPreviewEntity(entity);
                }
            }
        }

        protected override void Accept()
        {
            base.Accept();

            var deltas = GetDelta();
            if (deltas is null)
                return;

            // Recording starts before any entity is added and ends at the Stop call below, so the
            // whole duplication becomes one undo step under the DuplicateDelta header.
            Host.UndoRedo.Record(PreviewVisuals);

            // Create entities.
            var selectedInteractable = Host.Visuals.SelectedInteractable.ToList();
            var newEntities = new System.Collections.Generic.List<Entity>();
            for (int i = 1; i <= _copyCount; i++)
            {
                // The offsets are the same as in Preview, so the accepted copies end up where the
                // preview drew them.
                Point2d multipleDeltas = new Point2d(deltas.Value.X * i, deltas.Value.Y * i);
                newEntities.AddRange(selectedInteractable.Select((v) =>
                {
                    Entity entity = v.Entity.Copy();
                    Transform2d transform = new Transform2d();
                    transform.Translate(multipleDeltas);
                    entity.Transform(transform);

                    return entity;
                }));
            }

            // update: in with the new
            Host.EditingSource.EditablePattern.Entities.AddRange(newEntities);

            // Deselect all
            foreach (var visual in selectedInteractable)
                visual.IsSelected = false;

            foreach (var e in newEntities)
                Host.AddVisual(e, true, true);

            Host.UndoRedo.Stop(Resources.DuplicateDeltaUndoHeader);

            // Both calls are queued on the dispatcher, so they run after Accept returns: first the
            // selection change, then the close with true.
            Host.Dispatcher.BeginInvoke(new Action(Host.OnSelectedChanged));

            Host.Dispatcher.BeginInvoke(new Action<CloseToolEventArgs>(OnCloseRequested), new CloseToolEventArgs(true));
        }

        protected override bool CanAccept()
        {
            return GetDelta() != null;
        }

        public double DeltaX
        {
            get
            {
                return _deltaX;
            }

            set
            {
                // CanAccept depends on the offset, so the accept command's enabled state is
                // refreshed before the preview is redrawn.
                Set(() => DeltaX, ref _deltaX, value);
                AcceptCommand.RaiseCanExecuteChanged();
                Preview();
            }
        }
        private double _deltaX = 1.0;

        public double DeltaY
        {
            get
            {
                return _deltaY;
            }

            set
            {
                Set(() => DeltaY, ref _deltaY, value);
                AcceptCommand.RaiseCanExecuteChanged();
                Preview();
            }
        }
        private double _deltaY = 1.0;

        public int CopyCount
        {
            get
            {
                return _copyCount;
            }
            set
            {
                // Values below 1 are ignored without a change notification, so a bound field can
                // show a value that differs from the property.
                if (value < 1)
                    return;

                Set(() => CopyCount, ref _copyCount, value);
                Preview();
            }
        }

        /// <summary>
        /// This defaults to 0, unlike the deltas, so it stays 0 when the constructor finds no
        /// settings.
        /// </summary>
        private int _copyCount;

        // Preview
        private bool _isPreviewing;

        private void ShowPreview()
        {
            // The flag has to be set before Preview, which otherwise returns without drawing.
            _isPreviewing = true;
            Preview();
        }

        public RelayCommand ShowPreviewCommand
        {
            get { return _showPreviewCommand ?? (_showPreviewCommand = new RelayCommand(ShowPreview)); }
        }
        private RelayCommand _showPreviewCommand;

        private void HidePreview()
        {
            // The preview is cleared before the flag is turned off, so no preview entities remain.
            ClearPreview();
            _isPreviewing = false;
        }

        public RelayCommand HidePreviewCommand
        {
            get { return _hidePreviewCommand ?? (_hidePreviewCommand = new RelayCommand(HidePreview)); }
        }
        private RelayCommand _hidePreviewCommand;
    }
}
