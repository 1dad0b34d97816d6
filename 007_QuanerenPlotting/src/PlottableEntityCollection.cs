/*
 * Turns arbitrary drawing entities into a plottable, sorted set and offers operations on that set.
 * Construction runs every input entity through GetPlotRepresentation, which keeps the kinds a tool
 * can handle directly and breaks the rest into absolute continuous primitives. The ToolMap given
 * at construction is stored so later trims and clones can rebuild the collection through the same
 * conversion. GetTrimmedEntities cuts the set to an X range, and Transform changes the held
 * entities in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Core.Plotting;
using Quaneren.Core.Plotting.Sorting.Collections;

namespace Quaneren.Plotting
{
	/// <summary>
	/// The entities information to allow the machine to plot
	/// </summary>
	public class PlottableEntityCollection : SortedEntityCollection, IRectangularBoundsProvider
	{
		readonly ToolMap _toolMap;
		public ToolMap ToolMap => _toolMap;
		
		public PlottableEntityCollection(PlotPatternInfo plotPatternInfo)
			: base(plotPatternInfo, new List<Entity>())
		{}
		
		/// <summary>
		/// ToList forces the lazy conversion here, so an ArgumentException for an unrecognized
		/// entity type is raised by this constructor rather than later.
		/// </summary>
		public PlottableEntityCollection(PlotPatternInfo plotPatternInfo, IEnumerable<Entity> entities, ToolMap toolMap)
			: base(plotPatternInfo, GetPlotRepresentation(entities, toolMap).ToList())
		{
			_toolMap = toolMap;
		}
		
		/// <summary>
		/// Hands the source collection itself over as the entity list, so the same entity objects
		/// are run through the conversion again; Clone instead clones each entity first.
		/// </summary>
		public PlottableEntityCollection(PlottableEntityCollection plottableEntityCollection)
			: this(plottableEntityCollection.PatternInfo, plottableEntityCollection, plottableEntityCollection.ToolMap)
		{}
		
		/// <summary>
		/// The given entities are transformed into a representation valid to plot.
		/// </summary>
		public static IEnumerable<Entity> GetPlotRepresentation(IEnumerable<Entity> entities, ToolMap toolMap)
		{
			return entities.SelectMany(entity => GetPlotRepresentation(entity, toolMap));
		}
		
		/// <summary>
		/// Built as an iterator, so nothing is inspected and no exception is thrown until the
		/// result is enumerated.
		/// </summary>
		public static IEnumerable<Entity> GetPlotRepresentation(Entity entity, ToolMap toolMap)
		{
			switch (entity)
			{
				// continuous entities aren't transformed
				case ContinuousEntity continuousEntity:
					yield return continuousEntity;
					break;

				// discrete entities are inspected
				case DiscreteEntity discreteEntity:
					// The tool map is consulted by layer only for points and fonts. A point whose
					// layer is not a drill or punch process falls through to the default branch
					// and is replaced by its primitives.
					switch (discreteEntity)
					{
						// point entities on a point process type are kept as is
						case PointEntity pointEntity when IsValidPointProcesstype(toolMap[pointEntity.Layer].ProcessType):
							yield return pointEntity;
							break;

						// text and barcode entities aren't transformed
						case TextEntity textEntity:
							yield return textEntity;
							break;
						
						case BarcodeEntity barcodeEntity:
							yield return barcodeEntity;
							break;

						// font entities on a raster tool are kept as is
						case FontEntity fontEntity when toolMap[fontEntity.Layer].ProcessType == ProcessType.Inkjet:
							yield return fontEntity;
							break;

						// all other discrete entities become absolute primitives
						default:
							foreach (ContinuousEntity primitive in discreteEntity.AbsolutePrimitives)
							{
								yield return primitive;
							}
							break;
					}
					break;
				
				default:
					throw new ArgumentException("Entity with unrecognized type in output: " + entity);
			}
		}

        private static bool IsValidPointProcesstype(Core.Plotting.ProcessType processType)
        {
            return processType == ProcessType.Drill || processType == ProcessType.Punch;
        }

        /// <summary>
        /// Entities that fit inside the range are kept whole. Point entities are kept wherever they
        /// lie. Other continuous and text entities are cut at the range edges by the static
        /// overload, and the result is rebuilt with the same pattern info and tool map.
        /// </summary>
        public PlottableEntityCollection GetTrimmedEntities(double xMin, double xMax)
		{
			if (xMin >= xMax)
			{
				throw new ArgumentException("xMin must be strictly less than xMax.");
			}
			// Y is unbounded, so only X decides containment.
			var trimRect = new RectangularBounds(new Point2d(xMin, double.NegativeInfinity), 
				new Point2d(xMax, double.PositiveInfinity));
			var entities = new List<Entity>();
			foreach (var entity in this)
			{
				if (entity is PointEntity || trimRect.Contains(entity.GetBounds()))
				{
					entities.Add(entity);
				}
				else
				{
					var continuousEntities = new List<ContinuousEntity>();
					if (entity is ContinuousEntity continuousEntity)
						continuousEntities.Add(continuousEntity);
					// A text entity is trimmed as its absolute primitives, so the result holds
					// those pieces in place of the text.
					if (entity is TextEntity textEntity)
						continuousEntities.AddRange(textEntity.AbsolutePrimitives.ToList());
					entities.AddRange(GetTrimmedEntities(continuousEntities, trimRect));
				}
			}
			return new PlottableEntityCollection(PatternInfo, entities, _toolMap);
		}

		/// <summary>
		/// Trim entities based on a start and end coordinate.
		/// </summary>
		public static IEnumerable<Entity> GetTrimmedEntities(IEnumerable<ContinuousEntity> entities,
			RectangularBounds bounds)
		{
			var trimmedEntities = new List<Entity>();
			// Picks one of three cuts by where the entity's bounds sit; an entity with neither
			// bound corner inside and not spanning the range is dropped. For bounds X 10..20: an
			// entity on 5..25 is split at 10 and at 20, one on 15..25 keeps its part left of 20,
			// and one on 5..15 keeps its part right of 10.
			foreach (var entity in entities)
			{
				// Due to the Line Simplification this can happen
				if ((entity.GetBounds().Min.X < bounds.Min.X) &&
				    entity.GetBounds().Max.X > bounds.Max.X)
				{
					trimmedEntities.AddRange(
						from rightTrimmed in entity.SplitX(bounds.Min.X).Right.SplitX(bounds.Max.X).Left
						select rightTrimmed);
				}
				else if (bounds.Contains(entity.GetBounds().Min))
				{
					trimmedEntities.AddRange(from rightTrimmed in entity.SplitX(bounds.Max.X).Left
						select rightTrimmed);
				}
				else if (bounds.Contains(entity.GetBounds().Max))
				{
					trimmedEntities.AddRange(from leftTrimmed in entity.SplitX(bounds.Min.X).Right
						select leftTrimmed);
				}
			}
			return trimmedEntities.AsReadOnly();
		}

		public PlottableEntityCollection Clone()
		{
			// Each entity is cloned before conversion, so transforming the copy leaves this
			// collection's entities untouched.
			return new PlottableEntityCollection(PatternInfo, this.Select(entity => entity.Clone()), ToolMap);
		}
		
		public void Transform(ITransform2d transform)
		{
			foreach (var entity in this)
			{
				entity.Transform(transform);
			}
		}
		
		public RectangularBounds GetBounds()
		{
			// The cast selects the RectangularBounds constructor that takes a sequence of
			// entities.
			return new RectangularBounds((IEnumerable<Entity>)this);
		}
	}
}
