/*
 * Moves the selected pattern entities by a fixed X/Y offset typed into a panel. The constructor
 * wires up the selection behaviors and loads the last offsets from the pattern editor settings.
 * Changing an offset refreshes the accept command and the preview, which draws translated clones
 * only while ShowPreviewCommand has switched previewing on. Accept replaces each selected entity
 * with a translated clone inside one undo group and then queues closing the tool. Cleanup writes
 * the offsets back when OffsetUpdate is set.
 */
using System;
using System.Linq;
using System.Reflection;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.Properties;
using Quaneren.Presentation.Core.PatternEditing.Tools.Behaviors;
using Quaneren.Presentation.Core.PatternEditing.DataSources;
using GalaSoft.MvvmLight.CommandWpf;


namespace Quaneren.Presentation.Core.PatternEditing.Tools.Actions.Move
{
    [Obfuscation(Exclude = true)]
    public sealed class Tool : ContentTool
    {
        #region Private Data Members

        private bool _isPreviewing;
        private ToolPanelView _view;
        private RelayCommand _showPreviewCommand, _hidePreviewCommand;

        /// <summary>
        /// Non-zero starting values make CanAccept true before any edit; stored settings replace
        /// them in the constructor.
        /// </summary>
        private double _xOffset = 1.0;
        private double _yOffset = 1.0;

        #endregion

        #region Constructors

        public Tool(IToolHost host, Inputs.Branch branch)
            : base(host, branch)
        {
            // Select and MarqueeSelect share the visual and handle instances, and the other
            // selection behaviors share the visual; each is built with the host's sticky interval.
            var visual = new VisualInstance(host.StickyInterval);
            var handle = new HandleInstance(host.StickyInterval);

            InitializeBehavior(new Select(host, visual, handle));
            InitializeBehavior(new SelectAll(host));
            // These behaviors call OnSelectedChanged, which closes the tool once the selection is
            // empty.
            InitializeBehavior(new Multiselect(host, visual, OnSelectedChanged));
            InitializeBehavior(new SelectLinked(host, visual, OnSelectedChanged));

            InitializeBehavior(new MarqueeSelect(host, visual, handle, OnSelectedChanged));

            InitializeBehavior(new DeselectAll(host, () => OnCloseRequested(new CloseToolEventArgs())));

            var settings = host.EditingSource.SettingsSource.PatternEditorSettings.GetSettings<ToolSettings>();
            // With no stored settings, both offsets keep their 1.0 defaults.
            if (settings == null)
                return;

            _xOffset = settings.OffsetX;
            _yOffset = settings.OffsetY;
        }

        #endregion

        #region Overridable Members

        public override string Name => Resources.MoveTool;

        public override string Description => Resources.MoveToolDescription;

        public override object View => _view ?? (_view = new ToolPanelView {DataContext = this});

        public override string ImageName => @"IncrementalMove";

        public override void Cleanup()
        {
            var settings = Host.EditingSource.SettingsSource.PatternEditorSettings.GetSettings<ToolSettings>();
            if (settings != null)
            {
                // The offsets are copied back only when OffsetUpdate is true, but the settings
                // source is saved whenever settings exist.
                if (settings.OffsetUpdate)
                {
                    settings.OffsetX = XOffset;
                    settings.OffsetY = YOffset;
                }

                Host.EditingSource.SettingsSource.Save();
            }

            base.Cleanup();
        }

        #endregion

        #region Event Handling

        private void OnSelectedChanged()
        {
            if (!Host.Visuals.SelectedInteractable.Any())
                OnCloseRequested(new CloseToolEventArgs(true));
        }

        #endregion

        #region Tool Action Overrides

        public override void Cancel(Inputs.ProfileData data)
        {
            Host.PatternManager.Cancel();
            Host.DeselectAll();
            Host.FocusView();
            OnCloseRequested(new CloseToolEventArgs());
        }

        #endregion

        #region Preview Entities

        /// <summary>
        /// Treats both offsets below 1e-5 in magnitude as no move and returns null. For example,
        /// 0.000001 and -0.000002 give null, while 0 and 0.5 give (0, 0.5).
        /// </summary>
        private Point2d? GetOffset()
        {
            return Math.Abs(_xOffset) < 1e-5 && Math.Abs(_yOffset) < 1e-5
                ? (Point2d?)null
                : new Point2d(_xOffset, _yOffset);
        }

        /// <summary>
        /// Takes an object state so that it can serve as the replacement callback for
        /// PatternManager.Replace. It translates a clone by the point, not the visual's own entity.
        /// </summary>
        private static Entity GetTranslatedEntity(object state)
        {
            var source = (PointSource)state;
            var result = source.Visual.Entity.Clone();
            var matrix = new Transform2d();

            matrix.Translate(source.Point);
            result.Transform(matrix);
            return result;
        }

        #endregion

        #region Core Tool Overrides

        protected override void Preview()
        {
            base.Preview();

            // Nothing is drawn while previewing is off or the offset counts as zero.
            if (!_isPreviewing)
                return;

            var offset = GetOffset();
            if (!offset.HasValue)
                return;

            var entities = Host.Visuals.SelectedInteractable
                .Select(v => GetTranslatedEntity(new PointSource(v, offset.Value)))
                .ToArray();

            foreach (var entity in entities)
                AddPreviewEntity(entity);
        }

        protected override void Accept()
        {
            base.Accept();

            var offset = GetOffset();
            if (!offset.HasValue)
                return;

            // ToArray snapshots the selection before any Replace call, so the loop works on a
            // fixed list.
            var states = Host.Visuals.SelectedInteractable
                .Select(v => new PointSource(v, offset.Value))
                .ToArray();

            // Every replacement runs between Record and Stop, so all of them fall under one undo
            // entry with the moved-elements header.
            Host.UndoRedo.Record(PreviewVisuals);

            foreach (var state in states)
                Host.PatternManager.Replace(state.Visual.Entity, state, GetTranslatedEntity, AddToHost);

            Host.UndoRedo.Stop(Resources.MovedElementsUndoHeader);
            // BeginInvoke queues the close, so it runs only after Accept has returned.
            Host.Dispatcher.BeginInvoke(new System.Action<CloseToolEventArgs>(OnCloseRequested),
                new CloseToolEventArgs(true));
        }

        protected override bool CanAccept()
        {
            return GetOffset().HasValue;
        }

        #endregion

        #region Data Bindings

        public double XOffset
        {
            get => _xOffset;
            set
            {
                // A zero offset disables Accept, so the command re-queries CanAccept before the
                // preview is redrawn.
                Set(() => XOffset, ref _xOffset, value);
                AcceptCommand.RaiseCanExecuteChanged();
                Preview();
            }
        }

        public double YOffset
        {
            get => _yOffset;
            set
            {
                Set(() => YOffset, ref _yOffset, value);
                AcceptCommand.RaiseCanExecuteChanged();
                Preview();
            }
        }

        private void ShowPreview()
        {
            _isPreviewing = true;
            Preview();
        }

        public RelayCommand ShowPreviewCommand => _showPreviewCommand ??
                                                  (_showPreviewCommand = new RelayCommand(ShowPreview));

        private void HidePreview()
        {
            // Previews are cleared before the flag goes off, so later Preview calls add nothing.
            ClearPreview();
            _isPreviewing = false;
        }

        public RelayCommand HidePreviewCommand => _hidePreviewCommand ??
                                                  (_hidePreviewCommand = new RelayCommand(HidePreview));

        #endregion
    }
}
