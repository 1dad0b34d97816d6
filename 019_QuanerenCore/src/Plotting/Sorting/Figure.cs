using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Cycles;
using Quaneren.Core.Geometry;
using Quaneren.Core.Graphs;
using Quaneren.Core.Mathematics;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Core.Plotting.Sorting.Collections;
using Quaneren.Core.Plotting.Sorting.Extensions;

namespace Quaneren.Core.Plotting.Sorting {
	[DebuggerDisplay("{DebuggerDisplay,nq}")]
	public class Figure {
		private readonly EntityCollection _entities;
		private readonly bool _entitiesArePerimeter;
		private readonly Quaneren.Core.Plotting.Sorting.Collections.FigureCollection _internals;
		private readonly bool _isClosed;
		private Poly2d _poly;

		public PlotPatternInfo PatternInfo { get; }
		public SortingOptions SortingOptions { get; }

		public double GetLeftEdge() {
			return GetBounds().Min.X;
		}

		public double GetRightEdge() {
			return GetBounds().Max.X;
		}

		public double GetTopEdge() {
			return GetBounds().Max.Y;
		}

		public double GetBottomEdge() {
			return GetBounds().Min.Y;
		}

		private RectangularBounds _bounds = new RectangularBounds();

		public Figure(PlotPatternInfo patternInfo, EntityCollection entities, IEnumerable<Figure> internals, SortingOptions sortingOptions, bool isClosed, Poly2d poly, bool entitiesArePerimeter = false) {
			PatternInfo = patternInfo;
			_entities = entities;
			_internals = new Quaneren.Core.Plotting.Sorting.Collections.FigureCollection(patternInfo, internals);
			SortingOptions = sortingOptions;
			_isClosed = isClosed;
			_poly = poly;
			_entitiesArePerimeter = entitiesArePerimeter;
		}

		public Figure WithInternals(Quaneren.Core.Plotting.Sorting.Collections.FigureCollection internalFigures) {
			return new Figure(PatternInfo, _entities, internalFigures, SortingOptions, IsClosed, _poly, _entitiesArePerimeter);
		}

		public Figure WithAdditionalInternals(params Figure[] figures) {
			return new Figure(PatternInfo, _entities, Internals.Concat(figures), SortingOptions, IsClosed, _poly, _entitiesArePerimeter);
		}

		public bool SkipNearestNeighborDistanceOffset { get; set; }

		public EntityCollection Entities => _entities;

		public int EntityOrderNumber => _entities.Count == 0 ? -1 : _entities.First().Order;

		public ContinuousEntity GetSpecifiedStartEntity() {
			foreach (var e in Entities) {
				if (e is ContinuousEntity ce && ce.Order == Entity.PerimeterStartOrder) {
					return ce;
				}
			}
			return null;
		}

		public int GetSpecifiedStartEntityIndex() {
			for (int i = 0; i < Entities.Count; i++) {
				if (Entities[i] is ContinuousEntity ce && ce.Order == Entity.PerimeterStartOrder) {
					return i;
				}
			}
			return -1;
		}

		public void Transform(ITransform2d tm) {
			foreach (var entity in Entities) {
				entity.Transform(tm);
			}
			if (HasInternals) {
				foreach (var internalFigure in Internals) {
					internalFigure.Transform(tm);
				}
			}
			_bounds = _bounds.Transform(tm);
			_poly = null;
		}

		public int GetStartIndex(Point2d pt) {
			int idx = GetSpecifiedStartEntityIndex();
			if (idx >= 0) return idx;
			return GetStartPoints().ClosestIndex(pt);
		}

		public bool EntitiesArePerimeter => _entities != null && _entitiesArePerimeter;
		public bool HasInternals => Internals != null && Internals.Count > 0;

		public IEnumerable<Entity> InternalEntities =>
			HasInternals
				? _internals.SelectMany(e => e.Entities.GetEntities()) // first descendant generation only
				: new List<Entity>();

		/// <summary>
		///   Internal figures sorted for consumption
		/// </summary>
		public Quaneren.Core.Plotting.Sorting.Collections.FigureCollection Internals => _internals;

