/*
 * Prepares patterns for print shots on a rectangular plotter table by cutting them into pieces
 * that fit a usable table length and carrying fiducial circles along with each piece. Table and
 * slice lengths come from the plotter frame and the application settings. GetPatternType
 * classifies a pattern by its width and by whether its non-fiducial entities split into several
 * patterns. SlicePattern cuts one continuous pattern at evenly spaced positions through the slicer
 * model. SeparatePattern extracts the separate patterns, packs them left to right into conveyor
 * frames (slicing any that are too wide), hands out fiducials by Delaunay triangulation, and
 * merges each frame through the caller's PatternCombiner. Both return AutomatablePattern items
 * that carry a position and a width or convey distance.
 */
using Quaneren.Common.UI.Plugins;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.ExtendedProperties;
using Quaneren.Core.Geometry;
using Quaneren.Core.Imaging;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Core.Patterns;
using Quaneren.Core.Plotting;
using Quaneren.Core.Slicer;
using Quaneren.Plotting.Plotters;
using Quaneren.Plotting.UI;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.PrintedGraphics;
using Quaneren.Vision.ImageProcessing;
using Plugin.Slicer;
using Plugin.Slicer.Model;
using Plugin.Slicer.Settings;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;

namespace Quaneren.PatternSmith.Plugins
{
	public class PrintShotUtilities
	{
		/// <summary>
		/// Fraction of the plotter frame length that a slice may use, so pieces stay short of the
		/// full table length.
		/// </summary>
		public const float PercentageOfUsableTableLength = 0.9f;

		/// <summary>
		/// The plotter must be a RectangularPlotter; any other Plotter makes the cast throw
		/// InvalidCastException.
		/// </summary>
		public static double GetPrintShotTableLength(Plotter plotter)
		{
			return ((RectangularPlotter)plotter).FrameLength;
		}

		/// <summary>
		/// The result is 90% of the frame length, or the smaller of the configured override and
		/// that value. For a frame length of 1000, the result is 900; an override of 600 gives 600,
		/// and an override of 1200 still gives 900.
		/// </summary>
		public static double GetDesiredPatternSliceSize(Plotter plotter)
		{
			var usableTableLength = GetPrintShotTableLength(plotter) * PercentageOfUsableTableLength;
			return AppSettings.Default.PrintedGraphicsSettings.OverridePatternSliceLength
				? Math.Min(AppSettings.Default.PrintedGraphicsSettings.PatternSliceLength, usableTableLength)
				: usableTableLength;
		}

		/// <summary>
		/// Extraction is tested on the pattern with fiducials stripped. Patterns narrower than the
		/// slice size become SinglePattern or FullFrame, and wider ones become LargePattern or
		/// OversizedPattern, depending on that test.
		/// </summary>
		public static PatternTypeForPrintShot GetPatternType(Pattern pattern, Plotter plotter)
		{
			var patternCanBeConvertedIntoSinglePattern = CanPatternBeExtracted(pattern, out _, out _);

			if (pattern.GetBounds().Width < GetDesiredPatternSliceSize(plotter))
			{
				return patternCanBeConvertedIntoSinglePattern ? PatternTypeForPrintShot.SinglePattern : PatternTypeForPrintShot.FullFrame;
			}
			
			return patternCanBeConvertedIntoSinglePattern ? PatternTypeForPrintShot.LargePattern : PatternTypeForPrintShot.OversizedPattern;
		}

		/// <summary>
		/// Filters the tools with the predicate and returns the position of the first Reference
		/// tool within the filtered list, not within the whole collection, or 0 when the filtered
		/// list has none.
		/// </summary>
		private static int GetReferenceToolIndex(ToolCollection toolCollection, Func<Tool, bool> function)
		{
			var applicableTools = toolCollection.Where(function).ToList();

			var laserTool = applicableTools.FirstOrDefault(t => t.ProcessType == ProcessType.Reference);

			return laserTool == null ? 0 : applicableTools.IndexOf(laserTool);
		}

