/*
 * Builds the WPF geometry and path that draw a point entity from its absolute primitives, with the
 * stroke taken from the tool brush the base builder supplies. Make is the usual entry point. It
 * calls MakeGeometry, which groups the primitive figures into one or two path geometries under a
 * shared matrix transform.
 */
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.VisualModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using Quaneren.Core;
using Quaneren.Core.Plotting;
using Path = System.Windows.Shapes.Path;
using Point = System.Windows.Point;

namespace Quaneren.Presentation.Core.GeometryBuilders.Points
{
	internal sealed class PointBuilder : GeometryBuilder, IGeometryBuilder
	{
		private readonly PointEntity _entity;

		public PointBuilder(PointEntity entity, IToolMapSource toolMapSource) : base(entity, toolMapSource)
		{
			_entity = entity;
		}

		public PathSegment MakeSegment()
		{
			return null;
		}

		public IEnumerable<PathSegment> MakeSegments()
		{
			throw new NotSupportedException();
		}

		public PathFigure MakeFigure()
		{
			throw new NotSupportedException();
		}

		public IEnumerable<PathFigure> MakeFigures()
		{
			// All absolute primitives become figures in a single pass, with no split into groups.
			return GetPrimitiveFigures(_entity.AbsolutePrimitives, ToolMapSource);
		}

		public Geometry MakeGeometry()
		{
			// The empty MatrixTransform gives the group its own transform object, which callers
			// can later change.
			var ret = new GeometryGroup
			{
				Transform = new MatrixTransform()
			};

            var vertices = _entity.AbsolutePrimitives.ToList();

            // With more than two primitives, the last two form one child geometry and the rest
            // form a second: five primitives give a child of two, then a child of three.
            if (vertices.Count > 2)
            {
                var skippable = vertices.Skip(vertices.Count - 2);
                var takable = vertices.Take(vertices.Count - 2);

                ret.Children.Add(new PathGeometry(GetPrimitiveFigures(skippable, ToolMapSource)));

                //check toolmap, see if we have a tool
                if (ToolMapSource.ToolMap != null && ToolMapSource.ToolMap.ContainsKey(_entity.Layer))
                {
                    ret.Children.Add(new PathGeometry(GetPrimitiveFigures(takable, ToolMapSource)));
                }
                else
                {
                    ret.Children.Add(new PathGeometry(GetPrimitiveFigures(takable, ToolMapSource)));
                }
            }
            else
            {
                // With two or fewer primitives, a single child holds every figure.
                ret.Children.Add(new PathGeometry(GetPrimitiveFigures(_entity.AbsolutePrimitives, ToolMapSource)));
            }

			return ret;
		}

		public Path Make()
		{
			// An entity with no primitives draws nothing, so null is returned rather than an empty
			// path.
			if (!_entity.AbsolutePrimitives.Any())
				return null;

			var shape = new Path
			{
				Data = MakeGeometry(),
				Fill = Brushes.Transparent,
				Stroke = ToolBrush,
				StrokeThickness = 1,
				StrokeLineJoin = PenLineJoin.Round,
				StrokeStartLineCap = PenLineCap.Round,
				StrokeEndLineCap = PenLineCap.Round
			};

			return shape;
		}
	}
}
