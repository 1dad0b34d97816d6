using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;

namespace Quaneren.Core.Nesting.Pattern
{
    /// <summary>
    /// One placed copy of a pattern in a nest. The source geometry is rotated by Rotation, mirrored
    /// by Flip, then moved to Location. Copies never change; the With methods return new copies that
    /// keep the Id, while Clone gives a new Id.
    /// </summary>
    [DataContract(Name = "Copy", Namespace = "http://quaneren.com/xml/nesting")]
    [ObfuscationAttribute(Exclude = true)]
    public class Copy : IRectangularBoundsProvider, IPerimeterProvider
    {
        [DataMember(Name = "Source", Order = 10)]
        private readonly Core.Pattern _source;

        [DataMember(Name = "Location", Order = 20)]
        private readonly Point2d _location;

        [DataMember(Name = "Rotation", Order = 30)]
        private readonly double _rotation;

        [DataMember(Name = "Flip", Order = 40)]
        private readonly Axis _flip;

        [DataMember(Name = "Id", Order = 50)]
        private readonly Guid _id;

        /// <summary>
        /// Not a data member: rebuilt from the source on first use after loading.
        /// </summary>
        private Poly2d _nestingPerimeter;

        /// <summary>
        /// An empty id gives the copy a new one.
        /// </summary>
        public Copy(Core.Pattern source, Point2d location, double rotation = 0, Axis flip = Axis.None, Guid id = default(Guid))
        {
            _source = source;
            _location = location;
            _rotation = rotation;
            _flip = flip;
            _id = id == Guid.Empty ? Guid.NewGuid() : id;
        }

        public Core.Pattern Source => _source;

        public Point2d Location => _location;

        public double Rotation => _rotation;

        public Axis Flip => _flip;

        public Guid Id => _id;

        public PerimeterType PerimeterType => _source.PerimeterType;

        public PerimeterOptions PerimeterOptions => _source.PerimeterOptions;

        #region Transform

        /// <summary>
        /// Rotation first, then the flip (negating the flipped axes), then the move to the location.
        /// </summary>
        public static Transform2d GetCopyTransform(Point2d location, double rotation, Axis flip)
        {
            var transform = new Transform2d();
            transform.Rotate(rotation);
            if (flip != Axis.None)
            {
                transform.Scale(flip.HasFlag(Axis.X) ? -1.0 : 1.0, flip.HasFlag(Axis.Y) ? -1.0 : 1.0);
            }
            transform.Translate(location);
            return transform;
        }

        /// <summary>
        /// The transform from the source's own coordinates to the nest.
        /// </summary>
        public Transform2d GetCopyTransform()
        {
            return GetCopyTransform(_location, _rotation, _flip);
        }

        /// <summary>
        /// A copy flipped on one axis turns the other way in its own frame.
        /// </summary>
        private bool IsMirrored => _flip.HasFlag(Axis.X) != _flip.HasFlag(Axis.Y);

        /// <summary>
        /// Moves the copy by the transform: the location is transformed and the turn of the transform
        /// is added to the rotation. The flip is kept.
        /// </summary>
        public Copy Transform(ITransform2d transform)
        {
            Point2d location = transform.Transform(_location);
            Point2d xAxis = transform.Transform(_location + new Point2d(1, 0)) - location;
            double turn = xAxis.Angle;
            return new Copy(_source, location, _rotation + (IsMirrored ? -turn : turn), _flip, _id);
        }

        /// <summary>
        /// The entity turned by the copy's rotation and flip about the source origin, without the move
        /// to the location.
        /// </summary>
        public ContinuousEntity RotateEntity(ContinuousEntity entity)
        {
            var rotated = (ContinuousEntity)entity.Clone();
            rotated.Transform(GetCopyTransform(Point2d.Zero, _rotation, _flip));
            return rotated;
        }

        /// <summary>
        /// The source's continuous entities turned like the copy (see RotateEntity), relative to the
        /// copy's location, for snapping the copy to lines of the material.
        /// </summary>
        public IEnumerable<ContinuousEntity> GetSnappingEntities()
        {
            return _source.Entities.ContinuousEntities.Select(RotateEntity);
        }

        #endregion

        #region With

        public Copy WithSource(Core.Pattern source)
        {
            return new Copy(source, _location, _rotation, _flip, _id);
        }

        public Copy WithLocation(Point2d location)
        {
            return new Copy(_source, location, _rotation, _flip, _id);
        }

        public Copy WithRotation(double rotation)
        {
            return new Copy(_source, _location, rotation, _flip, _id);
        }

        public Copy WithFlip(Axis flip)
        {
            return new Copy(_source, _location, _rotation, flip, _id);
        }

        /// <summary>
        /// The same placement of the same source, under a new Id.
        /// </summary>
        public Copy Clone()
        {
            return new Copy(_source, _location, _rotation, _flip, Guid.Empty);
        }

        #endregion

        #region Geometry

        /// <summary>
        /// The source's nesting perimeter placed in the nest.
        /// </summary>
        public Poly2d GetNestingPerimeter()
        {
            return _nestingPerimeter ?? (_nestingPerimeter = new Poly2d(GetCopyTransform().Transform(_source.GetNestingPerimeter().Points).ToList()));
        }

        public RectangularBounds GetBounds()
        {
            return new RectangularBounds(GetNestingPerimeter().Points);
        }

        public double GetArea()
        {
            return _source.GetArea();
        }

        public PerimeterResult GetPerimeterResult()
        {
            return GetPerimeterResult(new PerimeterPathOptions());
        }

        /// <summary>
        /// The source's perimeter and internals placed in the nest, as new entities.
        /// </summary>
        public PerimeterResult GetPerimeterResult(PerimeterPathOptions options)
        {
            var result = _source.GetPerimeterResult(options);
            var transform = GetCopyTransform();
            return new PerimeterResult(
                result.Perimeter.SelectMany(e => e.GetTransformedEntities(transform)).OfType<ContinuousEntity>().ToList().AsReadOnly(),
                result.Internals.SelectMany(e => e.GetTransformedEntities(transform)).ToList().AsReadOnly());
        }

        /// <summary>
        /// The placed perimeter and internals for plotting, tagged with the source's name and this
        /// copy's Id.
        /// </summary>
        public PlotPerimeterResult GetPlotPerimeterResult(PerimeterPathOptions options)
        {
            var result = GetPerimeterResult(options);
            return new PlotPerimeterResult(new PlotPatternInfo(_source.Name, _id, false), result.Perimeter, result.Internals);
        }

        /// <summary>
        /// Every plotted entity of the copy placed in the nest, dynamic entities broken into their
        /// primitives.
        /// </summary>
        public IEnumerable<Entity> GetPrimitiveEntities()
        {
            return GetPerimeterResult().AllEntities;
        }

        /// <summary>
        /// The source's entities placed in the nest.
        /// </summary>
        public IEnumerable<Entity> AllEntitiesTransformed()
        {
            return _source.Entities.GetTransformedEntities(GetCopyTransform());
        }

        /// <summary>
        /// The source's entities as they are, in the source's coordinates.
        /// </summary>
        public IEnumerable<Entity> AllEntities()
        {
            return _source.Entities;
        }

        /// <summary>
        /// The layers of every plotted entity of the source, dynamic entities included.
        /// </summary>
        public IEnumerable<Layer> GetAllEntityLayers()
        {
            return _source.GetPerimeterResult(new PerimeterPathOptions()).AllEntities.Select(e => e.Layer).Distinct();
        }

        #endregion
    }
}