		/// <summary>
		/// Both out values are always set. Fiducial circles are moved into fiducialEntities, and
		/// strippedPattern keeps every other entity, so the multiple-pattern test ignores
		/// fiducials.
		/// </summary>
		private static bool CanPatternBeExtracted(Pattern pattern, out Pattern strippedPattern, out List<CircleEntity> fiducialEntities)
		{
			fiducialEntities = new List<CircleEntity>();

			var entities = new EntityCollection();
			foreach (var entity in pattern.Entities)
			{
				if (FiducialLayer.EntityIsFiducial(entity, out var fiducialEntity))
				{
					fiducialEntities.Add(fiducialEntity);
				}
				else
				{
					entities.Add(entity);
				}
			}

			strippedPattern = pattern.With(entities: entities);

			return PatternExtraction.CanPatternBeExtractedIntoMultiplePatterns(strippedPattern);
		}

		/// <summary>
		/// Cuts are evenly spaced so that no piece is wider than desiredSliceSize. For a width of
		/// 2500 and a size of 900, the count is ceil(2.78) = 3 and the spacing is 833.33. That
		/// gives cut positions at Min.X, +833.33, +1666.67 and +2500, always one more cut than
		/// pieces, with both outer edges included.
		/// </summary>
		private static IReadOnlyList<Pattern> Slice(
			ProjectDefinition projectDefinition,
			Pattern pattern,
			double desiredSliceSize,
			out IList<Slice> slices)
		{
			var originalBounds = pattern.GetBounds();
			var numberOfSlices = Math.Ceiling(originalBounds.Width / desiredSliceSize);
			var distanceBetweenSlices = originalBounds.Width / numberOfSlices;

			slices = new List<Slice> { new Slice(originalBounds.Min.X, false) };

			for (int i = 0; i < numberOfSlices; i++)
			{
				slices.Add(new Slice(originalBounds.Min.X + (i + 1) * distanceBetweenSlices, false));
			}

			// Both the slice line and the seams use the index from GetReferenceToolIndex, so the
			// cut lines and seams are drawn with a reference tool.
			var sliceLineIndex = GetReferenceToolIndex(projectDefinition.ToolCollection, t => t.ProcessType == ProcessType.Reference);
			var seamReferenceIndex = GetReferenceToolIndex(projectDefinition.ToolCollection, t => t.ProcessType == ProcessType.Reference);

			// Settings fix no labels and zero-width seams on both sides, so pieces touch exactly
			// at the cut positions computed above.
			var sliceData = new SlicerDataContainer(
				new SlicerSettings
				{
					MinimumSlice = 12,
					SliceLineTool = sliceLineIndex,
					IsLabelsAdded = false,
					RightSeamTool = seamReferenceIndex,
					RightSeam = 0,
					LeftSeamTool = seamReferenceIndex,
					LeftSeam = 0,
					LastSliceMethod = SliceMethod.Default,
				},
				new PluginDialogSettings(
					AppSettings.Default.UiCulture,
					AppSettings.Default.LengthUnits,
					AppSettings.Default.LengthUnitsDigitCount,
					AppSettings.Default.AngleUnits,
					AppSettings.Default.AreaUnits,
					AppSettings.Default.ToolTipInitialShowDelay,
					AppSettings.Default.SelectedThemeIndex,
					null),
				projectDefinition.Project.ToolReferences,
				projectDefinition.ToolCollectionSource);

			var model = new SlicerModel(pattern, sliceData, slices);

			// No cancellation token is passed, so slicing runs to completion on the calling
			// thread.
			var newPatterns = model.PerformSlice(CancellationToken.None);

			return newPatterns;
		}

