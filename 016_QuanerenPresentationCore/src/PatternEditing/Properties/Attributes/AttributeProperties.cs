using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Extensions;
using Quaneren.Core.Geometry;
using Quaneren.Core.Plotting;
using Quaneren.Presentation.Core.PatternEditing.DataSources;
using Quaneren.Presentation.Core.PatternEditing.Tools.Attributes.Alignment;
using Quaneren.Presentation.Core.PatternEditing.Tools.Behaviors;
using Quaneren.Presentation.Core.VisualModel;
using MessageBoxButton = System.Windows.MessageBoxButton;
using Resources = Quaneren.Presentation.Core.Properties.Resources;

namespace Quaneren.Presentation.Core.PatternEditing.Properties.Attributes
{
    /// <summary>
    /// This view-model class deals with all attributes that are not specific to any given
    /// entity type.  For example, perimeter state or alignment, or what addendum an entity
    /// belongs to.
    /// </summary>
    /// <remarks>
    /// Note:  All properties must be exposed via public properties, otherwise
    /// they will not be preserved in copy/paste operations.
    /// </remarks>
    [Obfuscation(Exclude = true)]
    public class AttributeProperties : ObservableObject, IFocusable
    {
        #region Private members

        private readonly EntityVisual _visual;

        /// <summary>
        /// Order and number are read once here; a setter records a replacement through the host and
        /// never updates these fields, so the shown value stays the one from construction.
        /// </summary>
        private readonly bool _orderState;
        private readonly int _orderNumber;

        private int _selectedAlignableState;

        public const int NoAlignment = 0;
        public const int PrimaryAlignment = 1;
        public const int SecondaryAlignment = 2;

        private readonly bool _continuous;

        private readonly bool _excludeFromPerimeter;

        private readonly bool _fiducial;

        #endregion

        #region Construction / Destruction

        public AttributeProperties(IToolHost host, EntityVisual visual)
        {
            // Both dependencies are used before any property is read, so construction fails at
            // once rather than on first use.
            if (host == null || visual == null)
            {
                throw new NullReferenceException("A required dependency was null.");
            }

            // Allow operations on a property sheet to invoke methods on the host.
            Host = host;

            // Keep a reference to the entity so that we can apply property changes to it later.
            this._visual = visual;

            // Prevent any attempt to change the properties if this entity is part of the perimeter.
            bool isPerimeterEntity = host.EntityGroupResultCache != null && host.EntityGroupResultCache.Perimeter.Contains(visual.Entity);
            // Order controls stay off for perimeter entities; with no group result cache, no
            // entity counts as perimeter.
            this.OrderEnabled = !isPerimeterEntity;

            // A negative order means no order point, so order 0 still counts as ordered.
            this._orderState = visual.Entity.Order >= 0;
            this._orderNumber = visual.Entity.Order;

            this._continuous = GetIsClosedGeometry(visual.Entity);
            this.CanBeContinuous = visual.Entity is PolyEntity || visual.Entity is SplineEntity;

            // Only a continuous entity carries the exclusion flag; for any other type the flag
            // reads false.
            this.CanBeExcludedFromPerimeter = visual.Entity is ContinuousEntity;
            ContinuousEntity continuousEntity = visual.Entity as ContinuousEntity;
            this._excludeFromPerimeter = continuousEntity == null ? false : continuousEntity.ExcludeFromPerimeter;

            this.PerimeterElement = isPerimeterEntity;
            // Order 0 marks the perimeter start; the order number setter rejects values below 1,
            // so 0 cannot be set from this sheet.
            this.PerimeterStart = visual.Entity.Order == 0;

            // May throw NotSupportedException when the entity has more than one alignment layer,
            // which aborts building the sheet.
            this._selectedAlignableState = this.GetAlignableState();

            this.CanBeFiducial = FiducialLayer.EntityCanBeFiducial(visual.Entity);

            CircleEntity cEnt;
            this._fiducial = FiducialLayer.EntityIsFiducial(this.Visual.Entity, out cEnt);
        }

        #endregion

        #region Public interface

        /// <summary>Gets the tool host that owns this property sheet.</summary>
        public IToolHost Host { get; }

        /// <summary>Gets the visual whose attributes are shown.</summary>
        public EntityVisual Visual
        {
            get { return this._visual; }
        }

