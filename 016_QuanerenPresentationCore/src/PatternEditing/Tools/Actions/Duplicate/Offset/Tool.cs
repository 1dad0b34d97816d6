/*
 * Duplicates the selected continuous entities at an offset distance, with an optional live
 * preview. The constructor wires the selection behaviors, and a selection change that leaves
 * nothing selected closes the tool. The constructor loads the starting offset from the saved
 * ToolSettings, and Cleanup writes it back when OffsetUpdate is set. Setting Offset refreshes the
 * accept command and redraws the preview, but the preview only draws between ShowPreviewCommand
 * and HidePreviewCommand. Accept wraps the creation of one duplicate per selected continuous
 * visual in a single undo step, then queues a selection notification and a close on the
 * dispatcher.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Media;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.Controls;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.PatternEditing.DataSources;
using Quaneren.Presentation.Core.PatternEditing.Tools.Behaviors;
using Quaneren.Presentation.Core.VisualModel;
using GalaSoft.MvvmLight.CommandWpf;

using Point = System.Windows.Point;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Actions.Duplicate.Offset
{
    [Obfuscation(Exclude = true)]
    public sealed class Tool : ContentTool
    {
        /// <summary>
        /// Set by ShowPreview and cleared by HidePreview; while false, Preview returns early, so
        /// editing Offset draws nothing.
        /// </summary>
        private bool                _isPreviewing;
        private ToolPanelView       _view;
        /// <summary>
        /// Kept at 1 only when no ToolSettings are found; otherwise the constructor replaces it
        /// with the saved value.
        /// </summary>
        private double              _offset = 1;

        public Tool(IToolHost host, Branch branch) : base(host, branch)
        {
            // These two instances are passed to several of the selection behaviors below.
            var visualInstance = new VisualInstance(host.StickyInterval);
            var handleInstance = new HandleInstance(host.StickyInterval);

            InitializeBehavior(new Select(host, visualInstance, handleInstance, null, null));
            InitializeBehavior(new SelectAll(host, null));

            InitializeBehavior(new Multiselect(host, visualInstance, OnSelectedChanged, null));
            InitializeBehavior(new SelectLinked(host, visualInstance, OnSelectedChanged));
            InitializeBehavior(new MarqueeSelect(host, visualInstance, handleInstance, OnSelectedChanged, null));
            // Deselect-all closes the tool with a false flag, whereas an emptied selection in
            // OnSelectedChanged closes it with true.
            InitializeBehavior(new DeselectAll(host, () =>
            {
                OnCloseRequested(new CloseToolEventArgs(false));
            }));

            var settings = host.EditingSource.SettingsSource.PatternEditorSettings.GetSettings<ToolSettings>();
            // With no settings registered, the constructor returns here and _offset stays 1.
            if (settings == null)
            {
                return;
            }

            _offset = settings.Offset;
        }

        public override string Name
        {
            get { return Quaneren.Presentation.Core.Properties.Resources.DuplicateOffsetTool; }
        }

        public override string Description
        {
            get { return Quaneren.Presentation.Core.Properties.Resources.DuplicateOffsetToolDescription; }
        }

        public override object View
        {
            // Created on first access and reused, with this tool as its DataContext.
            get { return _view ?? (_view = new ToolPanelView { DataContext = this }); }
        }

        public override string ImageName
        {
            get { return "DuplicateOffset"; }
        }

        public override void Cleanup()
        {
            // Offset is copied back only when OffsetUpdate is true, but Save runs whenever
            // settings exist, even if nothing changed.
            var settings = Host.EditingSource.SettingsSource.PatternEditorSettings.GetSettings<ToolSettings>();
            if (settings != null)
            {
                if (settings.OffsetUpdate)
                {
                    settings.Offset = Offset;
                }

                Host.EditingSource.SettingsSource.Save();
            }

            base.Cleanup();
        }

        private void OnSelectedChanged()
        {
            // The tool stays open while any interactable visual is selected.
            if (Host.Visuals.SelectedInteractable.Any())
            {
                return;
            }

            OnCloseRequested(new CloseToolEventArgs(true));
        }

        public override void Cancel(ProfileData data)
        {
            // Order: discard pending pattern work, clear the selection, refocus the view, then
            // close with a false flag.
            Host.PatternManager.Cancel();
            Host.DeselectAll();
            Host.FocusView();
            OnCloseRequested(new CloseToolEventArgs(false));
        }

        private double? GetOffset()
        {
            // Any value with magnitude under 0.001 becomes 0.001, so 0.0004 and -0.0004 both give
            // 0.001, while -0.5 stays -0.5.
            return Math.Abs(_offset) < 0.001 ? 0.001 : _offset;
        }

        /// <summary>
        /// Builds from the result of Copy, not the entity passed in. A non-spline gets a Seam on
        /// its own layer at this offset, and the seam entity is returned. A spline gets its
        /// geometry expanded by the offset, keeping its closed flag.
        /// </summary>
        private static ContinuousEntity MakeOffsetEntity(ContinuousEntity entity, double offset)
        {
            var result = (ContinuousEntity)entity.Copy();
            var spline = result as SplineEntity;
            if (spline == null)
            {
                return result.With(null, new Seam(result.Layer, offset), null, null, null).GetSeamEntity();
            }

            return spline.WithGeometry(new Spline2d(spline.Geometry.Expand(offset, true), spline.IsClosed ));
        }

        protected override void Preview()
        {
            base.Preview();

            // base.Preview has already run, but no preview entities are added unless ShowPreview
            // turned previewing on.
            if (!_isPreviewing)
            {
                return;
            }

            var offset = GetOffset();
            if (offset == null)               //  If wrong parameter turn off preview.
            {
                return;
            }

            // The list is taken before any preview entity is added, and non-continuous selections
            // are dropped.
            var entities = Host.Visuals.SelectedInteractable.Select(v => v.Entity).OfType<ContinuousEntity>().ToList();

            foreach (var entity in entities)
            {
                AddPreviewEntity(MakeOffsetEntity(entity, offset.Value));
            }
        }

        /// <summary>
        /// Callback for PatternManager.Add; state is the SimpleValueSource built in Accept, pairing
        /// a visual with the offset.
        /// </summary>
        private static Entity MakeDuplicateEntity(object state)
        {
            var duplicate = (SimpleValueSource<double>)state;
            return MakeOffsetEntity((ContinuousEntity)duplicate.Visual.Entity, duplicate.Value);
        }

        protected override void AddToHost(object state, Entity entity)
        {
            // A null entity from the pattern manager is ignored and not added to the host.
            if (entity == null)
            {
                return;
            }

            Host.AddVisual(entity, true, true);
        }

        protected override void Accept()
        {
            base.Accept();
            
            var offset = GetOffset();
            if (offset == null)
            {
                return;
            }

            // Record and Stop bracket every Add below, so undo removes all duplicates in one step.
            Host.UndoRedo.Record(PreviewVisuals);
            
            // The offset is read once here, so every duplicate made by this Accept uses the same
            // value.
            var duplicates = Host.Visuals.SelectedInteractable.Where(IsContinuous).Select(v => new SimpleValueSource<double>(v, offset.Value)).ToList();

            foreach (var duplicate in duplicates)
            {
                Host.PatternManager.Add(duplicate, MakeDuplicateEntity, AddToHost, true);
            }

            Host.UndoRedo.Stop(Quaneren.Presentation.Core.Properties.Resources.DuplicateOffsetUndoHeader);

            // Queued rather than called directly, so the selection notification and then the close
            // both run after Accept returns.
            Host.Dispatcher.BeginInvoke(new Action(Host.OnSelectedChanged));
            Host.Dispatcher.BeginInvoke(new Action<CloseToolEventArgs>(OnCloseRequested), new CloseToolEventArgs(true));
        }

        protected override bool CanAccept()
        {
            return GetOffset() != null;
        }

        public double Offset
        {
            get { return _offset; }
            set
            {
                // Raises the property change, re-evaluates AcceptCommand, and redraws the preview,
                // which draws nothing unless previewing is on.
                Set(() => Offset, ref _offset, value);
                AcceptCommand.RaiseCanExecuteChanged();
                Preview();
            }
        }

        private RelayCommand _showPreviewCommand;
        public RelayCommand ShowPreviewCommand
        {
            // Created on first access and then reused.
            get { return _showPreviewCommand ?? (_showPreviewCommand = new RelayCommand(ShowPreview)); }
        }

        private void ShowPreview()
        {
            _isPreviewing = true;
            Preview();
        }

        private RelayCommand _hidePreviewCommand;
        public RelayCommand HidePreviewCommand
        {
            get { return _hidePreviewCommand ?? (_hidePreviewCommand = new RelayCommand(HidePreview)); }
        }

        private void HidePreview()
        {
            // The preview entities are cleared before the flag drops, so later Offset edits leave
            // the view empty.
            ClearPreview();
            _isPreviewing = false;
        }
    }
}
