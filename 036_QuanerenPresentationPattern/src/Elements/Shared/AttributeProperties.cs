/*
 * Presents one pattern entity's editable attributes (perimeter exclusion, plot priority, alignment
 * layer and fiducial role) as bindable properties, and exposes the editor and entity it was built
 * from. Getters read the current Entity. Setters never change it in place: they build a modified
 * copy with With or FiducialLayer helpers and hand old and new entities plus an operation report
 * to the editor's ReplaceEntity or ReplaceEntities. Refresh must then be called with the
 * replacement entity so the getters see it. Alignment and master-fiducial changes can also rewrite
 * other entities of the editable pattern.
 */
namespace Quaneren.Presentation.Pattern.Elements.Shared
{
    using System;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Reflection;
    using System.Windows;
    using Quaneren.Core;
    using Quaneren.Core.Entities;
    using Quaneren.Core.Entities.Extensions;
    using Quaneren.Presentation.Pattern.Features;
    using Quaneren.Presentation.Core;
    using Quaneren.Presentation.Core.Actions;
    using Quaneren.Presentation.Core.Editors;
    using Quaneren.Presentation.Core.UndoRedo;

    /// <summary>
    /// <see cref="AttributeProperties"/> extends <see cref="Entity"/> properties.
    /// </summary>
    [Obfuscation(Exclude = true)]
    public class AttributeProperties:ObservableObject, IContentFocusable
    {
        #region Private Fields

        /// <summary>
        /// Text shown for the plot priority. It may hold input that did not parse, because the
        /// setter stores the text before validating it.
        /// </summary>
        private string _plotPriorityNumber;

        #endregion Private Fields

        #region Constructors and Initializer

        /// <summary>
        /// Initializes a new instance of the <see cref="AttributeProperties"/> class.
        /// </summary>
        /// <param name="editor">The editor interface.</param>
        /// <param name="entity">The entity.</param>
        public AttributeProperties(IPatternEditor editor, Entity entity)
        {
            Editor = editor ?? throw new ArgumentNullException(nameof(editor));
            Entity = entity ?? throw new ArgumentNullException(nameof(entity));

            // Orders 0 and -1 show as an empty box and any other order as its digits, so an Order
            // of 3 gives "3".
            _plotPriorityNumber = Entity.Order==0 || Entity.Order==-1?string.Empty:Entity.Order.ToString();
        }

        #endregion Constructors and Initializer

        #region IntentFocusable Members

        public IPatternEditor Editor { get; }

        /// <summary>
        /// Gets the entity.
        /// </summary>
        public Entity Entity { get; private set; }

        /// <summary>
        /// Raised by both Focus overloads; the overload taking a state wraps that state in
        /// FocusTargetEventArgs.
        /// </summary>
        public event EventHandler FocusRequested;

        public void Focus() {
            this.FocusRequested?.Invoke(this, EventArgs.Empty);
        }
        public void Focus(object state) {
            this.FocusRequested?.Invoke(this, new FocusTargetEventArgs(state));
        }
        #endregion IntentFocusable Members

        #region Refresh

        /// <summary>
        /// Swaps in the entity the editor produced and recomputes the priority text by the same
        /// rule as the constructor.
        /// </summary>
        public void Refresh(Entity entity) {
            this.Entity = entity;
            Set(() => PlotPriorityNumber, ref _plotPriorityNumber,Entity.Order == 0 || Entity.Order == -1 ? string.Empty : Entity.Order.ToString());
            this.RaisePropertyChanged();
        }

        #endregion Refresh

        #region Exclude From Perimeter