        /// <summary>   Request pulling focus.  </summary>
        public event EventHandler FocusRequested;

        public void Focus()
        {
            if (FocusRequested != null) FocusRequested(this, new EventArgs());
        }

        public void Focus(object state)
        {
            Focus();
        }

        /// <summary>Adds the entity.</summary>
        /// <param name="state">The state.</param>
        /// <param name="entity">The entity.</param>
        private void AddToHost(object state, Entity entity)
        {
            // The state handed back by the pattern manager is expected to be a VisualSource; any
            // other type fails this cast.
            var source = (VisualSource)state;

            // Passing true selects the replacement; the paths are rebuilt and selection listeners
            // told only after the swap.
            Host.ReplaceVisual(source.Visual, entity, true);

            Host.RebuildPaths();

            Host.OnSelectedChanged();
        }

        /// <summary>Adds the entity and does not select it.</summary>
        /// <param name="state">The state.</param>
        /// <param name="entity">The entity.</param>
        private void AddToHostDoNotSelect(object state, Entity entity)
        {
            var source = (VisualSource)state;

            // Used for other entities touched by the same edit, so the user's selection stays on
            // the edited entity.
            Host.ReplaceVisual(source.Visual, entity, false);

            Host.RebuildPaths();
        }

        /// <summary>   Gets a value indicating whether to enable the order controls.  </summary>
        public bool OrderEnabled { get; }

        private static Entity MakeEntityWithOrderState(object state)
        {
            var source = (SimpleValueSource<bool>)state;

            Entity entity = source.Visual.Entity;

            if (!source.Value)
            {
                // Turning ordering on always sets order 1, not the previous number.
                return entity.With(null, null, -1);  // -1 removes order point
            }
            else
            {
                return entity.With(null, null, 1);  // The first active point in the document
            }
        }

        /// <summary>
        /// Every change is bracketed by Record and Stop so the replacement becomes a single undo
        /// step.
        /// </summary>
        void ChangeOrder(bool orderState)
        {
            var source = new SimpleValueSource<bool>(this.Visual, orderState);

            // Record the current state.
            Host.UndoRedo.Record();

            Host.PatternManager.Replace(Visual.Entity, source, MakeEntityWithOrderState,
                this.AddToHost);

            // Stop recording undo/redo-able events.
            Host.UndoRedo.Stop("Changed order state.");
        }

        public bool OrderState
        {
            get { return this._orderState; }
            set { this.ChangeOrder(value); }
        }

        private static Entity MakeEntityWithOrderNumber(object state)
        {
            var source = (SimpleValueSource<int>)state;

            return source.Visual.Entity.With(null, null, source.Value);
        }

        void ChangeOrder(int orderNumber)
        {
            // We do not allow order number 0.
            if (orderNumber < 1)
            {
                UniformMessageBox.ShowError(Resources.InvalidOrderNumber, MessageBoxButton.OK);
                return;
            }

            var source = new SimpleValueSource<int>(this.Visual, orderNumber);

            // Record the current state.
            Host.UndoRedo.Record();

            Host.PatternManager.Replace(Visual.Entity, source, MakeEntityWithOrderNumber,
                this.AddToHost);

            // Stop recording undo/redo-able events.
            Host.UndoRedo.Stop("Changed order number.");
        }

        public int OrderNumber
        {
            get { return this._orderNumber; }
            set { this.ChangeOrder(value); }
        }

        public bool IsAlignableEntity
        {
            get { return this._visual.Entity.IsAlignableEntity(); }
        }

        /// <summary>Gets or sets the alignment, only if the entity is alignable</summary>
        public int SelectedAlignableState
        {
            get { return this._selectedAlignableState; }
            set
            {
                // Setting the current value again, or any value on a non-alignable entity, does
                // nothing.
                if (IsAlignableEntity && value != _selectedAlignableState)
                {
                    this.SetAlignment(value);
                    this._selectedAlignableState = value;
                }
            }
        }