		/// <summary>
		///   Returns the bounds of this figure and its internals
		/// </summary>
		public RectangularBounds GetBounds() {
			if (!_bounds.HasAtLeastOnePoint) {
				var builder = new RectangleBuilder();
				if (HasInternals) {
					builder.Include(Internals.GetBounds());
				}
				if (_entities.Count > 0) {
					builder.Include(_entities.GetBounds());
				}
				_bounds = builder.GetBounds();
			}
			return _bounds;
		}


		/// <summary>
		///   returns true if pattern is closed (figure is closed)
		/// </summary>
		public bool IsClosed => _isClosed;

		private static IEnumerable<Entity> GetInternals(Figure figure) {
			var list = new List<Entity>();
			if (!figure.HasInternals) return list;
			foreach (var f in figure.Internals) {
				list.AddRange(f.Entities);
				list.AddRange(GetInternals(f));
			}
			return list;
		}

		/// <summary>
		/// Splits a figure wider than the table into groups that each fit one table window. Figures
		/// narrower than the table are returned unchanged as the only element. Each group gets an
		/// exploded copy of the pattern info, and a group is closed only if nothing had to be cut
		/// or left out of it.
		/// </summary>
		public static List<Figure> BreakPatternFigureIntoConveyerFigureGroups(Figure figure, PositiveDouble biteSize, PositiveDouble tableLength) {
			List<Figure> results = new List<Figure>();
			if (figure.GetBounds().Width < (double)tableLength) {
				results.Add(figure);
				return results;
			}
			
			var entitiesToProcess = new HashSet<Entity>(figure.Entities);
			var internals = new HashSet<Entity>(GetInternals(figure));

			if (internals.Any()) {
				entitiesToProcess.UnionWith(internals);
			}

			bool isClosed = figure.IsClosed;
			// SPLIT ANY ENTITIES WIDER THAN TABLE LENGTH
			var entitiesUsed = new HashSet<Entity>();
			var addToEntitiesToProcess = new HashSet<Entity>();
			foreach (var entity in entitiesToProcess.Where( e=>e is ContinuousEntity).Cast<ContinuousEntity>()) {
				var bounds = entity.GetBounds();
				if (bounds.Width > (double)tableLength) {
					isClosed = false;
					entitiesUsed.Add(entity);
					// Example: an entity 250 wide on a table 100 long gives Ceiling(2.5) = 3
					// pieces, each 250 / 3 = 83.33 wide.
					var numberOfSplits = (int)Math.Ceiling(bounds.Width / (double)tableLength);
					var splitwidth = bounds.Width / numberOfSplits;

					var hold = new EntityCollection() {entity};

					// Each pass cuts one slice of splitwidth off the left of every piece still too
					// wide; the left slice is kept and the right part is carried on. On the last
					// pass whatever remains is kept as it is.
					for (int j = numberOfSplits; j > 0; j--) {
						if (j == 1) {
							addToEntitiesToProcess.UnionWith(hold.ContinuousEntities);
							break;
						}
						var newHold = new List<Entity>();
						foreach (ContinuousEntity entityToSplit in hold.ContinuousEntities) {
							if (entityToSplit.GetBounds().Width < (double)tableLength) {
								addToEntitiesToProcess.Add(entityToSplit);
								continue;
							}

							var splits = entityToSplit.SplitX(entityToSplit.GetBounds().Min.X + splitwidth);
							// Pieces cut from an internal entity stay marked as internal, so they
							// are later grouped with the internal figures and not with the
							// outline.
							if (internals.Contains(entityToSplit)) {
								foreach (var splitEntity in splits.Left.ContinuousEntities.Concat((splits.Right.ContinuousEntities))) {
									internals.Add(splitEntity);
								}
							}

							newHold.AddRange(splits.Right.ContinuousEntities);
							addToEntitiesToProcess.UnionWith(splits.Left.ContinuousEntities);
						}

					    hold = new EntityCollection(newHold);
					}
				}
			}

			// The original wide entities are replaced by their pieces before grouping starts.
			entitiesToProcess.ExceptWith(entitiesUsed);
			entitiesUsed.Clear();
			entitiesToProcess.UnionWith(addToEntitiesToProcess);

			var tableWidth = (double)tableLength;
			var biteWidth = (double)biteSize;

			// HANDLE BREAKING OVERFLOW ENTITIES
			// GROUP INTO FIGURES OF MAX TABLE WIDTH
			while (entitiesToProcess.Any()) {
				HashSet<Entity> figureEntities = new HashSet<Entity>();
				// The edge starts at the window's right side and is pulled left to the smallest
				// Min.X of whatever is not taken this round. The next window starts there.
				double edge = tableWidth;

				// find all entities in range and isolate them.

				var isolated = new RectangularBounds();
				foreach (var entity in entitiesToProcess) {
					var b = entity.GetBounds();
					// An entity joins the window only if it starts before the bite limit and lies
					// wholly left of the table limit.
					if (!(b.Min.X < biteWidth) || !b.IsLeftOf(tableWidth))
						continue;

					isolated = isolated.Combine(b);
					figureEntities.Add(entity);
				}

				if (figureEntities.Any()) {
					entitiesToProcess.ExceptWith(figureEntities);
					
					// The bounds are inflated slightly so entities lying just on the edge of the
					// taken group are still counted as contained.
					isolated = isolated.Inflate(new Point2d(.005, .005));

					foreach (var entity in entitiesToProcess) {
						var b = entity.GetBounds();
						if (isolated.Contains(b)) {
							figureEntities.Add(entity);
							entitiesUsed.Add(entity);
						} else {
							// Any entity left for a later window means this group's shape has been
							// cut open.
							isClosed = false;
							edge = Math.Min(b.Min.X, edge);
						}
					}
				} else {
					// Let's find min X and move on.
					foreach (var entity in entitiesToProcess) {
						edge = Math.Min(entity.GetBounds().Min.X, edge);
					}
				}

				entitiesToProcess.ExceptWith(entitiesUsed);
				entitiesUsed.Clear();

				if (figureEntities.Any()) {

					var plainList = figureEntities.Where(e => !internals.Contains(e));
					var internalList = figureEntities.Where(e => internals.Contains(e)).ToList();
					var internalFigures = new List<Figure>();

					if (internalList.Any()) {
						var gr = new EntityCollection(internalList).GetGroupedEntities(new PerimeterOptions(true), DirectionConstraint.None, CycleGroups.Interior | CycleGroups.Discreet, 
							0.011);

							internalFigures.Add(new Figure(Quaneren.Core.Nesting.Pattern.PlotPatternInfo.ExplodePattern(figure.PatternInfo), 
								new EntityCollection(gr.AllEntities), 
								new List<Figure>(),
								figure.SortingOptions, false, null));
					}

					var grp = new EntityCollection(plainList).GetGroupedEntities(new PerimeterOptions(true), DirectionConstraint.None, CycleGroups.Interior, Entity.JoinTolerance);

					results.Add(new Figure(Quaneren.Core.Nesting.Pattern.PlotPatternInfo.ExplodePattern(figure.PatternInfo), new EntityCollection(grp.AllEntities),
						internalFigures, 
						figure.SortingOptions, isClosed, null, figure.EntitiesArePerimeter));
				}

				// The bite and table limits are measured from the new edge. If the edge does not
				// move and nothing is taken, the loop does not advance.
				biteWidth = edge + (double)biteSize;
				tableWidth = edge + (double)tableLength;
			}

			return results;
		}

