using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;

namespace Quaneren.Core.Entities
{
    /// <summary>
    /// A marked point, such as a drill or punch position: a circle of Radius with a cross through
    /// Center, and an optional label to the right of the circle at the height of the radius.
    /// </summary>
    [Serializable]
    [Obfuscation(Exclude = true)]
    [DataContract(Name = "Point", Namespace = "http://quaneren.com/xml/entities")]
    [DebuggerDisplay("{DebuggerDisplay,nq}")]
    public class PointEntity : DiscreteEntity
    {
        [DataMember(Name = "Radius")]
        private NonnegativeDouble _radius;

        [DataMember(Name = "Label")]
        private readonly string _label;

        [NonSerialized]
        private ReadOnlyCollection<ContinuousEntity> _primitives;

        public PointEntity(Layer layer, ReadOnlyCollection<Layer> secondaryLayers, Point2d center, double rotation = 0.0,
                           NonnegativeDouble radius = default(NonnegativeDouble), string label = "", int order = -1,
                           Guid? persistentId = null, string partTemplateId = null)
            : base(layer, secondaryLayers, center, rotation, order, persistentId, partTemplateId)
        {
            _radius = radius;
            _label = label ?? string.Empty;
        }

        public PointEntity(PointEntity entity)
            : this(entity.Layer, entity.SecondaryLayers, entity.Center, entity.Rotation, entity.Radius, entity.Label,
                   entity.Order, entity.PersistentId, entity.PartTemplateId)
        {
        }

        public NonnegativeDouble Radius => _radius;

        public string Label => _label;

        private string DebuggerDisplay => $"<Point Center:{Center} Radius:{(double)_radius} Label:{_label}>";

        /// <summary>
        /// The square of the radius around the center, whatever the label or rotation.
        /// </summary>
        public RectangularBounds GetPointBounds()
        {
            var r = new Point2d(_radius, _radius);
            return new RectangularBounds(new[] { Center - r, Center + r });
        }

        public override IEnumerable<ContinuousEntity> Primitives
        {
            get
            {
                if (_primitives == null)
                {
                    var primitives = new List<ContinuousEntity>();
                    double r = _radius;
                    if (r > 0)
                    {
                        primitives.Add(new CircleEntity(Layer, ContinuousEntity.EmptySecondaryLayerCollection,
                            new Circle2d(Point2d.Zero, r, CircularDirection.Counterclockwise), null,
                            ContinuousEntity.EmptyDynamicEntityCollection));
                        primitives.AddRange(CrossHairs);
                    }

                    if (!string.IsNullOrWhiteSpace(_label) && r > 0)
                    {
                        var text = TextEntity.GetPrimitives(_label, r, Layer).ToList();
                        if (text.Any())
                        {
                            // The label starts a radius to the right of the circle.
                            var bounds = new RectangularBounds(text);
                            var tm = new Transform2d();
                            tm.Translate(2 * r - bounds.Min.X, -bounds.Center.Y);
                            foreach (var glyph in text)
                            {
                                glyph.Transform(tm);
                            }
                            primitives.AddRange(text);
                        }
                    }
                    _primitives = primitives.AsReadOnly();
                }
                return _primitives;
            }
        }

        /// <summary>
        /// The two lines of the cross, in the point's own frame (center at the origin, no rotation),
        /// each a radius long either side of the center; none for a zero radius.
        /// </summary>
        public IEnumerable<LineEntity> CrossHairs
        {
            get
            {
                double r = _radius;
                if (r <= 0)
                {
                    yield break;
                }
                yield return new LineEntity(Layer, ContinuousEntity.EmptySecondaryLayerCollection,
                    new Point2d(-r, 0), new Point2d(r, 0));
                yield return new LineEntity(Layer, ContinuousEntity.EmptySecondaryLayerCollection,
                    new Point2d(0, -r), new Point2d(0, r));
            }
        }

        /// <summary>
        /// Where the label starts, in the point's own frame: a radius right of the circle, with the
        /// label (as high as the radius) centred on the cross's horizontal line.
        /// </summary>
        public Point2d LabelLowerLeftOrigin
        {
            get
            {
                double r = _radius;
                return new Point2d(2 * r, -r / 2);
            }
        }

        public override bool Transform(ITransform2d tm)
        {
            base.Transform(tm);
            if (tm.IsResizeTransform())
            {
                _radius = new NonnegativeDouble(tm.Resize(_radius));
            }
            _primitives = null;
            _absolutePrimitives = null;
            _bounds = null;
            RaisePropertyChanged();
            return true;
        }

        /// <summary>
        /// A point is always valid; its place is all it needs.
        /// </summary>
        protected override bool IsValidWithMinimum(double minimumLength) => true;

        public override Entity Clone() => new PointEntity(this);

        protected override Entity MakeClonedEntity(Guid persistentId) => With(persistentId: persistentId);

        public override DiscreteEntity WithCenter(Point2d center) => With(center: center);

        public override DiscreteEntity WithRotation(double rotation) => With(rotation: rotation);

        public PointEntity WithRadius(NonnegativeDouble radius) => With(radius: radius);

        public override Entity With(Layer layer = null, ReadOnlyCollection<Layer> secondaryLayers = null, int? order = null,
                                    Guid? persistentId = null, string partTemplateId = null)
            => With(layer, secondaryLayers, null, null, null, null, order, persistentId, partTemplateId);

        public override DiscreteEntity With(Point2d? center = null, double? rotation = null)
            => With(null, null, center, rotation);

        public PointEntity With(Layer layer = null, ReadOnlyCollection<Layer> secondaryLayers = null, Point2d? center = null,
                                double? rotation = null, NonnegativeDouble? radius = null, string label = null, int? order = null,
                                Guid? persistentId = null, string partTemplateId = null)
            => new PointEntity(layer ?? Layer, secondaryLayers ?? SecondaryLayers, center ?? Center, rotation ?? Rotation,
                               radius ?? Radius, label ?? Label, order ?? Order, persistentId ?? PersistentId,
                               partTemplateId ?? PartTemplateId);
    }
}