        /// <summary>   Gets an alignment enumerator based on the state of the alignment layer.  </summary>
        /// <exception cref="NotSupportedException">   Thrown when there are multiple alignment layers.  </exception>
        private int GetAlignableState()
        {
            if (!IsAlignableEntity)
            {
                return NoAlignment;
            }

            var alignmentLayers = this._visual.Entity.SecondaryLayers.Where(l => AlignmentLayer.IsAlignmentLayer(l)).ToList();
            // Each entity may carry at most one alignment layer.
            if (alignmentLayers.Count > 1)
            {
                throw new NotSupportedException("There can be only a single alignment layer on a given entity.");
            }

            if (!alignmentLayers.Any())
            {
                return NoAlignment;
            }

            // A layer that passes the alignment test but is not an AlignmentLayer is treated as no
            // alignment.
            var alignmentLayer = alignmentLayers[0] as AlignmentLayer;
            if (alignmentLayer == null)
            {
                return NoAlignment;
            }

            // Layer order 0 maps to PrimaryAlignment (1) and order 1 to SecondaryAlignment (2),
            // matching GetAlignmentLayer.
            return alignmentLayer.Order + 1; // Order confers intent.
        }

        public void SetAlignment(int alignment)
        {
            AlignmentLayer layer = this.GetAlignmentLayer(alignment);

            // NoAlignment and any unknown value both clear the alignment.
            if (layer == null)
            {
                this.ClearAlignment();
                return;
            }

            var source = new LayerHostSource(this.Visual, this.Host, layer);

            // Other interactable entities already holding this layer; the edited visual is left
            // out so it is not cleared and then re-added.
            IEnumerable<EntityVisual> targetEntityVisuals = this.Host.Visuals.Interactable.Where(visual => visual != this.Visual && visual.Entity.HasAlignmentLayer(layer));

            // Record the current state.
            Host.UndoRedo.Record();

            // Allow only one layer of each type per document.

            foreach (EntityVisual targetEntityVisual in targetEntityVisuals.ToArray())
            {
                Host.PatternManager.Replace(targetEntityVisual.Entity, new LayerHostSource(targetEntityVisual, Host, layer), AlignmentUtilities.ClearAlignmentLayer, AddToHostDoNotSelect);
            }

            Host.PatternManager.Replace(Visual.Entity, source, AlignmentUtilities.AddAlignmentLayer,
                AddToHost);

            // Stop recording undo/redo-able events.
            Host.UndoRedo.Stop(Resources.SetAlignmentUndoHeader);
        }

        /// <summary>   Gets an alignment layer based on the integer state.  </summary>
        /// <param name="alignment">    The alignment desired.  </param>
        /// <returns>   The alignment layer.  </returns>
        private AlignmentLayer GetAlignmentLayer(int alignment)
        {
            switch (alignment)
            {
                case NoAlignment:
                    return null;
                case PrimaryAlignment:
                    return AlignmentLayer.DefaultAlignmentLayer(0);
                case SecondaryAlignment:
                    return AlignmentLayer.DefaultAlignmentLayer(1);
                // Values outside 0 to 2 fall back to no alignment rather than throwing.
                default:
                    return null;
            }
        }

        private void ClearAlignment()
        {
            // Record the current state.
            Host.UndoRedo.Record();

            Host.PatternManager.Replace(Visual.Entity, new LayerHostSource(Visual, Host, null), AlignmentUtilities.ClearAlignmentLayer,
                AddToHost);

            // Stop recording undo/redo-able events.
            Host.UndoRedo.Stop(Resources.ClearAlignmentUndoHeader);
        }

        private static Entity MakeEntityWithContinuousState(object state)
        {
            var source = (SimpleValueSource<bool>)state;

            PolyEntity poly = source.Visual.Entity as PolyEntity;
            if (poly != null)
            {
                // Closing works on a clone so the current entity stays unchanged.
                var newEntity = (PolyEntity)poly.Clone();
                if (source.Value)
                {
                    var geometry = newEntity.Geometry.Clone();
                    geometry.Close();
                    newEntity = newEntity.With(geometry: geometry);
                }
                else
                {
                    //Change the entity to open, but do not remove the original end point until a new end point is added.
                    return poly.With(geometry: new Poly2d(poly.Points.Take((poly.Geometry.Count - 1))));
                }

                return newEntity;
            }

            SplineEntity c = source.Visual.Entity as SplineEntity;
            // Anything that is neither polyline nor spline yields null.
            if (c == null)
            {
                return null;
            }

            if (source.Value)
            {
                List<Point2d> points = c.ControlPoints.ToList();
                // Closing a spline appends a copy of the first control point; e.g. 4 points become
                // 5.
                points.Add(points[0]);

                return new SplineEntity(c.Layer, c.SecondaryLayers, points, true, c.Seam, c.DynamicEntities);
            }
            else
            {
                // Change the entity to open, but do not remove the original end point until a new end point is added.
                return new SplineEntity(c.Layer, c.SecondaryLayers, c.ControlPoints.Take(c.Geometry.GetControlPointCount() - 1), false, c.Seam, c.DynamicEntities);
            }
        }