		/// <summary>
		/// Throws or fails if the layer has no entry in the tool map; every layer must be mapped.
		/// </summary>
		private static bool IsMarkEntity(Entity entity, ToolMap toolMap) {
			return toolMap[entity.Layer].ProcessType.IsMarkingProcess();
		}

		// BUILD INTERNAL FIGURE HIERARCHIES
		public static Figure BuildInternals(PlotPatternInfo patternInfo, EntityCollection internals, SortingOptions sortingOptions, ToolMap toolMap) {			
			return BuildInternalsAndPerimeter(patternInfo, internals, null, sortingOptions, toolMap); // potential internals only
		}

		/// <summary>
		/// Wraps the whole perimeter in one closed perimeter figure. An empty perimeter leaves the
		/// list empty, and First then throws.
		/// </summary>
		public static Figure BuildPerimeter(PlotPatternInfo patternInfo, EntityCollection perimeter, SortingOptions sortingOptions, bool completePerimeter = true) {
			var internalFigures = new List<Quaneren.Core.Plotting.Sorting.Figure>();
			if (perimeter.Any()) {
				var figure =
					new Quaneren.Core.Plotting.Sorting.Figure(patternInfo, new EntityCollection(perimeter),
						new List<Quaneren.Core.Plotting.Sorting.Figure>(),
						sortingOptions, completePerimeter, null, true);
				internalFigures.Add(figure);
			}

			return internalFigures.First();
		}

