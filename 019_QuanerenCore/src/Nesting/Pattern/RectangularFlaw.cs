/*
 * Models a rectangular flaw as a center, a length along the x axis, a width along the y axis and a
 * rotation, and turns it into nesting geometry. GetNestingPerimeter builds the axis-aligned
 * polygon and rotates it about the center. GetPerimeterResult builds a matching RectangleEntity
 * from its rotated bottom-left corner. An instance never changes after construction, and each With
 * method returns a new flaw.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Runtime.Serialization;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;

namespace Quaneren.Core.Nesting.Pattern
{
    [DataContract(Namespace = "http://quaneren.com/xml/nesting")]
    [Obfuscation(Exclude = true)]
    [Serializable]
    public class RectangularFlaw : Flaw
    {
        /// <summary>
        /// Not a data member, so it is created on first access, including after deserialization.
        /// </summary>
        private PerimeterOptions _perimeterOptions;

        [DataMember(Name = "Center")]
        private readonly Point2d _center;

        [DataMember(Name = "Width")]
        private readonly PositiveDouble _width;

        [DataMember(Name = "Length")]
        private readonly PositiveDouble _length;

        [DataMember(Name = "Rotation")]
        private readonly double _rotation;

        public RectangularFlaw(Point2d center, PositiveDouble width, PositiveDouble length, double rotation)
        {
            _center = center;
            _width = width;
            _length = length;
            _rotation = rotation;
        }

        public RectangularFlaw(Geometry.Geometry geometry)
        {
            // Only the bounding box is kept: its height becomes Width, its width becomes Length,
            // and the rotation is zero.
            RectangularBounds bounds = geometry.GetBounds();
            _center = bounds.Center;
            _width = new PositiveDouble(bounds.Height);
            _length = new PositiveDouble(bounds.Width);
            _rotation = 0.0;
        }

        public override PerimeterType PerimeterType => PerimeterType.Box;

        public override PerimeterOptions PerimeterOptions =>
            _perimeterOptions ?? (_perimeterOptions = new PerimeterOptions(true));

        public override Poly2d GetNestingPerimeter()
        {
            // Length gives the x half-size and Width the y half-size. For center (10,5), length 4
            // and width 2, the corners are (12,6) and (8,4).
            var halfsizes = new Point2d(Length / 2, Width / 2);

            var rect = new RectangularBounds(new[] { Center + halfsizes, Center + -halfsizes });
            var polys = rect.AsPoly;

            // Moves the center to the origin, rotates, and moves it back. Applied in that order,
            // the rectangle turns about its own center rather than about the origin.
            var move = new Transform2d();
            move.Translate(-Center);
            move.Rotate(Rotation);
            move.Translate(Center);

            return (Poly2d)polys.Transform(move).Result;
        }

        public override PerimeterResult GetPerimeterResult()
        {
            var entityLayer = new Layer();

            var hLength = Length / 2d;
            var hWidth = Width / 2d;
            var rotatedHalfsizes = new Point2d(hLength, hWidth);
            // Rotating the half-size vector gives the offset from the center to the rotated
            // top-right corner. Subtracting it yields the rotated bottom-left corner that
            // RectangleEntity is anchored at. With zero rotation and the example above, that
            // corner is (8,4).
            rotatedHalfsizes = rotatedHalfsizes.Rotate(Rotation);

            var bl = Center + -rotatedHalfsizes;
            var entities = new List<ContinuousEntity>
            {
                new RectangleEntity(entityLayer, new List<Layer>().AsReadOnly(), new Seam(entityLayer, 0d, SeamStyle.Extend), new List<DynamicEntity>().AsReadOnly(), bl, Length, Width, Rotation, CircularDirection.Counterclockwise)
            };

            return new PerimeterResult(new ReadOnlyCollection<ContinuousEntity>(entities), new List<Entity>().AsReadOnly());
        }

        /// <summary>
        /// A fixed color: every rectangular flaw reports red.
        /// </summary>
        public HSLColor Color => HSLColor.Red;

        public Point2d Center => _center;

        public RectangularFlaw WithCenter(Point2d center)
        {
            return new RectangularFlaw(center, Width, Length, Rotation);
        }

        public PositiveDouble Width => _width;

        public RectangularFlaw WithWidth(PositiveDouble width)
        {
            return new RectangularFlaw(Center, width, Length, Rotation);
        }

        public PositiveDouble Length => _length;

        public RectangularFlaw WithLength(PositiveDouble length)
        {
            return new RectangularFlaw(Center, Width, length, Rotation);
        }

        public double Rotation => _rotation;

        public RectangularFlaw WithRotation(double rotation)
        {
            return new RectangularFlaw(Center, Width, Length, rotation);
        }
    }
}