		public static List<AutomatablePattern> SlicePattern(ProjectDefinition projectDefinition, Pattern pattern, double desiredSliceSize)
		{
			// A pattern that splits into several separate patterns is not sliced here; the user is
			// warned and an empty list is returned.
			if (CanPatternBeExtracted(pattern, out var strippedPattern, out var fiducials))
			{
				UniformMessageBox.ShowWarning(Properties.Resources.MultiplePatternsDetectedInPattern);
				return new List<AutomatablePattern>();
			}

			// The width test uses the stripped pattern, so fiducials never force a cut. A pattern
			// that fits is returned whole, with its fiducials still attached.
			if (strippedPattern.GetBounds().Width <= desiredSliceSize)
			{
				return new List<AutomatablePattern>
				{
					new AutomatablePattern(pattern)
				};
			}

			var slicedPatterns = Slice(projectDefinition, strippedPattern, desiredSliceSize, out var slices);

			var newPatterns = new List<AutomatablePattern>(slicedPatterns.Count);
			// Piece i is matched to cuts i and i+1 by index, which relies on the slicer returning
			// pieces in left-to-right order.
			for (int i = 0; i < slicedPatterns.Count; i++)
			{
				var leftSliceLocation = slices[i].Position;
				var rightSliceLocation = slices[i + 1].Position;

				var slicedPattern = slicedPatterns[i];
				var slicedPatternWidth = slicedPattern.GetBounds().Width;
				// The piece's center in original X, used both as its conveyed position and as the
				// origin for its fiducials. For cuts at 0 and 833 with a piece 833 wide, this
				// gives 416.5.
				var conveyedDistance = slicedPatternWidth * 0.5;
				var newPatternLocation = (leftSliceLocation + conveyedDistance);
				
				var entitiesToAdd = new List<CircleEntity>();

				// Iterates backwards so that RemoveAt(j) leaves unvisited indices intact. Because
				// each claimed fiducial is removed, it goes to at most one piece.
				for (int j = fiducials.Count - 1; j >= 0; j--)
				{
					var fiducialEntity = fiducials[j];

					var c = fiducialEntity.Center;
					var isLeftPattern = i == 0;
					// The first piece also accepts fiducials left of its right cut, and the last
					// piece accepts any right of its left cut, so outliers beyond the pattern ends
					// are kept.
					var isWithinLeftBorder = c.X > leftSliceLocation || isLeftPattern;

					var isRightPattern = i == slicedPatterns.Count - 1;
					var isWithinRightBorder = c.X < rightSliceLocation || isRightPattern;

					if (!isWithinLeftBorder || !isWithinRightBorder)
					{
						continue;
					}

					c = fiducialEntity.Center;
					// Re-expresses the center relative to the piece's center. A fiducial at X=100
					// in the 416.5 example moves to X=-316.5, while Y is unchanged.
					var newCenter = new Point2d(c.X - newPatternLocation, c.Y);
					entitiesToAdd.Add(fiducialEntity.With(geometry: new Circle2d(newCenter, fiducialEntity.Radius, fiducialEntity.Direction)));
					fiducials.RemoveAt(j);
				}

				// Places each piece to the right of the source pattern, offset by its full width
				// plus 10, keeping the piece's own Y.
				var newLocation = new Point2d(slicedPattern.Location.X + pattern.GetBounds().Width + 10, slicedPattern.Location.Y);

				newPatterns.Add(
					new AutomatablePattern(
						slicedPattern
						.With(
							entities: new EntityCollection(slicedPattern.Entities.Concat(entitiesToAdd)),
							perimeterType: PerimeterType.Box,
							location: newLocation),
						new Point2d(newPatternLocation, 0),
						slicedPatternWidth));
			}

			return newPatterns;
		}