		/// <summary>
		/// Groups internals by order level, turns each cycle found into a closed figure, and turns
		/// each leftover entity into its own open figure. The result is closed only when a
		/// perimeter is given.
		/// </summary>
		public static Figure BuildInternalsAndPerimeter(PlotPatternInfo patternInfo, EntityCollection internals, EntityCollection perimeter, SortingOptions sortingOptions,
			ToolMap toolMap) {
			var p = perimeter == null ? new EntityCollection() : new EntityCollection(perimeter);
			bool isClosed = perimeter != null;

			if (internals.Any()) {
								
				EntityCollection internalEntities;
				// Marking entities are moved to order 1 and every positive order is bumped by one,
				// so all marking is cut before other work in the pattern. Order 0 and negative
				// orders stay as they are.
				if (sortingOptions.MarkingOrder == MarkSortOrder.MarkFirstEachPattern) {
					var orderFixedList = new List<Entity>();
					foreach (Entity entity in internals) {
						if (IsMarkEntity(entity, toolMap)) {
							orderFixedList.Add(entity.With(order: 1));
						} else {
							orderFixedList.Add(entity.Order > 0 ? entity.With(order: entity.Order + 1) : entity);
						}
					}

					internalEntities = new EntityCollection(orderFixedList);
				} else {
					internalEntities = internals;
				}
				var internalLevels = internalEntities.GroupBy(entity => entity.Order)
					.OrderBy(group => group.Key == -1 ? int.MaxValue : group.Key).ToList();


				var internalFigures = new List<Quaneren.Core.Plotting.Sorting.Figure>();
				foreach (var l in internalLevels) {
					var ec = new EntityCollection(new List<Entity>(from g in l select g));

					foreach (var cycle in ec.GetBestCycles().Results) {
						var cycleEntityList = new List<ContinuousEntity>();
						foreach (var e in cycle) {
							var entity = e.Entity;
							// Cycle entities are removed from the level collection so that only
							// entities not in any cycle are left for the single-entity figures
							// below.
							internalEntities.Remove(entity);
							ec.Remove(entity);
							cycleEntityList.Add(entity);
						}

						if (!cycleEntityList.Any()) {
							continue;
						}

						// A path is reordered only when it has at least two entities and direction
						// is enforced.
						if (cycleEntityList.Skip(1).Any() && sortingOptions.ElementOptimization != ElementOptimization.AllowReversal) {
							cycleEntityList = cycleEntityList.GetContinuousPath(DirectionOptimization.EnforceDirection).ToList();
						}

						var futureInternal = new Quaneren.Core.Plotting.Sorting.Figure(patternInfo,
							new EntityCollection(cycleEntityList), new List<Quaneren.Core.Plotting.Sorting.Figure>(),
							sortingOptions, true, null, true);

						internalFigures.Add(futureInternal);
					}

					internalFigures.AddRange(ec.GetEntities().Select(entity => new
						Quaneren.Core.Plotting.Sorting.Figure(patternInfo, new EntityCollection(new List<Entity> {entity}), new List<Quaneren.Core.Plotting.Sorting.Figure>(), sortingOptions, false, null, false)).ToList());
				}

				var collection = new Quaneren.Core.Plotting.Sorting.Collections.FigureCollection(patternInfo, internalFigures);
				switch (sortingOptions.CycleOptimization) { 
					case CycleOptimization.EnforceInsideOut:
						collection = collection.NestInsideOut(sortingOptions);
						break;
				}

				return new Figure(patternInfo, p, collection, sortingOptions, isClosed, null, isClosed);
			} else {
				// With no internals, the result is a closed perimeter figure even when the
				// perimeter is null or empty.
				return new Figure(patternInfo, p, new List<Quaneren.Core.Plotting.Sorting.Figure>(), sortingOptions, true, null, true);
			}


		}

