/*
 * Scales the selected pattern entities by an X and a Y factor, with an optional preview before the
 * change is applied. The constructor wires up the selection behaviors and loads the last factors
 * from ToolSettings. The ScaleX and ScaleY setters re-evaluate the accept command and refresh the
 * preview. Preview adds scaled copies only while _isPreviewing is set, which happens between
 * ShowPreviewCommand and either HidePreviewCommand or Accept. Accept replaces each selected entity
 * with a scaled clone inside one undo step and then queues closing the tool. Cleanup writes the
 * factors back when FactorsUpdate is set and saves the settings.
 */
#nullable enable
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.PatternEditing.Tools.Actions.Scale;
using Quaneren.Presentation.Core.Properties;
using Quaneren.Presentation.Core.VisualModel;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Actions.Scale
{
    [Obfuscation(Exclude = true)]
    public sealed class Tool 
        : ContentTool
    {
        #region Public
        #region Constructors

        public Tool(IToolHost host, Branch branch)
            : base(host, branch)
        {
            // The select, multiselect, linked and marquee behaviors share one visual instance and
            // one handle instance, both built from the host's sticky interval.
            var visualInstance = new Behaviors.VisualInstance(host.StickyInterval);
            var handleInstance = new Behaviors.HandleInstance(host.StickyInterval);
            InitializeBehavior(new Behaviors.Select(host, visualInstance, handleInstance));
            InitializeBehavior(new Behaviors.SelectAll(host));
            // Selection changes from these behaviors go to OnSelectedChanged, which closes the
            // tool once nothing is selected.
            InitializeBehavior(new Behaviors.Multiselect(host, visualInstance, OnSelectedChanged));
            InitializeBehavior(new Behaviors.SelectLinked(host, visualInstance, OnSelectedChanged));
            InitializeBehavior(new Behaviors.MarqueeSelect(host, visualInstance, handleInstance, OnSelectedChanged));
            // Deselecting all closes the tool with false, the same argument Cancel passes.
            InitializeBehavior(new Behaviors.DeselectAll(host, () => OnCloseRequested(new CloseToolEventArgs(false))));

            // When no settings are stored, the factors keep their field defaults of 1.5 rather
            // than the 1.0 defaults of ToolSettings.
            var settings = host.EditingSource.SettingsSource.PatternEditorSettings.GetSettings<ToolSettings>();
            if (settings == null)
                return;

            _scaleX = settings.FactorX;
            _scaleY = settings.FactorY;
        }

        #endregion
        #region Name

        public override string Name => Resources.ScaleTool;

        #endregion
        #region Description

        public override string Description => Resources.ScaleToolDescription;

        #endregion
        #region View

        /// <summary>
        /// The view is created on first access and reused; its DataContext is this tool, so
        /// bindings in the panel resolve against it.
        /// </summary>
        public override object View => _view ??= new ToolPanelView { DataContext = this };

        #endregion
        #region ImageName

        public override string ImageName => "Scale";

        #endregion
        #region Dispose

        public override void Cleanup()
        {
            // Save runs whenever settings exist, even when FactorsUpdate is off and no factor was
            // written.
            var settings = Host.EditingSource.SettingsSource.PatternEditorSettings.GetSettings<ToolSettings>();
            if (settings != null)
            {
                if (settings.FactorsUpdate)
                {
                    settings.FactorX = _scaleX;
                    settings.FactorY = _scaleY;
                }

                Host.EditingSource.SettingsSource.Save();
            }

            base.Cleanup();
        }

        #endregion
        #endregion

        #region Event Handlers
        #region OnSelectedChanged

        /// <summary>
        /// A change that leaves something selected is ignored; an empty selection closes the tool
        /// with true, unlike DeselectAll and Cancel, which pass false.
        /// </summary>
        private void OnSelectedChanged()
        {
            if (Host.Visuals.SelectedInteractable.Any())
                return;

            OnCloseRequested(new CloseToolEventArgs(true));
        }

        #endregion
        #endregion

        #region ITool Implementation
        #region Cancel

        /// <summary>
        /// Cancels pending pattern changes, clears the selection and returns focus to the view
        /// before requesting the close.
        /// </summary>
        public override void Cancel(ProfileData data)
        {
            Host.PatternManager.Cancel();
            Host.DeselectAll();
            Host.FocusView();
            OnCloseRequested(new CloseToolEventArgs(false));
        }
        #endregion
        #endregion

        #region Private
        #region GetScale

        /// <summary>
        /// Returns null only when both factors are within 0.0001 of zero. For example, (0, 0) gives
        /// null and blocks Accept, while (0, 2) still yields a scale because only one factor is
        /// near zero.
        /// </summary>
        private Point2d? GetScale()
        {
            if (Math.Abs(_scaleX) < 0.0001 && Math.Abs(_scaleY) < 0.0001)
                return null;

            return new Point2d(_scaleX, _scaleY);
        }

        #endregion
        #region GetScaledEntity

        /// <summary>
        /// Static factory passed to PatternManager.Replace, which hands back the PointSource given
        /// as state. The transform is applied to the clone, so source.Visual.Entity is not
        /// transformed here.
        /// </summary>
        private static Entity GetScaledEntity(object state)
        {
            var source = (DataSources.PointSource)state;
            var result = source.Visual.Entity.Clone();
            var transform = new Transform2d(); 
            transform.Scale(source.Point);
            result.Transform(transform);

            return result;
        }

        #endregion
        #region ContentTool Overrides
        #region Preview

        protected override void Preview()
        {
            // The base preview runs first; scaled entities are added only while _isPreviewing is
            // true and GetScale returns a value.
            base.Preview();

            if (!_isPreviewing)
                return;

            var scale = GetScale();
            if (scale == null)
                return;

            // ToArray finishes enumerating the selection before any preview entity is added.
            foreach (var previewEntity in Host.Visuals.SelectedInteractable.Select(v => GetScaledEntity(new DataSources.PointSource(v, scale.Value))).ToArray())
                AddPreviewEntity(previewEntity);
        }

        #endregion
        #region Accept

        protected override void Accept()
        {
            base.Accept();
            // The preview is cleared and switched off before the replacements, so preview entities
            // are gone when the scaled entities are added.
            ClearPreview();

            _isPreviewing = false;
            var scale = GetScale();
            if (scale == null)
                return;

            // The sources are taken as an array before Record, so the list stays fixed while
            // Replace changes the pattern.
            var sources = Host.Visuals.SelectedInteractable.Select(v => 
                new DataSources.PointSource(v, scale.Value)).ToArray();

            // Record and Stop bracket every replacement, so they form a single undo entry under
            // the scaled-elements header.
            Host.UndoRedo.Record();

            foreach (var source in sources)
                Host.PatternManager.Replace(source.Visual.Entity, source, GetScaledEntity, AddToHost);

            Host.UndoRedo.Stop(Resources.ScaledElementsUndoHeader);

            // Closing is queued on the dispatcher instead of being called directly, so it runs
            // only after Accept returns.
            Host.Dispatcher.BeginInvoke(new Action<CloseToolEventArgs>(OnCloseRequested), new CloseToolEventArgs(true));
        }

        #endregion
        #region CanAccept

        /// <summary>
        /// Matches GetScale: Accept is enabled unless both factors are near zero.
        /// </summary>
        protected override bool CanAccept() => GetScale() != null;

        #endregion
        #endregion
        #endregion
        #region Properties
        #region ScaleX

        /// <summary>
        /// Default used when no settings are stored; otherwise the constructor overwrites it.
        /// </summary>
        private double _scaleX = 1.5;
        public double ScaleX
        {
            get => _scaleX;

            set
            {
                // Set stores the value and raises change notification. The accept command is then
                // re-evaluated because CanAccept depends on both factors, and Preview redraws with
                // the new factor when previewing is on.
                Set(() => ScaleX, ref _scaleX, value);
                AcceptCommand.RaiseCanExecuteChanged();
                Preview();
            }
        }

        #endregion
        #region ScaleY

        private double _scaleY = 1.5;
        public double ScaleY
        {
            get => _scaleY;

            set
            {
                // Same sequence as ScaleX: notify, re-evaluate Accept, then refresh the preview.
                Set(() => ScaleY, ref _scaleY, value);
                AcceptCommand.RaiseCanExecuteChanged();
                Preview();
            }
        }

        #endregion
        #endregion
        #region Fields
        #region IsPreviewing

        /// <summary>
        /// Preview adds scaled entities only while this flag is set.
        /// </summary>
        private bool _isPreviewing;

        #endregion
        #region ShowPreviewCommand

        private void ShowPreview()
        {
            // The flag is set before calling Preview, because Preview returns early while it is
            // false.
            _isPreviewing = true;
            Preview();
        }

        private GalaSoft.MvvmLight.CommandWpf.RelayCommand? _showPreviewCommand;

        /// <summary>
        /// The command is created on first access and reused afterwards.
        /// </summary>
        public GalaSoft.MvvmLight.CommandWpf.RelayCommand ShowPreviewCommand => _showPreviewCommand ??
               (_showPreviewCommand = new GalaSoft.MvvmLight.CommandWpf.RelayCommand(ShowPreview));

        #endregion
        #region HidePreviewCommand

        private void HidePreview()
        {
            // Preview entities are cleared first, then the flag is reset so later Preview calls
            // add none.
            ClearPreview();
            _isPreviewing = false;
        }

        private GalaSoft.MvvmLight.CommandWpf.RelayCommand? _hidePreviewCommand;

        public GalaSoft.MvvmLight.CommandWpf.RelayCommand HidePreviewCommand => _hidePreviewCommand ??
               (_hidePreviewCommand = new GalaSoft.MvvmLight.CommandWpf.RelayCommand(HidePreview));

        #endregion
        #region View

        private ToolPanelView? _view;

        #endregion
        #endregion
    }
}