        /// <summary>
        /// Only a ContinuousEntity has the perimeter exclusion flag, so the option is collapsed for
        /// every other entity type.
        /// </summary>
        public Visibility ExcludeFromPerimeterVisibility {
            get {
                return this.Entity is ContinuousEntity ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Non-continuous entities are ignored. Otherwise the change goes through the editor with a
        /// report naming only the current entity.
        /// </summary>
        private void SetExcludeFromPerimeter(bool excludeFromPerimeter) {
            if (!(this.Entity is ContinuousEntity firstEntity)) {
                return;
            }

            var secondEntity = firstEntity.With(excludeFromPerimeter: excludeFromPerimeter);
            this.Editor.ReplaceEntity(this.Entity, secondEntity, new ExcludeEntitiesFromPerimeterReport(new[] {this.Entity}, excludeFromPerimeter), true);
        }

              /// <summary>
              /// Reads false for non-continuous entities. Writing asks the editor to replace the
              /// entity but does not update Entity itself.
              /// </summary>
              public bool ExcludeFromPerimeter {
            get {
                return this.Entity is ContinuousEntity e ? e.ExcludeFromPerimeter : false;
            }
            set {
                this.SetExcludeFromPerimeter(value);
            }
        }

        #endregion Exclude From Perimeter

        #region Plot Priority

        public bool IsPerimeterEntity {
            get {
                // False when the editor has no group result yet, as well as for non-continuous
                // entities.
                return this.Entity is ContinuousEntity e && (this.Editor.EntityGroupResult?.Perimeter.Contains(e) ?? false);
            }
        }

        /// <summary>
        /// An Order of 0 marks the entity where the perimeter starts.
        /// </summary>
        public bool IsPerimeterStart {
            get {
                return this.Entity.Order == 0;
            }
        }

        public Visibility PartOfPerimeterVisibility {
            get {
                return this.IsPerimeterEntity
                    ? Visibility.Visible
                    : Visibility.Collapsed;
            }
        }

        public Visibility StartOfPerimeterVisibility {
            get {
                return this.IsPerimeterStart
                    ? Visibility.Visible
                    : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// The inverse of PartOfPerimeterVisibility: the priority editor is shown only for entities
        /// outside the perimeter.
        /// </summary>
        public Visibility PlotPriorityVisibility {
            get {
                return this.IsPerimeterEntity
                    ? Visibility.Collapsed
                    : Visibility.Visible;
            }
        }

        /// <summary>
        /// Order above 0 means a plot priority is set. Switching it on sets priority 1 and
        /// switching it off sets -1, meaning no priority.
        /// </summary>
        public bool IsPlotPriorityEnabled {
            get {
                return this.Entity.Order > 0;
            }
            set {
                this.ChangePlotPriorityNumber(value?"1":"-1");
            }
        }

        /// <summary>
        /// Unparsable text is dropped with no change. Values below -1 are raised to -1, so "-5"
        /// gives -1. A value equal to the current order stops before the 0 check, so an entity
        /// already at 0 keeps it. Any other 0 becomes -1, because 0 is the perimeter start and
        /// cannot be typed in.
        /// </summary>
        private void ChangePlotPriorityNumber(string value) {
            if (!int.TryParse(value, out var intValue)) {
                return;
            }

            var safeValue = Math.Max(intValue, -1);
            if (safeValue==this.Entity.Order) {
                return;
            }
            if (safeValue == 0) {
                safeValue = -1;
            }
            var newEntity = this.Entity.With(order: safeValue);

            this.Editor.ReplaceEntity(this.Entity,newEntity,new Features.Plotting.PlotPriorityChangeReport(this.Entity,safeValue), true);
        }

        public string PlotPriorityNumber {
            get {
                return _plotPriorityNumber;
            }
            set {
                // Unchanged text is skipped so rebinding the same value sends nothing to the
                // editor.
                if (_plotPriorityNumber == value) {
                    return;
                }
                Set(() => PlotPriorityNumber, ref _plotPriorityNumber,value);
                ChangePlotPriorityNumber(value);
            }
        }

        #endregion Plot Priority

        #region Alignment

        public Visibility AlignmentVisibility {
            get {
                return this.Entity.IsAlignableEntity() ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Maps the entity's alignment layer to a type: order 0 is primary and order 1 is
        /// secondary. It throws if the entity carries more than one alignment layer or a layer with
        /// any other order.
        /// </summary>
        private AlignmentLayerType GetAlignmentLayerType() {
            if (!this.Entity.IsAlignableEntity()) {
                return AlignmentLayerType.None;
            }

            var layers = this.Entity.SecondaryLayers.OfType<AlignmentLayer>().ToList();
            if (layers.Count > 1) {
                throw new NotSupportedException("There can be only a single alignment layer on a given entity.");
            }
            if (layers.Count == 0) {
                return AlignmentLayerType.None;
            }

            switch (layers[0].Order) {
                case 0: return AlignmentLayerType.Primary;
                case 1: return AlignmentLayerType.Secondary;
                default: throw new NotSupportedException("Order number not supported for alignment layer.");
            }
        }

        /// <summary>
        /// None yields null, which SetAlignmentLayerByType reads as a request to clear the layer.
        /// </summary>
        private static AlignmentLayer GetAlignmentLayer(AlignmentLayerType type) {
            switch (type) {
                case AlignmentLayerType.None: return null;
                case AlignmentLayerType.Primary: return AlignmentLayer.DefaultAlignmentLayer(0);
                case AlignmentLayerType.Secondary: return AlignmentLayer.DefaultAlignmentLayer(1);
                default: throw new ArgumentOutOfRangeException(nameof(type), type, null);
            }
        }

        private static OperationReport GetAlignmentReport(AlignmentLayerType type, System.Collections.Generic.IEnumerable<Entity> oldEntities, System.Collections.Generic.IEnumerable<Entity> newEntities) {
            switch (type) {
                case AlignmentLayerType.None: return new ClearEntityAlignmentReport(oldEntities, newEntities);
                case AlignmentLayerType.Primary: return new SetEntityAsPrimaryAlignmentReport(oldEntities, newEntities);
                case AlignmentLayerType.Secondary: return new SetEntityAsSecondaryAlignmentReport(oldEntities, newEntities);
                default: throw new ArgumentOutOfRangeException(nameof(type), type, null);
            }
        }

        private static Entity ClearAlignmentLayerFromEntity(Entity entity) {
            // Keeps every other secondary layer and drops only alignment layers.
            var layers = entity.SecondaryLayers.Where(l => !(l is AlignmentLayer)).ToList();
            return entity.With(secondaryLayers: layers.AsReadOnly());
        }

        private static Entity AddAlignmentLayerToEntity(Entity entity, AlignmentLayer layer) {
            // Removes any existing alignment layer before appending, so the entity ends with
            // exactly one.
            var layers = entity.SecondaryLayers.Where(l => !(l is AlignmentLayer)).ToList();
            layers.Add(layer);
            return entity.With(secondaryLayers: layers.AsReadOnly());
        }

        private void SetAlignmentLayerByType(AlignmentLayerType type) {
            if (!this.Entity.IsAlignableEntity()) {
                return;
            }

            var layer = GetAlignmentLayer(type);
            if (layer == null) {
                var newEntity = ClearAlignmentLayerFromEntity(this.Entity);
                this.Editor.ReplaceEntity(this.Entity, newEntity, new ClearEntityAlignmentReport(new []{this.Entity}, new[] {newEntity}), true);
                return;
            }
            // Each alignment layer belongs to one entity at a time. Every other pattern entity
            // holding the same layer is collected, with the current entity placed last. The new
            // list is built in the same order, with those entities cleared and the current entity
            // given the layer, so old and new entities pair up by position in one replacement.
            var oldEntities = this.Editor.EditingSource.EditablePattern.Entities.Where(e => e.HasAlignmentLayer(layer) && !Equals(e, this.Entity)).Concat(new[] {this.Entity}).ToList().AsReadOnly();
            var newEntities = oldEntities.Except(new[] {this.Entity}).Select(ClearAlignmentLayerFromEntity).Concat(new[] {AddAlignmentLayerToEntity(this.Entity, layer)}).ToList().AsReadOnly();

            this.Editor.ReplaceEntities(oldEntities, newEntities, GetAlignmentReport(type, oldEntities, newEntities), false, true);
        }


        public AlignmentLayerType SelectedAlignmentLayerType {
            get {
                return GetAlignmentLayerType();
            }
            set {
                SetAlignmentLayerByType(value);
            }
        }
        #endregion Alignment

        #region Fiducial

        public Visibility FiducialVisibility {
            get {
                return FiducialLayer.EntityCanBeFiducial(this.Entity) ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Finds the first master fiducial in the pattern and builds a copy of it that is still a
        /// fiducial but no longer the master. It returns null when there is no master.
        /// </summary>
        private ChangeMasterFiducialResult GetCurrentMasterFiducialAsMinion() {
            var masterFiducial = FiducialLayer.GetFiducialEntities(this.Editor.EditingSource.EditablePattern.Entities).FirstOrDefault(FiducialLayer.EntityIsMasterFiducial);
            if (masterFiducial == null) {
                return null;
            }
            var minionEntity = FiducialLayer.SetEntityAsFiducial(masterFiducial, true, false);
            return new ChangeMasterFiducialResult(masterFiducial, minionEntity);
        }

        /// <summary>
        /// Entities that cannot be fiducials are ignored. Only a request to make this entity the
        /// master demotes the current master. That demoted pair is appended to the lists, so both
        /// entities change in a single replacement with a single report.
        /// </summary>
        private void SetFiducial(bool isFiducial, bool isMaster = false) {
            if (!FiducialLayer.EntityCanBeFiducial(this.Entity)) {
                return;
            }
            var oldEntities = new System.Collections.Generic.List<Entity>() {this.Entity};
            var changeMasterResult = isFiducial & isMaster ? GetCurrentMasterFiducialAsMinion() : null;

            var newEntity = FiducialLayer.SetEntityAsFiducial(this.Entity, isFiducial, isMaster);
            var newEntities = new System.Collections.Generic.List<Entity>() {newEntity};

            OperationReport report;
            if (!isFiducial)
            {
                report = new ClearEntityAsFiducialReport(oldEntities, newEntities);
            }
            else
            {
                if (changeMasterResult != null) {
                    oldEntities.Add(changeMasterResult.OldEntity);
                    newEntities.Add(changeMasterResult.NewEntity);
                }
                report = new SetEntityAsFiducialReport(oldEntities, newEntities, isMaster);
            }

            this.Editor.ReplaceEntities(oldEntities.AsReadOnly(), newEntities.AsReadOnly(), report,false, true);
        }

        /// <summary>
        /// Reading shows Yes for any fiducial, master or not. Writing never passes the master flag,
        /// so Yes always sets a non-master fiducial. Values other than Yes or No throw.
        /// </summary>
        public FiducialOption SelectedFiducialOption {
            get {
                return FiducialLayer.EntityIsFiducial(this.Entity, out var _) ? FiducialOption.Yes : FiducialOption.No;
            }
            set {
                switch (value)
                {
                    case FiducialOption.No:
                        this.SetFiducial(false);
                        break;
                    case FiducialOption.Yes:
                        this.SetFiducial(true);
                        break;
                    default: throw new ArgumentOutOfRangeException(nameof(value), value, null);
                }
            }
        }

        #endregion Fiducial
    }
}
