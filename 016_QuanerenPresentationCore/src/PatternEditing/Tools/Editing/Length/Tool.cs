/*
 * Lets the user set a new length for the selected continuous entities, either as an absolute
 * length or as a percentage of their summed arc length, and then previews or applies the change.
 * The two values are kept in step through CurrentLength: changing one recomputes the other.
 * Preview and Accept both set Scalar and snapshot the selection into LockedVisuals before calling
 * MakeScaledEntities, which reads those values back through the IConcurrentBatchProvider cast.
 * Accept hands MakeScaledEntities and ReplaceInHost to the pattern manager inside an undo
 * recording. The percentage and the extend and stay-connected options are loaded from the editor
 * settings on construction and written back in Cleanup.
 */
namespace Quaneren.Presentation.Core.PatternEditing.Tools.Editing.Length
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Threading;
    using Quaneren.Core.Entities;
    using Quaneren.Core.Geometry;
    using Behaviors;
    using Behaviors.Scaling;
    using GalaSoft.MvvmLight.CommandWpf;
    using VisualModel;

    [System.Reflection.Obfuscation]
    public sealed class Tool : ContentTool, IConcurrentBatchProvider
    {
        private ToolPanelView _view;
        /// <summary>
        /// Absolute target length, always kept equal to CurrentLength times _newLengthPercent / 100
        /// except when CurrentLength is zero and the user types a length.
        /// </summary>
        private double _newLength;
        private bool _isPreviewing;
        private RelayCommand _showPreviewCommand;
        private RelayCommand _hidePreviewCommand;
        /// <summary>
        /// Scale factor read by MakeScaledEntities; written only through the Scalar setter.
        /// </summary>
        private double _scalar;
        /// <summary>
        /// Starts at 100 so a tool without saved settings proposes the current length unchanged,
        /// which CanAccept rejects.
        /// </summary>
        private double _newLengthPercent = 100;

        #region Constructors

        public Tool(IToolHost host, Quaneren.Presentation.Core.Inputs.Branch branch)
          : base(host, branch)
        {
            var visualInstance = new VisualInstance(host.StickyInterval);
            var handleInstance = new HandleInstance(host.StickyInterval);

            this.InitializeBehavior(new Behaviors.Select(host, visualInstance, handleInstance));
            this.InitializeBehavior(new SelectAll(host, null));
            this.InitializeBehavior(new Multiselect(host, visualInstance));
            this.InitializeBehavior(new MarqueeSelect(host, visualInstance, handleInstance));
            this.InitializeBehavior(new DeselectAll(host));
            this.InitializeBehavior(new Remove(host));

            // Default that saved settings, when present, overwrite below.
            this.IsExtendEnd = true;
            // Must run before the settings block, because both branches derive _newLength from
            // CurrentLength.
            this.CurrentLength = this.GetSelectedElementsLength();

            var settings = host.EditingSource.SettingsSource.PatternEditorSettings.GetSettings<ToolSettings>();
            if (settings == null)
            {
                this._newLength = this.CurrentLength * (this._newLengthPercent / 100.0);
            }
            else
            {
                this._newLengthPercent = settings.LengthPercent;
                this._newLength = this.CurrentLength * (this._newLengthPercent / 100.0);
                this.IsExtendStart = settings.ExtendStart;
                this.IsExtendEnd = settings.ExtendEnd;
                this.IsStayConnected = settings.StayConnected;
            }
        }
        #endregion
        #region Properties

        public override string Name
        {
            get { return Quaneren.Presentation.Core.Properties.Resources.SetLengthTool; }
        }

        public override string Description
        {
            get { return Quaneren.Presentation.Core.Properties.Resources.SetLengthToolDescription; }
        }

        public override object View
        {
            // Created on first access and reused, with this tool as its binding context.
            get { return this._view ?? (this._view = new ToolPanelView { DataContext = this }); }
        }

        public override string ImageName
        {
            get { return "Length"; }
        }
        #endregion
        #region Methods

        public override void Cleanup()
        {
            // When no ToolSettings exist, nothing is written or saved and only the base cleanup
            // runs.
            var settings = this.Host.EditingSource.SettingsSource.PatternEditorSettings.GetSettings<ToolSettings>();
            if (settings != null)
            {
                // Each option is written back only if its matching update flag is set, so options
                // whose flag is off keep their stored values.
                if (settings.LengthPercentUpdate)
                {
                    settings.LengthPercent = this._newLengthPercent;
                }
                if (settings.ExtendUpdate)
                {
                    settings.ExtendStart = this.IsExtendStart;
                    settings.ExtendEnd = this.IsExtendEnd;
                }
                if (settings.StayConnectedUpdate)
                {
                    settings.StayConnected = this.IsStayConnected;
                }

                this.Host.EditingSource.SettingsSource.Save();
            }

            base.Cleanup();
        }

        private static ContinuousEntity AsContinuousEntity(EntityVisual visual) => (ContinuousEntity)visual.Entity;

        private double GetSelectedElementsLength()
        {
            // Sums the arc lengths of selected interactable continuous visuals; an empty selection
            // gives 0, which stops NewLength from updating the percentage.
            return this.Host.Visuals.SelectedInteractable.Where(IsContinuous).Select(AsContinuousEntity).Sum(e => e.GetArcLength());
        }
        #endregion
        #region Event Handling

        protected override void OnSelectionChanged(object sender, EventArgs e)
        {
            this.CurrentLength = this.GetSelectedElementsLength();
            // The percentage is kept and the absolute length follows the new selection, e.g. 150%
            // of a new 20-unit selection gives 30.
            this._newLength = this.CurrentLength * (this._newLengthPercent / 100.0);

            this.RaisePropertyChanged(() => this.CurrentLength);
            this.RaisePropertyChanged(() => this.NewLength);
        }
        #endregion
        #region Private Processing

        private static Point2d GetScalePoint(ContinuousEntity entity, bool isExtendingStart)
        {
            // Returns the end that stays fixed: extending the start keeps End in place, otherwise
            // Start. For a line (0,0)-(10,0) with scalar 1.2 and no start extension, Start stays
            // and End moves to (12,0).
            return isExtendingStart ? entity.End : entity.Start;
        }

        private static Transform2d GetScaleTransform(Point2d point, double scale)
        {
            // Shifts point to the origin, scales and shifts back, so the scale is applied about
            // point.
            var transform = new Transform2d();
            transform.Translate(-point);
            transform.Scale(scale);
            transform.Translate(point);

            return transform;
        }

        private static bool IsConnected(EntityVisual visual, Point2d point)
        {
            var entity = AsContinuousEntity(visual);

            // Touching means either endpoint lies within 0.001 of point.
            return entity.Start.IsWithinCircle(point, 0.001) ||
                   entity.End.IsWithinCircle(point, 0.001);
        }

        private static IEnumerable<ConcurrentReplaceEntityContainer> MakeScaledConnectedEntities(IConcurrentBatchProvider batchProvider)
        {
            var tool = (Tool)batchProvider;
            // The connected path handles exactly one locked visual; any other count yields
            // nothing, so MakeScaledEntities falls back to independent scaling.
            if (tool.LockedVisuals.Count != 1)
            {
                yield break;
            }

            var selectedVisual = tool.LockedVisuals[0];
            var selectedEntity = (ContinuousEntity)selectedVisual.Entity;

            // The end that moves: the start when extending the start, otherwise the end.
            var connectedPoint = tool.IsExtendStart ? selectedEntity.Start : selectedEntity.End;

            var connectedVisuals =
                tool.Host.Visuals.UnselectedInteractable.Where(IsContinuous).Where(v => v != selectedVisual).Where(v => IsConnected(v, connectedPoint)).ToArray();

            // Works only when exactly one other unselected continuous visual touches the moving
            // end; zero or several neighbours give no result.
            if (connectedVisuals.Length != 1)
            {
                yield break;
            }

            // Make a circle around the fixed end of the selected entity whose
            // radius is the entity's scaled length.
            //
            var scalePoint = GetScalePoint(AsContinuousEntity(selectedVisual), false);
            // Scaling about Start even when the start is the end being extended does not change
            // the chord length measured below, which is all this clone is used for.
            var scaleTransform = GetScaleTransform(scalePoint, tool.Scalar);

            var entity = (ContinuousEntity)selectedVisual.Entity.Clone();
            entity.Transform(scaleTransform);

            // The chord between the scaled endpoints, i.e. the original chord times Scalar: a
            // 10-unit chord at scalar 1.5 gives radius 15.
            var scaleLength = (entity.End - entity.Start).Abs();
            var firstCircleGeometry = new Circle2d(tool.IsExtendStart ? selectedEntity.End : selectedEntity.Start, scaleLength);

            // Make a geometry representation of the second circle.
            //
            var otherVisual = connectedVisuals[0];
            var otherEntity = AsContinuousEntity(otherVisual);

            // Radius is the neighbour's chord length, so the shared point can move without
            // changing that entity's length.
            var circleRadius = (otherEntity.End.IsWithinCircle(connectedPoint, 0.001)
                ? otherEntity.End - otherEntity.Start
                : otherEntity.Start - otherEntity.End).Abs();

            // Centred at the neighbour's far end, the one not touching connectedPoint.
            var secondCircleGeometry = new Circle2d(
                otherEntity.Start.IsWithinCircle(connectedPoint, 0.001) ? otherEntity.End : otherEntity.Start, circleRadius);

            // Intersect the circles, within a tolerance.
            //
            var tvs = firstCircleGeometry.GetIntersectionTvals(secondCircleGeometry, 0.001);
            // No intersection or a NaN parameter yields nothing, which makes MakeScaledEntities
            // use plain scaling instead.
            if (tvs.Count == 0
                || tvs.Any(double.IsNaN))
            {
                yield break;
            }

            Point2d intersectionPoint;
            if (tvs.Count == 1)
            {
                intersectionPoint = firstCircleGeometry.AtT(tvs[0]);
            }
            else
            {
                // Distinguish one intersection point from the other by using the
                // point connected to the candidate entity being modified.
                //
                var p0 = firstCircleGeometry.AtT(tvs[0]);
                var p1 = firstCircleGeometry.AtT(tvs[1]);

                var d0 = connectedPoint.DistanceTo(p0);
                var d1 = connectedPoint.DistanceTo(p1);

                // Picks the intersection nearer the current joint, so the pair bends as little as
                // possible; ties go to p1.
                intersectionPoint = d0 < d1 ? p0 : p1;

                // Make a scaled entity from the candidate (connected) entity.
                //
                var candidateVisual = connectedVisuals[0];

                var candidateEntity = AsContinuousEntity(candidateVisual);

                var candidateStartHandle = candidateVisual.Handles.First(h => h.PointType == GeometryPointType.Start);
                var candidateEndHandle = candidateVisual.Handles.First(h => h.PointType == GeometryPointType.End);

                // Whichever handle lies at the joint; if the start handle is not within 0.001 of
                // it, the end handle is used.
                var candidateHandle = candidateStartHandle.Point.IsWithinCircle(connectedPoint, 0.001)
                    ? candidateStartHandle
                    : candidateEndHandle;

                // Displacement from the neighbour's joint handle to the new joint position, passed
                // to MakeScaledEntity with that handle.
                var candidateSubTransform = intersectionPoint - candidateHandle.Point;

                var candidatePrime = HelperMethods.MakeScaledEntity(candidateEntity, candidateHandle, candidateSubTransform);

                yield return new ConcurrentReplaceEntityContainer(candidateVisual, candidateVisual.Entity, candidatePrime);
            }

            // Make a scaled entity from the selected entity.
            //
            var selectedHandle = tool.IsExtendStart
                ? selectedVisual.Handles.First(h => h.PointType == GeometryPointType.Start)
                : selectedVisual.Handles.First(h => h.PointType == GeometryPointType.End);

            // Moves the selected entity's extending end from the joint to the intersection.
            var selectedSubTransform = intersectionPoint - connectedPoint;

            var entityPrime = HelperMethods.MakeScaledEntity(selectedEntity, selectedHandle, selectedSubTransform);

            yield return new ConcurrentReplaceEntityContainer(selectedVisual, selectedVisual.Entity, entityPrime);
        }

        private static IEnumerable<ConcurrentReplaceEntityContainer> MakeScaledEntities(IConcurrentBatchProvider batchProvider)
        {
            var tool = (Tool)batchProvider;
            if (tool.IsStayConnected)
            {
                // Materialised so an empty result can be detected before anything is yielded.
                var connectedEntities = MakeScaledConnectedEntities(batchProvider).ToArray();
                if (connectedEntities.Length > 0)
                {
                    foreach (var connectedEntity in connectedEntities)
                    {
                        yield return connectedEntity;
                    }

                    yield break;
                }
            }

            // Read once so every entity in this batch uses the same factor.
            var scalar = tool.Scalar;

            foreach (var v in tool.LockedVisuals.Where(IsContinuous))
            {
                var scalePoint = GetScalePoint(AsContinuousEntity(v), tool.IsExtendStart);
                var scaleTransform = GetScaleTransform(scalePoint, scalar);

                // The clone is transformed so the visual's current entity stays as it was and can
                // be passed as the old entity.
                var mirrorEntity = v.Entity.Clone();
                mirrorEntity.Transform(scaleTransform);

                yield return new ConcurrentReplaceEntityContainer(v, v.Entity, mirrorEntity);
            }
        }

        protected override void Preview()
        {
            base.Preview();
            // Runs the base preview first, then adds scaled entities only when the preview is
            // shown and the edit is acceptable.
            if (!this._isPreviewing || !this.CanAccept())
            {
                return;
            }

            this.Scalar = this._newLengthPercent / 100.0;

            // Scalar and LockedVisuals must be set before MakeScaledEntities runs, since it reads
            // both from the tool; they are cleared again afterwards.
            this.LockedVisuals = this.Host.Visuals.SelectedInteractable.ToList().AsReadOnly();
            foreach (var scaledEntity in MakeScaledEntities(this))
            {
                this.AddPreviewEntity(scaledEntity.NewEntity);
            }

            this.LockedVisuals = null;
        }

        private void ReplaceInHost(IEnumerable<ConcurrentReplaceEntityContainer> entities)
        {
            foreach (var entity in entities)
            {
                // Entries without a visual are added as selected; otherwise the new entity keeps
                // the old visual's selection state.
                var isSelected = true;
                if (entity.Visual != null)
                {
                    this.Host.RemoveVisual(entity.Visual);
                    isSelected = entity.Visual.IsSelected;
                }

                this.Host.AddVisual(entity.NewEntity, isSelected, true);
            }

            // Releases the selection snapshot taken in Accept once replacements are applied.
            this.LockedVisuals = null;
        }
        #endregion
        #region Commands

        protected override void Accept()
        {
            base.Accept();

            this.Scalar = this._newLengthPercent / 100.0;
            this.LockedVisuals = this.Host.Visuals.SelectedInteractable.ToList().AsReadOnly();
            // Existing preview entities are cleared before the real replacement starts.
            this.ClearPreview();

            // Record and Stop bracket the Replace call, and Stop receives the undo header text.
            this.Host.UndoRedo.Record();

            this.Host.PatternManager.Replace(this, MakeScaledEntities, this.ReplaceInHost);

            this.Host.UndoRedo.Stop(Quaneren.Presentation.Core.Properties.Resources.SetLengthUndoHeader);

            // Queued on the dispatcher, so selection listeners run after the current call returns
            // rather than during it.
            this.Host.Dispatcher.BeginInvoke((Action)this.Host.OnSelectedChanged);
        }

        /// <summary>
        /// Requires a selection and a percentage that is neither 0 nor 100 (within 1e-12), since
        /// those would collapse the entities or change nothing.
        /// </summary>
        protected override bool CanAccept() => this.Host.Visuals.SelectedInteractable.Any() && Math.Abs(this._newLengthPercent) > 1e-12
                                               && Math.Abs(this._newLengthPercent - 100.0) > 1e-12;
        #endregion
        #region Option Properties

        public double CurrentLength { get; private set; }

        public double NewLength
        {
            get { return this._newLength; }
            set
            {
                this.Set(() => this.NewLength, ref this._newLength, value);
                // With a zero current length the percentage is left as it was, avoiding a division
                // by zero; otherwise e.g. current 50 and new 75 give 150%.
                if (Math.Abs(this.CurrentLength) > 1e-12)
                {
                    this._newLengthPercent = value / this.CurrentLength * 100.0;
                    this.RaisePropertyChanged(() => this.NewLengthPercent);
                }

                this.AcceptCommand.RaiseCanExecuteChanged();
            }
        }

        public double NewLengthPercent
        {
            get { return this._newLengthPercent; }
            set
            {
                this._newLengthPercent = value;
                // Setting the percentage always recomputes the absolute length, and both changes
                // are raised for the panel.
                this._newLength = this.CurrentLength * (this._newLengthPercent / 100.0);
                this.RaisePropertyChanged(() => this.NewLengthPercent);
                this.RaisePropertyChanged(() => this.NewLength);

                this.AcceptCommand.RaiseCanExecuteChanged();
            }
        }

        public bool IsExtendStart { get; set; }

        public bool IsExtendEnd { get; set; }
        
        public bool IsStayConnected { get; set; }

        #endregion
        #region Panel Commands

        private void ShowPreview()
        {
            this._isPreviewing = true;
            this.Preview();
        }
        /// <summary>
        /// Created on first access and reused.
        /// </summary>
        public RelayCommand ShowPreviewCommand => this._showPreviewCommand ?? (this._showPreviewCommand = new RelayCommand(this.ShowPreview));

        private void HidePreview()
        {
            // Clears the preview entities before the flag is reset, so a later Preview call adds
            // nothing until ShowPreview runs again.
            this.ClearPreview();

            this._isPreviewing = false;
        }
        public RelayCommand HidePreviewCommand => this._hidePreviewCommand ?? (this._hidePreviewCommand = new RelayCommand(this.HidePreview));

        #endregion
        #region IConcurrentBatchProvider Implementation
        /// <summary>
        /// Snapshot of the selection used while building scaled entities; null outside Preview and
        /// Accept.
        /// </summary>
        public ReadOnlyCollection<EntityVisual> LockedVisuals { get; private set; }

        /// <summary>
        /// Null, not empty, when no snapshot is held.
        /// </summary>
        public IEnumerable<Entity> LockedEntities => this.LockedVisuals?.Select(v => v.Entity);

        public double Scalar
        {
            get { return this._scalar; }
            // Interlocked.Exchange makes each write of the double atomic.
            private set { Interlocked.Exchange(ref this._scalar, value); }
        }
        #endregion
    }
}