		public static List<AutomatablePattern> SeparatePattern(ProjectDefinition projectDefinition, Pattern printShotPattern, double desiredFrameSize, PatternCombiner combinePatterns)
		{
			var entities = new EntityCollection();
			// Fiducials are keyed by center, so two fiducials at an identical center collapse into
			// one, and the later entity wins.
			var fiducials = new Dictionary<Point2d, Entity>();
			foreach (var entity in printShotPattern.Entities)
			{
				if (FiducialLayer.EntityIsFiducial(entity, out var fiducialEntity))
				{
					fiducials[fiducialEntity.Center] = entity;
				}
				else
				{
					entities.Add(entity);
				}
			}

			// Each extracted pattern is wrapped with printShotPattern as its parent, so its offset
			// from the parent can map it back into the original coordinates.
			var patterns = PatternExtraction
				.ExtractPatterns(printShotPattern.With(entities: entities))
				.NewPatterns
				.Select(p => new ParentedPattern(p, printShotPattern))
				.ToList();

			var conveyorFrames = CreateConveyorFrames(projectDefinition, patterns, desiredFrameSize);

			var frameFiducialPatterns = AssignFiducialsToPatterns(conveyorFrames, fiducials);

			var newPatterns = new List<AutomatablePattern>();
			for (int i = 0; i < conveyorFrames.Count; i++)
			{
				var frame = conveyorFrames[i];
				var framePatterns = new List<Pattern>();
				RectangularBounds frameBounds = null;

				foreach (var framePattern in frame.Patterns)
				{
					// Finds the FiducialPattern that AssignFiducialsToPatterns built for this same
					// frame pattern; First throws if there is none.
					var fiducialPattern = frameFiducialPatterns.First(p => p.ExtractedPattern == framePattern);

					var transform = new Transform2d();
					// Translating by OffsetFromParent puts the entities into parent coordinates,
					// the same space as the fiducials and OriginalBounds.
					transform.Translate(framePattern.OffsetFromParent);
					var framePatternFiducialsAndEntities = new EntityCollection(framePattern.Pattern.Entities.GetTransformedEntities(transform).Concat(fiducialPattern.FiducialEntities));

					var patternWithAllEntitiesBounds = framePatternFiducialsAndEntities.GetBounds();
					// frameBounds accumulates the union of every pattern in the frame, fiducials
					// included; its center becomes the frame's position.
					frameBounds = frameBounds == null ? new RectangularBounds(patternWithAllEntitiesBounds) : frameBounds.Combine(patternWithAllEntitiesBounds);

					// Shifts the location by how far the bounds center moved once fiducials were
					// added, so CenterEntities recenters the entities without moving the content
					// on the sheet.
					var translatedForCombining = fiducialPattern.ExtractedPattern.Pattern.Location + patternWithAllEntitiesBounds.Center - fiducialPattern.OriginalBounds.Center;
					var patternWithEntities = fiducialPattern.ExtractedPattern.Pattern.With(
						entities: framePatternFiducialsAndEntities,
						perimeterType: PerimeterType.Box,
						location: translatedForCombining)
						.CenterEntities();

					framePatterns.Add(patternWithEntities);
				}

				// Fiducials shared by neighbouring patterns appear once per pattern after
				// combining, so near-coincident copies are dropped.
				var singleFramePattern = RemoveDuplicateFiducials(combinePatterns.Invoke(framePatterns));

				if (i > 0)
				{
					// Every frame after the first drops fiducials lying more than 3.0 left of its
					// non-fiducial content.
					singleFramePattern = RemoveLeftSideFiducials(singleFramePattern, 3.0);
				}

				newPatterns.Add(new AutomatablePattern(singleFramePattern, frameBounds.Center, frame.ConveyDistance));
			}

			return newPatterns;
		}

		private static Pattern RemoveLeftSideFiducials(Pattern pattern, double spacingTolerance)
		{
			// Fiducials are kept only when their center X is greater than the leftmost
			// non-fiducial X minus spacingTolerance. With content starting at 50 and a tolerance
			// of 3, fiducials need X > 47.
			var nonFiducialEntities = new EntityCollection(pattern.Entities.Where(e => !FiducialLayer.EntityIsFiducial(e, out _)));
			var nonFiducialLeftBounds = nonFiducialEntities.GetBounds().Min.X;
			nonFiducialEntities.AddRange(FiducialLayer.GetFiducialEntities(pattern.Entities).Where(c => c.Center.X > nonFiducialLeftBounds - spacingTolerance));
			return pattern.With(entities: new EntityCollection(nonFiducialEntities));
		}

		private static Pattern RemoveDuplicateFiducials(Pattern pattern)
		{
			// For each fiducial in list order, removes every other fiducial whose center lies
			// within 0.011 of it. Scanning j backwards keeps removals from shifting entries not
			// yet checked.
			var entities = new List<Entity>(pattern.Entities);
			for (int i = 0; i < entities.Count; i++)
			{
				if (!FiducialLayer.EntityIsFiducial(entities[i], out var fiducial1))
				{
					continue;
				}

				for (int j = entities.Count - 1; j >= 0; j--)
				{
					if (i == j)
					{
						continue;
					}

					if (!FiducialLayer.EntityIsFiducial(entities[j], out var fiducial2))
					{
						continue;
					}

					if (fiducial1.Center.IsWithinCircle(fiducial2.Center, 0.011))
					{
						entities.RemoveAt(j);
					}
				}
			}

			return pattern.With(entities: new EntityCollection(entities));
		}

