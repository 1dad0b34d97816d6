using Quaneren.Core.Geometry;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

namespace Quaneren.Core.Entities
{
    [Serializable]
    [DataContract(Namespace = "http://quaneren.com/xml/entities")]
    [DebuggerDisplay("{DebuggerDisplay,nq")]
    [Obfuscation(Exclude = true)]
    public abstract class DiscreteEntity : Entity
    {
        

        protected DiscreteEntity(Layer layer,
            ReadOnlyCollection<Layer> secondaryLayers,
            Point2d center,
            double rotation,
            int order = -1,
            System.Guid? persistentId = null,
            string partTemplateId = null) :
            base(layer, secondaryLayers, order, persistentId, partTemplateId)
        {
            Center = center;
            Rotation = rotation;
        }

        #region Absolute versions

        [DataMember]
        protected ReadOnlyCollection<ContinuousEntity> _absolutePrimitives;

        public abstract DiscreteEntity WithCenter(Point2d center);
        public abstract DiscreteEntity WithRotation(double rotation);


        /// <summary>
        /// The list of primitive <see cref="ContinuousEntity"/> objects which compose this <see cref="DiscreteEntity"/>
        ///  and their location in the "absolute" coordinate space of the layput, useful for render this <see cref="DiscreteEntity"/>.
        /// </summary>
        /// <remarks>This is a simplification where the only supported transformations of a <see cref="DiscreteEntity"/>
        /// are Center and Rotation.</remarks>
        public virtual IEnumerable<ContinuousEntity> AbsolutePrimitives
        {
            get
            {
                // Cached result is returned as is; changing Center or Rotation later does not
                // rebuild it, so a stale cache keeps the old placement.
                if (_absolutePrimitives != null) return _absolutePrimitives;

                var result = new List<ContinuousEntity>();

                // Rotation is applied before translation, so each primitive turns about the local
                // origin and then moves to Center; swapping the two would rotate around the wrong
                // point.
                var tm = new Transform2d();
                tm.Rotate(Rotation);
                tm.Translate(Center);

                // Primitives are copied before transforming so the relative shapes are never moved
                // in place.
                foreach (var p in Primitives.Select(p => p.Copy()))
                {
                    p.Transform(tm);
                    result.Add((ContinuousEntity)p);
                }

                // Cached as a read-only list; the field is a data member, so a deserialized entity
                // may arrive with it already filled.
                _absolutePrimitives = result.AsReadOnly();
                return _absolutePrimitives;
            }
        }
        #endregion

        #region fields
        [DataMember]
        protected RectangularBounds _bounds;
        #endregion
        

        #region properties

        /// <summary>
        /// The primitive <see cref="ContinuousEntity"/> entities which compose this <see cref="DiscreteEntity"/>.
        /// In the "relative" coordinate space of the <see cref="DiscreteEntity"/>.
        /// </summary>
        public abstract IEnumerable<ContinuousEntity> Primitives { get; }

        /// <summary>
        /// The center of the <see cref="DiscreteEntity"/>."/>
        /// </summary>
        /// <remarks>Model property to be set after construction.</remarks>
        [DataMember]
        public Point2d Center { get; protected set; }

        /// <summary>
        /// The rotation of the DiscreteEntity.
        /// </summary>
        /// <remarks>Model property to be set after construction.</remarks>
        [DataMember]
        public double Rotation { get; protected set; }

        


        /// <summary>
        /// Copy of this <see cref="DiscreteEntity"/>, optionally with a new center and rotation.
        /// </summary>
        /// <param name="center"></param>
        /// <param name="rotation"></param>
        /// <returns></returns>
        public abstract DiscreteEntity With(Point2d? center = null,
             double? rotation = null);



        #endregion

        public override RectangularBounds GetBounds()
        {
            // Bounds are cached from AbsolutePrimitives and share the same staleness if Center or
            // Rotation change after the first call.
            if( _bounds != null) return _bounds;

            _bounds = new RectangularBounds(AbsolutePrimitives);

            return _bounds;
        }

        public override bool Transform(ITransform2d tm)
        {
            // The transform maps the center together with the rotation direction; the new rotation
            // is taken from the angle of the resulting vector, so scaling does not affect it.
            var l = tm.Transform(Center, Rotation);

            // Both cached fields are reset here, so absolute primitives and bounds are rebuilt
            // from the new placement.
            Center = l.A;
            Rotation = l.V.Angle;
            _absolutePrimitives = null;
            _bounds = null;
            return true;
        }
    }
}
