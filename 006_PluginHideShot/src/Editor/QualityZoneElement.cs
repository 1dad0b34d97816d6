/*
 * Holds one graded quality zone as a polygon perimeter paired with its Grade, placed at the
 * origin, with bounds computed on demand.
 */
using System;
using System.Collections.Generic;

using Quaneren.Core.Geometry;
using Quaneren.Core.Nesting.Grades;
using Quaneren.Presentation.Imaging;

namespace Plugin.HideShot.Editor
{
    public sealed class QualityZoneElement : Element
    {
        private RectangularBounds _bounds;

        public QualityZoneElement( IReadOnlyList<Point2d> perimeter, Grade grade )
                : base( Point2d.Zero )
        {
            Perimeter = perimeter;
            Grade = grade;
        }

        public Grade Grade { get; }

        public IReadOnlyList<Point2d> Perimeter { get; }

        public RectangularBounds Bounds
        {
            get
            {
                // Computed once on first access, as the perimeter's bounding rectangle translated
                // by Location, and then reused from _bounds.
                if( _bounds == null )
                {
                    Transform2d transform = new Transform2d( );
                    transform.Translate( Location );
                    _bounds = new RectangularBounds( Perimeter ).Transform( transform );
                }

                return _bounds;
            }
        }

        public override Element With( Point2d location )
        {
            // Moving a zone is not supported, so no relocated copy is made from this element.
            throw new NotSupportedException( );
        }
    }
}