		/// <summary>
		///   returns a list of start points for this figure and its internals
		/// </summary>
		public IEnumerable<Point2d> GetLegalPointsToConsiderFigureDistance() {
			// A fixed start entity is the only choice for the outline, but the start points of the
			// internals are still offered with it.
			var specifiedStartEntity = GetSpecifiedStartEntity();
			if (specifiedStartEntity != null) {
				var points = new List<Point2d> {
					specifiedStartEntity.Start
				};
				// specific start point, consider this the only option
				if (Internals.Any()) {
					// also need to take into account internals start points
					points.AddRange(GetInternalStartPoints(0));
				}
				return points;
			} else {
				return GetStartPoints();
			}
		}


		/// <summary>
		///   returns a list of start points for this figure and its internals
		/// </summary>
		public IEnumerable<Point2d> GetStartPoints(double tolerance = 0) {
			// A closed figure can start at the start of any continuous entity.
			if (IsClosed) {
				return Entities.OfType<ContinuousEntity>().Select(e => e.Start);
			}

			// performs a check to determine if figure is open, and has internal figures
			// if it has internal figures and is open (no peremeter) then there are no valid start points
			// currently this is only a mass pattern result
			if (this.SortingOptions.CycleOptimization == CycleOptimization.EnforceInsideOut && Internals.Any()
				|| !this.Entities.Any()) {
				return GetInternalStartPoints(tolerance).ToList().AsReadOnly();
			}

			// An enforced direction, or a single discrete entity, limits the figure to its head
			// start. Otherwise an open path can also be run from its end.
			if (SortingOptions.ElementOptimization != ElementOptimization.AllowReversal || Entities.Count == 1 &&
				Entities.First() is DiscreteEntity) {
				// special case - discontinous entities are present and they cannot be internal entities
				return new List<Point2d>() { GetStart(tolerance) }.AsReadOnly();
			}

			return new List<Point2d>() { GetStart(tolerance), GetEnd(tolerance) }.AsReadOnly();
		}

		/// <summary>
		/// Iterates over Internals to determine if there are start points (mass pattern fill result)
		/// </summary>
		/// <returns></returns>
		public IEnumerable<Point2d> GetInternalStartPoints() {
			return GetInternalStartPoints(.001);
		}

		/// <summary>
		/// Iterates over Internals to determine if there are start points (mass pattern fill result)
		/// </summary>
		/// <returns></returns>
		public IEnumerable<Point2d> GetInternalStartPoints(double tolerance) {
			var list = new List<Point2d>();
			if (!Internals.Any()) {
				return list;
			}

			foreach (var internalFigure in Internals) {
				list.AddRange(internalFigure.GetStartPoints(tolerance));
			}

			return list;
		}


		/// <summary>
		/// Mirrors GetStartPoints so that start and end candidates are built the same way.
		/// </summary>
		public IEnumerable<Point2d> GetEndPoints(double tolerance = 0) {
			if (IsClosed) {
				return Entities.OfType<ContinuousEntity>().Select(e => e.End);
			}

			// performs a check to determine if figure is open, and has internal figures
			// if it has internal figures and is open (no peremeter) then there are no valid end points
			// currently this is only a mass pattern result
			if (this.SortingOptions.CycleOptimization == CycleOptimization.EnforceInsideOut && Internals.Any()
				|| !this.Entities.Any()) {
				return GetInternalEndPoints(tolerance).ToList().AsReadOnly();
			}

			if (SortingOptions.ElementOptimization != ElementOptimization.AllowReversal || Entities.Count == 1 &&
				Entities.First() is DiscreteEntity) {
				// special case - discontinous entities are present and they cannot be internal entities
				return new List<Point2d>() { GetEnd(tolerance) }.AsReadOnly();
			}

			return new List<Point2d>() { GetEnd(tolerance), GetStart(tolerance) }.AsReadOnly();
		}

		/// <summary>
		/// Iterates over Internals to determine if there are end points (mass pattern fill result)
		/// </summary>
		/// <returns></returns>
		public IEnumerable<Point2d> GetInternalEndPoints(double tolerance = .001) {
			var list = new List<Point2d>();
			if (!Internals.Any()) {
				return list;
			}

			foreach (var internalFigure in Internals) {
				list.AddRange(internalFigure.GetEndPoints(tolerance));
			}

			return list;
		}