        private void ChangeGeometryCloseState(bool state)
        {
            // The same type check as CanBeContinuous, kept so the setter cannot act on other types
            // even if the view allows it.
            if (!(this.Visual.Entity is PolyEntity) && !(this.Visual.Entity is SplineEntity))
            {
                UniformMessageBox.ShowWarning("Element must be a polyline or spline to change this state.", MessageBoxButton.OK);

                return;
            }

            var source = new SimpleValueSource<bool>(this.Visual, state);

            // Record the current state.
            Host.UndoRedo.Record();

            Host.PatternManager.Replace(Visual.Entity, source, MakeEntityWithContinuousState,
                AddToHost);

            // Stop recording undo/redo-able events.
            Host.UndoRedo.Stop("Changed continuous state.");
        }

        public bool CanBeContinuous { get; }

        public bool Continuous
        {
            get { return this._continuous; }
            set { this.ChangeGeometryCloseState(value); }
        }

        private static bool GetIsClosedGeometry(Entity entity)
        {
            PolyEntity poly = entity as PolyEntity;
            if (poly != null)
            {
                return poly.IsClosed;
            }

            SplineEntity spline = entity as SplineEntity;
            if (spline != null)
            {
                return spline.IsClosed;
            }

            return false;
        }

        /// <summary>Gets a value indicating whether this instance can be excluded from perimeter.</summary>
        public bool CanBeExcludedFromPerimeter { get; }

        /// <summary>Gets a value indicating whether this instance should be excluded from the perimeter.</summary>
        public bool ExcludeFromPerimeter
        {
            get { return this._excludeFromPerimeter; }
            set { this.ChangeExcludeFromPerimeterState(value); }
        }

        private void ChangeExcludeFromPerimeterState(bool state)
        {
            // Non-continuous entities are ignored silently, with no undo step.
            if (!(this.Visual.Entity is ContinuousEntity))
                return;

            var source = new SimpleValueSource<bool>(this.Visual, state);

            // Record the current state.
            Host.UndoRedo.Record();

            Host.PatternManager.Replace(Visual.Entity, source, MakeEntityWithExcludeFromPerimeterState, AddToHost);

            // Stop recording undo/redo-able events.
            Host.UndoRedo.Stop("Changed exclude from perimeter state.");
        }

        private static Entity MakeEntityWithExcludeFromPerimeterState(object state)
        {
            var source = (SimpleValueSource<bool>)state;

            ContinuousEntity excludeable = source.Visual.Entity as ContinuousEntity;
            if (excludeable == null) return null;

            return excludeable.With(null, null, null, source.Value, null);
        }

        /// <summary>Gets a value indicating whether this <see cref="AttributeProperties"/> is perimeter.</summary>
        public bool PerimeterElement { get; }

        /// <summary>Gets a value indicating whether this entity is the perimeter's starting point.</summary>
        public bool PerimeterStart { get; }

        public bool CanBeFiducial { get; }

        /// <summary>Gets a value indicating whether this instance is a register mark.</summary>
        public bool Fiducial
        {
            get { return this._fiducial; }
            set { this.ChangeFiducialState(value); }
        }

        private void ChangeFiducialState(bool state)
        {
            // Ignored silently when the entity cannot be a register mark, so no empty undo step is
            // recorded.
            if (!this.CanBeFiducial)
                return;

            var source = new SimpleValueSource<bool>(this.Visual, state);

            Host.UndoRedo.Record();

            Host.PatternManager.Replace(
                this.Visual.Entity, source, MakeEntityWithFiducialState, this.AddToHost);

            Host.UndoRedo.Stop("Changed register mark state.");
        }

        private static Entity MakeEntityWithFiducialState(object state)
        {
            var source = (SimpleValueSource<bool>)state;

            return FiducialLayer.SetEntityAsFiducial(source.Visual.Entity, source.Value, false);
        }

        #endregion
    }
}