		/// <summary>
		/// Left and right edges are in the coordinate space of Pattern.Location, found by adding
		/// the bounds extents to the location X.
		/// </summary>
		private static double GetLeftLocation(ParentedPattern pattern)
		{
			return pattern.Pattern.Location.X + pattern.Pattern.GetBounds().Min.X;
		}

		private static double GetRightLocation(ParentedPattern pattern)
		{
			return pattern.Pattern.Location.X + pattern.Pattern.GetBounds().Max.X;
		}

		/// <summary>
		/// Patterns are sorted by descending left edge, so the end of the list is the leftmost; i
		/// walks from there toward index 0. Placed patterns are removed, and patterns that do not
		/// fit stay for later frames. Example with frameSize 900 and spans A [0,300], B [400,700],
		/// C [850,1100]: A and B fit, giving a size of 700. C ends at 1100 - 0 ≥ 900, so the frame
		/// closes; C restarts a new frame at 850 and gets size 250.
		/// </summary>
		private static List<PrintShotConveyorFrame> CreateConveyorFrames(ProjectDefinition projectDefinition, IEnumerable<ParentedPattern> patterns, double frameSize)
		{
			var leftBoundsSortedPatterns = patterns.OrderByDescending(GetLeftLocation).ToList();
			var currentFrameSize = 0.0;
			var startingFramePosition = GetLeftLocation(leftBoundsSortedPatterns.Last());
			var frames = new List<PrintShotConveyorFrame>();
			var framePatterns = new List<ParentedPattern>();

			for (var i = leftBoundsSortedPatterns.Count - 1; i >= 0; i--)
			{
				var currentPattern = leftBoundsSortedPatterns[i];
				
				// Closes the current frame. When patterns remain, the conveyed distance works out
				// to the new start minus the old start: 700 - (700 - 850) = 850 in the example.
				// Setting i to Count makes the loop's decrement resume at the leftmost remaining
				// pattern.
				void AddFrame()
				{
					double conveyedFrameSize;

					if (leftBoundsSortedPatterns.Any())
					{
						startingFramePosition = GetLeftLocation(leftBoundsSortedPatterns.Last());
						var currentFrameStartLocation = framePatterns.Max(GetRightLocation);
						conveyedFrameSize = currentFrameSize - (currentFrameStartLocation - startingFramePosition);

						i = leftBoundsSortedPatterns.Count;
					}
					else
					{
						conveyedFrameSize = currentFrameSize;
					}

					frames.Add(new PrintShotConveyorFrame(framePatterns, currentFrameSize, conveyedFrameSize));

					framePatterns = new List<ParentedPattern>();
					currentFrameSize = 0.0;
				}

				// Starting past the frame length means the frame is full; the frame is closed and
				// scanning restarts from the leftmost remaining pattern.
				if (GetLeftLocation(currentPattern) - startingFramePosition >= frameSize)
				{
					AddFrame();
					continue;
				}

				// A pattern as wide as the frame is sliced to frame size; the pieces replace it in
				// the sorted list, and processing continues with the first piece.
				if (currentPattern.Pattern.GetBounds().Width >= frameSize)
				{
					var slicedPatterns = Slice(projectDefinition, currentPattern.Pattern, frameSize, out _).Select(p => new ParentedPattern(p, currentPattern)).ToList();

					if (slicedPatterns.Any())
					{
						leftBoundsSortedPatterns.RemoveAt(i);
						leftBoundsSortedPatterns = leftBoundsSortedPatterns.Concat(slicedPatterns).OrderByDescending(GetLeftLocation).ToList();
						i = leftBoundsSortedPatterns.IndexOf(slicedPatterns[0]);
						currentPattern = slicedPatterns[0];
					}
				}

				var thisWidth = GetRightLocation(currentPattern) - startingFramePosition;

				// currentFrameSize is the furthest right edge placed so far, measured from the
				// frame start.
				if (thisWidth < frameSize)
				{
					framePatterns.Add(currentPattern);
					currentFrameSize = Math.Max(currentFrameSize, thisWidth);
					leftBoundsSortedPatterns.RemoveAt(i);
				}

				// Index 0 is the rightmost pattern, so reaching it closes the frame; AddFrame then
				// restarts the scan if anything is left.
				if (i == 0)
				{
					AddFrame();
				}
			}

			return frames;
		}

