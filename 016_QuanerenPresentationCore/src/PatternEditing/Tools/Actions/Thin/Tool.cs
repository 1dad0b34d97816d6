/*
 * Thins the points of the selected PolyEntity and SplineEntity entities within a maximum error,
 * with a preview that hides the original paths. Preview hides each thinnable visual, adds its
 * thinned entity and remembers the visual in _hiddenVisuals. ClearPreview makes those visuals
 * visible again and forgets them, and IsShowingOriginal toggles their paths during the preview.
 * Accept replaces each selected thinnable entity inside one undo step and queues closing the tool.
 * The maximum error is loaded from ToolSettings at construction, clamped to 0.01 through 1 by its
 * setter, and written back in Cleanup when MaximumErrorUpdate is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using Quaneren.Core.Entities;
using Quaneren.Core.Mathematics;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Properties;
using Quaneren.Presentation.Core.VisualModel;
#nullable enable

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Actions.Thin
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
            var visualInstance = new Behaviors.VisualInstance(host.StickyInterval);
            var handleInstance = new Behaviors.HandleInstance(host.StickyInterval);
            // The selection behaviors match the Scale tool's; here an empty selection closes the
            // tool with false.
            InitializeBehavior(new Behaviors.Select(host, visualInstance, handleInstance));
            InitializeBehavior(new Behaviors.SelectAll(host));
            InitializeBehavior(new Behaviors.Multiselect(host, visualInstance, OnSelectedChanged));
            InitializeBehavior(new Behaviors.SelectLinked(host, visualInstance, OnSelectedChanged));
            InitializeBehavior(new Behaviors.MarqueeSelect(host, visualInstance, handleInstance, OnSelectedChanged));
            InitializeBehavior(new Behaviors.DeselectAll(host, () => OnCloseRequested(new CloseToolEventArgs(false))));

            // The stored value is assigned to the field directly, so it skips the 0.01 to 1 clamp
            // in the MaximumError setter.
            var settings = host.EditingSource.SettingsSource.PatternEditorSettings.GetSettings<ToolSettings>();
            if (settings == null)
                return;

            _maximumError = settings.MaximumError;
        }

        #endregion
        #region Name

        public override string Name => Resources.ThinPointsTool;

        #endregion
        #region Description

        public override string Description => Resources.ThinPointsToolDescription;

        #endregion
        #region View

        /// <summary>
        /// The view is created once and bound to this tool through DataContext.
        /// </summary>
        public override object View => _view ?? (_view = new ToolPanelView { DataContext = this });

        #endregion
        #region ImageName

        public override string ImageName => "Thin";

        #endregion
        #region Dispose

        public override void Cleanup()
        {
            // Save runs whenever settings exist, and RebuildPaths runs even without settings,
            // before the base cleanup.
            var settings = Host.EditingSource.SettingsSource.PatternEditorSettings.GetSettings<ToolSettings>();
            if (settings != null)
            {
                if (settings.MaximumErrorUpdate)
                    settings.MaximumError = MaximumError;

                Host.EditingSource.SettingsSource.Save();
            }
            Host.RebuildPaths();

            base.Cleanup();
        }

        #endregion
        #endregion

        #region Event Handlers
        #region OnSelectedChanged

        private void OnSelectedChanged()
        {
            if (Host.Visuals.SelectedInteractable.Any())
                return;

            OnCloseRequested(new CloseToolEventArgs(false));
        }

        #endregion
        #endregion

        #region ITool Implementation
        #region Cancel

        public override void Cancel(ProfileData data)
        {
            Host.PatternManager.Cancel();
            Host.DeselectAll();
            Host.FocusView();
            OnCloseRequested(new CloseToolEventArgs(false));
        }

        #endregion
        #endregion

        #region ContentTool Overrides
        #region ClearPreview

        /// <summary>
        /// Extends the base clear by restoring every visual Preview hid: its path becomes visible
        /// again and HideHandles receives true, where Preview passed false. The list is then
        /// emptied so the next Preview starts fresh.
        /// </summary>
        protected override void ClearPreview()
        {
            base.ClearPreview();

            foreach (var hiddenVisual in _hiddenVisuals)
            {
                hiddenVisual.Path.Visibility = Visibility.Visible;
                hiddenVisual.HideHandles(true);
            }

            _hiddenVisuals.Clear();
        }

        #endregion
        #endregion

        #region Private
        #region Contexts

        /// <summary>
        /// Only these two entity kinds are thinned; Preview and Accept skip other selected
        /// entities.
        /// </summary>
        private static bool IsThinnable(EntityVisual visual)
        {
            return visual.Entity is PolyEntity || visual.Entity is SplineEntity;
        }

        /// <summary>
        /// Returns null for any other entity. A PolyEntity keeps its other properties and gets
        /// thinned geometry. A spline that IsLine judges straight within the error becomes a
        /// LineEntity from Start to End, carrying its layer, secondary layers, seam and dynamic
        /// entities. Any other spline keeps its type with thinned geometry.
        /// </summary>
        public static Entity? GetThinnedEntity(Entity entity, double maximumError)
        {
            if (entity is PolyEntity polyEntity)
                return polyEntity.With(geometry: polyEntity.Geometry.Thin(new PositiveDouble(maximumError)));

            if (!(entity is SplineEntity splineEntity))
                return null;

            return splineEntity.Geometry.IsLine(maximumError) ?
                new LineEntity(splineEntity.Layer, splineEntity.SecondaryLayers, new Quaneren.Core.Geometry.Line2d(splineEntity.Start, splineEntity.End), splineEntity.Seam, splineEntity.DynamicEntities) :
                splineEntity.WithGeometry(splineEntity.Geometry.Thin(new PositiveDouble(maximumError)));
        }

        #endregion
        #region Base Class Overrides
        #region Preview

        protected override void Preview()
        {
            base.Preview();

            if (!_isPreviewing)
                return;

            // Only thinnable visuals are processed, and the selection is turned into an array
            // first.
            foreach (var entityVisual in Host.Visuals.SelectedInteractable.Where(IsThinnable).ToArray())
            {
                var thinnableEntity = (ContinuousEntity)entityVisual.Entity;

                // While the original is shown its path stays visible, but the visual is still
                // recorded below so ShowOriginal can hide it later.
                if (!_isShowingOriginal)
                {
                    entityVisual.Path.Visibility = Visibility.Hidden;
                    entityVisual.HideHandles(false);
                }

                // For example, with the default error of 0.1, a spline that IsLine(0.1) accepts
                // previews as a straight LineEntity.
                var thinnedEntity = GetThinnedEntity(thinnableEntity, _maximumError);
                if (thinnedEntity == null)
                    continue;

                AddPreviewEntity(thinnedEntity);
                _hiddenVisuals.Add(entityVisual);
            }
        }

        #endregion
        #region ShowOriginal

        /// <summary>
        /// Applies the current IsShowingOriginal value to every visual Preview hid; when no preview
        /// is active the list is empty and nothing changes.
        /// </summary>
        private void ShowOriginal()
        {
            foreach (var visual in _hiddenVisuals)
                visual.Path.Visibility = _isShowingOriginal ? Visibility.Visible : Visibility.Hidden;
        }

        #endregion
        #region GetThinnedEntity

        /// <summary>
        /// Overload used as the Replace factory. Its state is the SimpleValueSource built in
        /// Accept, which carries the visual and the error captured at that moment.
        /// </summary>
        public static Entity? GetThinnedEntity(object state)
        {
            var source = (DataSources.SimpleValueSource<double>)state;
            return GetThinnedEntity(source.Visual.Entity, source.Value);
        }

        #endregion
        #region Accept

        protected override void Accept()
        {
            base.Accept();

            // Visuals that are themselves preview visuals are excluded, and each source captures
            // the current error.
            var sources = Host.Visuals.SelectedInteractable.Where(IsThinnable).
                Except(PreviewVisuals).
                Select(v => new DataSources.SimpleValueSource<double>(v, _maximumError)).ToArray();

            // Here Record receives the preview visuals; together with Stop it groups all
            // replacements into one undo entry.
            Host.UndoRedo.Record(PreviewVisuals);

            foreach (var source in sources)
                Host.PatternManager.Replace(source.Visual.Entity, source, GetThinnedEntity, AddToHost);

            Host.UndoRedo.Stop(Resources.ThinPointsUndoHeader);

            // Closing is queued on the dispatcher with false, so it runs after Accept returns.
            Host.Dispatcher.BeginInvoke(new Action<CloseToolEventArgs>(OnCloseRequested), new CloseToolEventArgs(false));
        }

        #endregion
        #region CanAccept

        /// <summary>
        /// Accept is always enabled; with no thinnable selection the undo step simply contains no
        /// replacements.
        /// </summary>
        protected override bool CanAccept() => true;

        #endregion
        #endregion
        #endregion
        #region Properties
        #region MinimumMaxError

        /// <summary>
        /// Lower bound for MaximumError, exposed read-only through MinimumMaxError.
        /// </summary>
        private readonly double _minimumMaxError = 0.01;

        public double MinimumMaxError => _minimumMaxError;

        #endregion
        #region MaximumMaxError

        /// <summary>
        /// Upper bound for MaximumError, exposed read-only through MaximumMaxError.
        /// </summary>
        private readonly double _maximumMaxError = 1;

        public double MaximumMaxError => _maximumMaxError;

        #endregion
        #region MaximumError

        private double _maximumError = 0.1;

        public double MaximumError
        {
            get => _maximumError;

            set
            {
                // Clamps the value into 0.01 through 1: 5 becomes 1, 0.001 becomes 0.01, and 0.25
                // passes through unchanged.
                var normalizedValue = value;
                if (normalizedValue < _minimumMaxError)
                    normalizedValue = _minimumMaxError;
                else if (normalizedValue > _maximumMaxError)
                    normalizedValue = _maximumMaxError;

                Set(() => MaximumError, ref _maximumError, normalizedValue);
                // The accept command is then re-evaluated, and the preview is rebuilt with the
                // clamped value.
                AcceptCommand.RaiseCanExecuteChanged();

                Preview();
            }
        }

        #endregion
        #region IsShowingOriginal

        private bool _isShowingOriginal;

        /// <summary>
        /// Setting it re-applies visibility to the hidden originals immediately.
        /// </summary>
        public bool IsShowingOriginal
        {
            get => _isShowingOriginal;
            set
            {
                Set(() => IsShowingOriginal, ref _isShowingOriginal, value);
                ShowOriginal();
            }
        }

        #endregion
        #endregion
        #region Fields
        #region IsPreviewing

        /// <summary>
        /// Preview skips thinning while this flag is false; _hiddenVisuals lists the visuals whose
        /// paths Preview hid until ClearPreview restores them.
        /// </summary>
        private bool _isPreviewing;
        private readonly List<EntityVisual> _hiddenVisuals = new List<EntityVisual>();

        #endregion
        #region ShowPreviewCommand

        private void ShowPreview()
        {
            // The flag must be set first, because Preview returns early while it is false.
            _isPreviewing = true;
            Preview();
        }

        private GalaSoft.MvvmLight.CommandWpf.RelayCommand _showPreviewCommand;

        public GalaSoft.MvvmLight.CommandWpf.RelayCommand ShowPreviewCommand => _showPreviewCommand ??
               (_showPreviewCommand = new GalaSoft.MvvmLight.CommandWpf.RelayCommand(ShowPreview));

        #endregion
        #region HidePreviewCommand

        private void HidePreview()
        {
            // The preview is cleared before the flag is reset, so the hidden originals are made
            // visible again.
            ClearPreview();
            _isPreviewing = false;
        }

        private GalaSoft.MvvmLight.CommandWpf.RelayCommand _hidePreviewCommand;

        public GalaSoft.MvvmLight.CommandWpf.RelayCommand HidePreviewCommand => _hidePreviewCommand ??
               (_hidePreviewCommand = new GalaSoft.MvvmLight.CommandWpf.RelayCommand(HidePreview));

        #endregion
        #region View

        private ToolPanelView? _view;

        #endregion
        #endregion
    }
}
