/*
 * Runs the pattern editor's merge action: the user selects continuous entities, adjusts merge
 * distance, tolerance and smoothing, previews the result and accepts it. The selection behaviors
 * registered in the constructor call OnSelectedChanged, which refreshes CanMerge and asks to close
 * the tool once nothing is selected. ShowPreview and Accept follow the same path: they collect
 * mergeable paths from the selected continuous visuals, wrap them with the current settings in a
 * MergeSource and build the result with the static MakeMergeEntities. Accept also gives
 * AddEntityCollectionToHost to the pattern manager, inside an undo record, to replace the
 * originals. Cleanup writes the chosen values back to ToolSettings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Threading;
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Extensions;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.PatternEditing.DataSources;
using Quaneren.Presentation.Core.PatternEditing.Tools.Behaviors;
using Quaneren.Presentation.Core.Properties;
using Quaneren.Presentation.Core.VisualModel;
using GalaSoft.MvvmLight.CommandWpf;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Actions.Merge
{
    [Obfuscation(Exclude = true)]
    public sealed class Tool : ContentTool
    {
        /// <summary>
        /// These bounds are used by the MergeDistance and Tolerance setters; the constructor fixes
        /// them at 0 to 0.1 and 0.01 to 1.
        /// </summary>
        private readonly double _minimumMergeDistance;
        private readonly double _maximumMergeDistance;
        private readonly double _minimumTolerance;
        private readonly double _maximumTolerance;

        /// <summary>
        /// The merge distance starts at 0.011, tolerance at its minimum and smoothing off; these
        /// values stay only when no stored ToolSettings exist.
        /// </summary>
        private double _mergeDistance = .011;
        private double _tolerance;
        private bool _smoothingOn;

        private ToolPanelView _view;

        public Tool(IToolHost host, Branch branch)
            : base(host, branch)
        {
            var visualInstance = new VisualInstance(host.StickyInterval);
            var handleInstance = new HandleInstance(host.StickyInterval);

            InitializeBehavior(new Select(host, visualInstance, handleInstance, null, null));
            InitializeBehavior(new SelectAll(host, null));
            InitializeBehavior(new Multiselect(host, visualInstance, OnSelectedChanged, null));
            InitializeBehavior(new SelectLinked(host, visualInstance, OnSelectedChanged));
            InitializeBehavior(new MarqueeSelect(host, visualInstance, handleInstance, OnSelectedChanged, null));
            // Deselecting everything asks to close the tool with a false flag, whereas
            // OnSelectedChanged passes true.
            InitializeBehavior(new DeselectAll(host, () => OnCloseRequested(new CloseToolEventArgs(false))));

            _minimumMergeDistance = 0;
            _maximumMergeDistance = .1;
            _minimumTolerance = .01;
            _maximumTolerance = 1;
            _tolerance = _minimumTolerance;

            // Stored values are copied straight into the fields, bypassing the setters, so no
            // preview or command refresh runs during construction.
            var settings = host.EditingSource.SettingsSource.PatternEditorSettings.GetSettings<ToolSettings>();

            if (settings == null)
            {
                return;
            }

            _mergeDistance = settings.MergeDistance;
            _smoothingOn = settings.SmoothingOn;
            _tolerance = settings.Tolerance;
        }

        #region Merge Distance Properties

        public double MergeDistanceIncrement
        {
            get { return .01; }
        }

        public double MinimumMergeDistance => _minimumMergeDistance;

        // We will set a (justifiable) maximum because a user accidentally might type a number into the box that's too big.
        public double MaximumMergeDistance => _maximumMergeDistance;

        public static double NativeMaximumMergeDistance => .1;

        #endregion

        /// <summary>
        /// Mirrors CanAccept so the panel can bind to it; the MergeDistance setter and
        /// OnSelectedChanged raise its change notification.
        /// </summary>
        public bool CanMerge => CanAccept();

        public double MergeDistance
        {
            get { return _mergeDistance; }

            set
            {
                // Clamps into the constructor's range before storing: 0.25 becomes 0.1 and -0.05
                // becomes 0. A new distance changes which paths qualify, so the accept command is
                // re-evaluated, Preview runs and CanMerge is raised again.
                var distance = value;

                if (distance < _minimumMergeDistance)
                {
                    distance = _minimumMergeDistance;
                }
                else if (distance > _maximumMergeDistance)
                {
                    distance = _maximumMergeDistance;
                }

                Set(() => MergeDistance, ref _mergeDistance, distance);

                AcceptCommand.RaiseCanExecuteChanged();

                Preview();

                RaisePropertyChanged(() => CanMerge);
            }
        }

        #region Tolerance Properties

        public double ToleranceIncrememt
        {
            get { return .02; }
        }

        public double MinimumTolerance => _minimumTolerance;

        public double MaximumTolerance => _maximumTolerance;

        #endregion

        public double Tolerance
        {
            get { return _tolerance; }

            set
            {
                // Clamps to 0.01..1, so 0.005 becomes 0.01 and 3 becomes 1. Unlike MergeDistance,
                // a change here only clears the preview and does not rebuild it.
                var distance = value;

                if (distance < _minimumTolerance)
                {
                    distance = _minimumTolerance;
                }
                else if (distance > _maximumTolerance)
                {
                    distance = _maximumTolerance;
                }

                Set(() => Tolerance, ref _tolerance, distance);

                AcceptCommand.RaiseCanExecuteChanged();

                ClearPreview();
            }
        }

        public bool SmoothingOn
        {
            get { return _smoothingOn; }

            set
            {
                Set(() => SmoothingOn, ref _smoothingOn, value);

                ClearPreview();
            }
        }

        public override void Cleanup()
        {
            // Each value is written back only when its matching Update flag is set, and the source
            // is saved before the base cleanup runs. When no settings exist, nothing is saved.
            var settings = Host.EditingSource.SettingsSource.PatternEditorSettings.GetSettings<ToolSettings>();

            if (settings != null)
            {
                if (settings.MergeDistanceUpdate)
                {
                    settings.MergeDistance = MergeDistance;
                }

                if (settings.ToleranceUpdate)
                {
                    settings.Tolerance = Tolerance;
                }

                if (settings.SmoothingOnUpdate)
                {
                    settings.SmoothingOn = SmoothingOn;
                }

                Host.EditingSource.SettingsSource.Save();
            }

            base.Cleanup();
        }

        #region EditingToolVisual

        public override string ImageName => "Merge";

        public override string Name => Resources.Merge;

        public override string Description => Resources.MergeToolDescription;

        /// <summary>
        /// Created on first access with this tool as its DataContext; later reads return the same
        /// panel.
        /// </summary>
        public override object View => _view ?? (_view = new ToolPanelView { DataContext = this });

        #endregion EditingToolVisual

        protected override bool CanAccept()
        {
            // Accepting is allowed when the continuous entities in the host's selection give any
            // path at the current merge distance.
            var entities = new EntityCollection(Host.GetSelected());
            return entities.ContinuousEntities.AnyPaths(_mergeDistance);
        }

        private void OnSelectedChanged()
        {
            RaisePropertyChanged(() => CanMerge);
            // CanMerge is raised first, so the panel updates even when the tool then asks to
            // close.
            if (Host.Visuals.SelectedInteractable.Any())
            {
                // Something still selected. Do nothing.
                return;
            }

            // If they have now deselected all entities then request they would 
            // like to exit the merge tool.
            OnCloseRequested(new CloseToolEventArgs(true));
        }

        private void ShowPreview()
        {
            // Returns before ClearPreview, so an empty selection leaves any existing preview in
            // place.
            if (!Host.Visuals.SelectedInteractable.Any())
            {
                return;
            }

            ClearPreview();

            var entityCollection = new EntityCollection(Host.Visuals.SelectedInteractable.Where(IsContinuous).ToList().Select(v => v.Entity));

            var pathResult = entityCollection.ContinuousEntities.GetPathsForMerging(_mergeDistance);
            if (pathResult.Count == 0)
            {
                return;
            }

            // Visuals whose entities will be replaced are hidden and have HideHandles called on
            // them, leaving the preview in their place. HidePreview reverses this with Show and
            // HideHandles(true).
            foreach (var visual in Host.Visuals.SelectedInteractable.Where(v => pathResult.Originals.Contains(v.Entity)).ToList())
            {
                visual.Hide();
                visual.HideHandles(false);
            }

            var mergeSource = new MergeSource(pathResult, Host, _tolerance, _mergeDistance, SmoothingOn);

            // Uses the same MakeMergeEntities as Accept, so the preview matches what Accept would
            // commit with the same settings.
            AddPreviewEntities(MakeMergeEntities(mergeSource));
        }

        protected override void Accept()
        {
            // Paths are recomputed from the current selection rather than taken from the preview.
            // When none qualify, the method returns before any undo record starts.
            var pathResults = new EntityCollection(Host.Visuals.SelectedInteractable.Where(IsContinuous).ToList().Select(v => v.Entity))
                .ContinuousEntities.GetPathsForMerging(_mergeDistance);
            if (pathResults.Count == 0)
            {
                return;
            }

            ClearPreview();

            // Record and Stop bracket the pattern change, and Stop labels it with the merge undo
            // header.
            Host.UndoRedo.Record();
            var mergeSource = new MergeSource(pathResults, Host, _tolerance, _mergeDistance, SmoothingOn);

            // The pattern manager receives the MergeSource as state, MakeMergeEntities to build
            // the merged entities and AddEntityCollectionToHost to put them in place.
            Host.PatternManager.Add(mergeSource, MakeMergeEntities, AddEntityCollectionToHost);

            Host.UndoRedo.Stop(Resources.MergeUndoHeader);

            // BeginInvoke queues both notifications on the dispatcher, so they run after Accept
            // returns rather than during it.
            Host.Dispatcher.BeginInvoke(new Action(Host.OnSelectedChanged));

            Host.Dispatcher.BeginInvoke(new Action<CloseToolEventArgs>(OnCloseRequested), new CloseToolEventArgs(true));
        }

        private static EntityCollection MakeMergeEntities(object state)
        {
            // Takes object so it fits the pattern manager's callback; the state must be a
            // MergeSource or the cast throws.
            var mergeSource = (MergeSource)state;

            // Each path is first trimmed or extended by the merge distance, then each adjusted
            // path becomes one merged entity, so the result holds one entity per path.
            var trimmedOrExtendedCollection = new List<ContinuousEntityPath>();
            foreach (var path in mergeSource.Paths)
            {
                trimmedOrExtendedCollection.Add(path.GetTrimmedOrExtendedEntities(mergeSource.MergeDistance));
            }

            var mergeCollection = new List<ContinuousEntity>();
            foreach (var path in trimmedOrExtendedCollection)
            {
                mergeCollection.Add(path.GetMergedEntity(mergeSource.Tolerance, mergeSource.SmoothingOn, mergeSource.MergeDistance));
            }

            return new EntityCollection(mergeCollection);
        }

        private static void AddEntityCollectionToHost(object state, EntityCollection entities)
        {
            var request = (MergeSource)state;

            // Each original is removed from the pattern, and its visual too if one exists, before
            // the merged entities get visuals.
            foreach (var entity in request.Originals.GetEntities())
            {
                request.Host.PatternManager.RemoveSynchronously(entity);
                var visual = request.Host.Visuals.FirstOrDefault(v => v.Entity == entity);
                if (visual != null)
                {
                    request.Host.RemoveVisual(visual);
                }
            }

            foreach (var entity in entities)
            {
                request.Host.AddVisual(entity, true, true);
            }
        }

        #region Commands

        private RelayCommand _showPreviewCommand;

        public RelayCommand ShowPreviewCommand => _showPreviewCommand ?? (_showPreviewCommand = new RelayCommand(ShowPreview));

        private void HidePreview()
        {
            // Clears the preview, then shows the selected continuous visuals again, undoing what
            // ShowPreview hid.
            ClearPreview();

            foreach (var visual in Host.Visuals.SelectedInteractable.Where(IsContinuous).ToList())
            {
                visual.Show();
                visual.HideHandles(true);
            }
        }

        private RelayCommand _hidePreviewCommand;

        public RelayCommand HidePreviewCommand => _hidePreviewCommand ?? (_hidePreviewCommand = new RelayCommand(HidePreview));

        #endregion Commands
    }
}