		private static List<FiducialPattern> AssignFiducialsToPatterns(IEnumerable<PrintShotConveyorFrame> frames, Dictionary<Point2d, Entity> fiducials)
		{
			// Builds one FiducialPattern per frame pattern across all frames, ordered by left edge
			// in parent coordinates; availableFiducials tracks fiducials not yet handed out.
			var fiducialPatterns = frames.SelectMany(f => f.Patterns).Select(p => new FiducialPattern(p)).OrderBy(p => p.OriginalBounds.Min.X).ToList();
			var availableFiducials = fiducials.Keys.ToList();

			var trianglePoints = DesignNester.GetDelaunayTriangles(availableFiducials);
			foreach (var trianglePoint in trianglePoints)
			{
				var line1 = new Line2d(trianglePoint[0], trianglePoint[1]);
				var line2 = new Line2d(trianglePoint[0], trianglePoint[2]);
				var line3 = new Line2d(trianglePoint[1], trianglePoint[2]);

				var triangleLines = new[] { line1, line2, line3 };

				foreach (var framePattern in fiducialPatterns)
				{
					var framePatternBounds = framePattern.OriginalBounds;

					var line4 = new Line2d(framePatternBounds.BottomLeft(), framePatternBounds.TopLeft());
					var line5 = new Line2d(framePatternBounds.TopLeft(), framePatternBounds.TopRight());
					var line6 = new Line2d(framePatternBounds.TopRight(), framePatternBounds.BottomRight());
					var line7 = new Line2d(framePatternBounds.BottomLeft(), framePatternBounds.BottomRight());

					var framePatternLines = new[] { line4, line5, line6, line7 };

					// A pattern whose bounding rectangle crosses any triangle edge receives all
					// three triangle corners. A fiducial can therefore be shared by several
					// patterns, and each is removed from the available list once given out.
					if (!triangleLines.Any(line => framePatternLines.Any(line.IsIntersecting)))
					{
						continue;
					}

					foreach (var point in trianglePoint)
					{
						if (framePattern.FiducialEntities.Contains(fiducials[point]))
						{
							continue;
						}

						framePattern.FiducialEntities.Add(fiducials[point]);
						availableFiducials.Remove(point);
					}
				}
			}

			// Supplement any fully overlapped patterns with extra fiducials
			foreach (var fiducial in availableFiducials)
			{
				for (int i = 0; i < fiducialPatterns.Count; i++)
				{
					var framePattern = fiducialPatterns[i];

					var addFiducial = false;
					// A fiducial left of the first pattern goes to it, one right of the last
					// pattern goes to the last, and otherwise the first pattern whose X range
					// contains it gets it; break stops after one assignment.
					if (i == 0 && fiducial.X < framePattern.OriginalBounds.Min.X)
					{
						addFiducial = true;
					}
					else if (i == fiducialPatterns.Count - 1 && fiducial.X > framePattern.OriginalBounds.Max.X)
					{
						addFiducial = true;
					}
					else if (framePattern.OriginalBounds.Min.X <= fiducial.X && fiducial.X <= framePattern.OriginalBounds.Max.X)
					{
						addFiducial = true;
					}

					if (addFiducial && !framePattern.FiducialEntities.Contains(fiducials[fiducial]))
					{
						framePattern.FiducialEntities.Add(fiducials[fiducial]);
						break;
					}
				}
			}

			return fiducialPatterns;
		}

		/// <summary>
		/// Pairs an extracted pattern with the fiducials assigned to it and with its bounds in the
		/// parent pattern's coordinates.
		/// </summary>
		public class FiducialPattern
		{
			/// <summary>
			/// Starts empty and is filled by AssignFiducialsToPatterns.
			/// </summary>
			public List<Entity> FiducialEntities { get; } = new List<Entity>();

			public FiducialPattern(ParentedPattern extractedPattern)
			{
				ExtractedPattern = extractedPattern;

				var transform = new Transform2d();
				transform.Translate(extractedPattern.OffsetFromParent);

				// Bounds are translated by OffsetFromParent so they can be compared directly with
				// fiducial centers taken from the parent pattern.
				OriginalBounds = extractedPattern.Pattern.GetBounds().Transform(transform);
			}

			public ParentedPattern ExtractedPattern { get; }

			public RectangularBounds OriginalBounds { get; }
		}
	}
}