		/// <summary>
		/// A positive tolerance moves the point that far along the entity, away from its exact
		/// endpoint.
		/// </summary>
		private Point2d GetStart(double tolerance) {
			var first = _entities.First();

			if (first is PointEntity) {
				return ((PointEntity)first).Center;
			}

			if (first is TextEntity) {
				return ((TextEntity)first).Center;
			}

			if (first is BarcodeEntity) {
				return ((BarcodeEntity)first).Center;
			}

			if (first is FontEntity) {
				return ((FontEntity)first).Center;
			}

			if (first is ContinuousEntity) {
				var e = (ContinuousEntity)first;
				if (tolerance > 0) {
					// KEEP TOLERANCE > 0 so high resolution arcs and circles don't break tool on patterns
					return e.GetPointAtDistance(tolerance, 0.005);
				}
				return e.Start;
			}

			throw new System.NotSupportedException("Head entity type not supported.");
		}

		/// <summary>
		/// With a positive tolerance, the point is moved tolerance back from the end along the arc
		/// length.
		/// </summary>
		private Point2d GetEnd(double tolerance) {
			var last = _entities.Last();

			if (last is PointEntity)
				return ((PointEntity)last).Center;

			if (last is TextEntity)
				return ((TextEntity)last).Center;

			if (last is BarcodeEntity)
				return ((BarcodeEntity)last).Center;

			if (last is FontEntity)
				return ((FontEntity)last).Center;

			if (last is ContinuousEntity) {
				var e = (ContinuousEntity)last;
				if (tolerance > 0) {
					// KEEP TOLERANCE > 0 so high resolution arcs and circles don't break tool on patterns
					return e.GetPointAtDistance(e.GetArcLength() - tolerance, 0.005);
				}
				return e.End;
			}

			throw new System.NotSupportedException("Tail entity type not supported.");
		}

		/// <summary>
		/// A closed single circle or ellipse uses its exact formula; for example, radius 2 gives 4π
		/// ≈ 12.57. Other shapes use the absolute area of the outline polygon, so the winding
		/// direction does not matter. Open figures return 0.
		/// </summary>
		public double GetArea() {
			if (_isClosed) {
				if (_entities.Count == 1) {
					if (_entities.First() is CircleEntity e) {
						return Math.PI * e.Radius * e.Radius;
					}

					if (_entities.First() is EllipseEntity el) {
						return Math.PI * el.A * el.B;
					}

					if (_entities.First() is LineEntity) {
						return 0;
					}
				}

				var poly = new Poly2d(GetPoly());

				if (poly.Count <= 0) {
					return 0;
				}

				return Math.Abs(poly.GetArea());
			}

			return 0;
		}

		/// <summary>
		/// Builds the outline polygon once and caches it. The transform resets this cache.
		/// </summary>
		public Poly2d GetPoly() {
			if (_poly == null) {
				_poly = new Poly2d();

				// Throws on an empty figure. A figure whose head is not a continuous entity gets
				// an empty polygon.
				if (!(Entities.First() is ContinuousEntity)) {
					return _poly;
				}

				//if new start point is closer to end of last figure, needs to flip figure so it builds continuous figure
				Point2d? prevEnd = null;
				foreach (var entity in Entities) {
					if (entity is ContinuousEntity ce) {
						if (prevEnd != null) {
							// An entity whose start is more than 0.011 from the last end is added
							// reversed, so the polygon stays one continuous chain. Only a clone is
							// reversed; the stored entity is left as it was.
							if (prevEnd.Value.DistanceTo(ce.Start) > .011) {
								var ec = ce.Clone();
								if (!(ec is ContinuousEntity revEc)) {
									return new Poly2d();
								}
								revEc.Reverse();
								ce = revEc;
							}
						}
						_poly.Append(ce.GetPoly(new PositiveDouble(.01)));
						prevEnd = ce.End;
					}
				}

			}

			return _poly;
		}

		/// <summary>
		/// True only when every start point of this figure, stepped 0.001 in, lies inside the
		/// closed outline of the other figure.
		/// </summary>
		public bool IsContainedBy(Figure figure, SortingOptions sortingOptions) {
			if (!figure.IsClosed) {
				return false;
			}
			return GetStartPoints(.001).All(p => figure.GetPoly().InPolygon(p));
		}

		public string DebuggerDisplay =>
			$"Entities: {Entities.Count}, perimeter: {EntitiesArePerimeter}, closed: {IsClosed}, Internals: {Internals.Count}, order: {EntityOrderNumber}, {PatternInfo.DebuggerDisplay}";
	}


}
