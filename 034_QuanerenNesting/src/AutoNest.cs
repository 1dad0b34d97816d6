/*
 * Prepares data for an external nesting engine and converts its answer back into pattern copies.
 * It first checks, through the registry and a dongle query, whether the engine can run.
 * NestWithScapos builds one parameter record per pattern that still has quota: its perimeter,
 * rotation rules, stripe or plaid snapping data and placement group. It hands these, with
 * obstructions from GetScaposObstructions, to ScaposInterop. The engine reports back through
 * HandleScaposResult, which rebuilds each solved nest as a CopyCollection for the caller's
 * handler. Both the request and the result use the list of nests from the current nest onward, in
 * the same order.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.IO;
using Quaneren.Core.Mathematics;
using Quaneren.Core.Nesting;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Core.Nesting.Materials;
using Quaneren.Core.Nesting.Materials.Patterns;
using Quaneren.Nesting.Forge;
using Quaneren.Nesting.Scapos;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.Editors;
using Microsoft.Win32;

namespace Quaneren.Nesting
{
	public class AutoNest
	{
		/// <summary>
		/// The integer returned by ScaposInterop.AutoNester.Run is cast directly to this enum, so
		/// the declaration order (Success = 0 onward) must stay as it is.
		/// </summary>
		public enum Result
		{
			Success,
			InputError,
			InternalError,
			Unavailable,
		}

		/// <summary>
		/// The positive values are bit flags that permit flipping. The negative values force a flip
		/// and are not flags, so they must not be combined with bitwise operators.
		/// </summary>
		public enum FlipStates {
			NoFlip = 0,
			AllowFlipX = 1 << 0,
			AllowFlipY = 1 << 1,
			AllowFlipXy = (1 << 0 | 1 << 1),
			ForceFlipX = -1,
			ForceFlipY = -2,
			ForceFlipXy = -3
		};

		public delegate void ForgeResultHandler(AutoNestingResult nests, out double @yield);

		public delegate int ScaposErrorHandler(string message);

		public delegate void ScaposResultHandler(List<CopyCollection> nests, double @yield, double targetTime, double targetYield, bool timeLimited);

		public delegate void UpdatePatternInfo();

		public delegate void ScaposInitializeFeature();

		private static readonly string NestFabInstallLocation;
		private static bool? _codeMeterInstalled;
		/// <summary>
		/// Serializes calls to ScaposInterop.GetScaposDongleVersion across threads.
		/// </summary>
		private static readonly object ScaposQueryLock;

		/// <summary>
		/// Returns null when the key or value is missing, or when opening or reading the key
		/// throws. The exception is swallowed after the key is closed.
		/// </summary>
		private static string GetNestFabLocation()
		{
			string result = null;
			RegistryKey key = null;
			try {
				key = Registry.CurrentUser.OpenSubKey("Software\\NestFab");
				if (key != null) {
					object info = key.GetValue("Location");
					if (info != null) {
						result = info.ToString();
					}
					key.Close();
				}
			} catch (Exception) {
				if (key != null) {
					key.Close();
				}
			}
			return result;
		}

		static AutoNest()
		{
			ScaposQueryLock = new object();
			// Read once per process, so a later change in the registry is not seen until restart.
			NestFabInstallLocation = GetNestFabLocation();
		}

		public static bool IsNestFabInstalled {
			get {
				// The registry value is cached, but the file's existence is checked on every call.
				return NestFabInstallLocation != null && File.Exists(NestFabInstallLocation);
			}
		}

		public static string NestFabPath {
			get {
				return NestFabInstallLocation;
			}
		}

		private static string GetCodeMeterLocation()
		{
			RegistryKey codeMeterKey = null;
			string codeMeterLocation = null;
			try {
				// The key is opened under HKEY_CLASSES_ROOT, and its default (unnamed) value is
				// used as a file path. Unlike GetNestFabLocation, exceptions here propagate to the
				// caller after the key is closed.
				codeMeterKey = Registry.ClassesRoot.OpenSubKey("TypeLib\\{00040000-0000-1012-8005-0000C06B5161}\\1.0\\0\\win64");
				object codeMeterInfo = codeMeterKey != null ? codeMeterKey.GetValue(null) : null;
				if (codeMeterInfo != null) {
					codeMeterLocation = codeMeterInfo.ToString();
				}
			} finally {
				if (codeMeterKey != null) {
					codeMeterKey.Close();
				}
			}
			return codeMeterLocation;
		}

		public const int ScaposNotAvailable = -1;

		/// <summary>
		/// Returns ScaposNotAvailable when the located file is missing, and caches that outcome in
		/// _codeMeterInstalled. Later calls then skip the registry lookup. Only when the file
		/// exists is the dongle itself queried.
		/// </summary>
		public static int GetScaposDongleVersion()
		{
			if (_codeMeterInstalled == null) {
				string codeMeterLocation = GetCodeMeterLocation();
				if (codeMeterLocation == null || !File.Exists(codeMeterLocation)) {
					_codeMeterInstalled = false;
					return ScaposNotAvailable;
				}
				_codeMeterInstalled = true;
			} else if (_codeMeterInstalled.Value == false) {
				return ScaposNotAvailable;
			}

			lock (ScaposQueryLock) {
				return ScaposInterop.GetScaposDongleVersion();
			}
		}


		/// <summary>
		/// Converts to the integer code that AutoNester.Run expects. An undefined enum value throws
		/// instead of being passed through.
		/// </summary>
		private static int GetMarkerCombinationModeAsInteger(ScaposMarkerCombinationMode mode)
		{
			switch (mode) {
				case ScaposMarkerCombinationMode.Chain:
					return 0;
				case ScaposMarkerCombinationMode.Gear:
					return 1;
				case ScaposMarkerCombinationMode.Mix:
					return 2;
				default:
					throw new ArgumentOutOfRangeException(nameof(mode), mode, null);
			}
		}

		public static Result NestWithScapos(int scaposVersion,
											PresentationProject project,
											IEnumerable<Pattern> patterns,
											List<ObstructionParameters> obstructions,
											IAlignmentManager alignmentManager,
											INestSettings nestSettings,
											Axis snappingAxes,
											RectangularBounds bounds,
											AutoNestOption option,
											double runtime,
											NonnegativeDouble edgeSpacing,
											NonnegativeDouble copySpacing,
											bool enablePlacementGroups,
											ScaposMarkerCombinationMode markerCombinationMode,
											ScaposErrorHandler errorHandler,
											ScaposResultHandler resultHandler)
		{
			// Only one engine run may be active at a time. A second request is reported through
			// errorHandler and returns Unavailable without building anything.
			if (ScaposInterop.IsAutoNesterRunning) {
				errorHandler(Properties.Resources.ScaposIsAlreadyRunning);
				return Result.Unavailable;
			}

			List<Nest> applicableNests = GetApplicableNests(project, option);
			if (applicableNests == null) {
				return Result.InputError;
			}

			NonnegativeDouble spacing = new NonnegativeDouble(copySpacing);
			List<Point> boundingBox;
			List<Pattern> patternList;

			NonnegativeDouble nestSpacing = new NonnegativeDouble(edgeSpacing);
			// The four corners are inset by the edge spacing, in the order min-min, min-max,
			// max-max, max-min. For example, bounds (0,0)-(100,50) with spacing 2 give (2,2),
			// (2,48), (98,48), (98,2).
			boundingBox = new List<Point>() {
				new Point() {X = bounds.Min.X + nestSpacing, Y = bounds.Min.Y +nestSpacing},
				new Point() {X = bounds.Min.X + nestSpacing, Y = bounds.Max.Y -nestSpacing},
				new Point() {X = bounds.Max.X - nestSpacing, Y = bounds.Max.Y -nestSpacing},
				new Point() {X = bounds.Max.X - nestSpacing, Y = bounds.Min.Y +nestSpacing}
			};
			// Sorting by group keeps the pattern order deterministic. The same order is used for
			// patternParameters and nestedPatterns, so engine indexes line up with both lists.
			patternList = patterns.OrderBy(p => p.Group).ToList();

			// Each distinct non-empty group Guid gets an index starting at 2, in sorted order.
			// Ungrouped patterns get 1 further down. For example, groups A < B map to 2 and 3.
			Dictionary<Guid, int> placementGroupMap = patternList
				.Where(p => p.Group != Guid.Empty)
				.Select(p => p.Group).Distinct().Select((g, i) => new { Guid = g, Index = (i + 2) })
				.ToDictionary(a => a.Guid, a => a.Index);

			// A single pair is shared by all patterns. Each pattern that snaps to the roll pattern
			// writes the same repeat width and offset into it.
			Point patternInfo = new Point(), patternParams = new Point();
			List<PatternParameters> patternParameters = new List<PatternParameters>();
			List<Pattern> nestedPatterns = new List<Pattern>();
			foreach (Pattern pattern in patternList) {
				// Patterns whose total quota is zero are left out of both parallel lists entirely.
				if (pattern.Constraints.Quota.TotalQuota != 0) {
					PatternParameters parameters = default(PatternParameters);
					parameters.StripeOffset = new Point(-1, -1);

					Poly2d nestingPerimeter = null;

					ContinuousEntity alignmentEntity = AlignmentManager.GetAlignmentEntity(pattern, alignmentManager.CurrentAlignmentLayer);

					double nestedRotation = 0.0;

					// When an alignment entity exists, the perimeter is pre-rotated to the
					// alignment angle. The rotation step is limited to 180 when a positive step is
					// configured, and is -360 otherwise.
					if (alignmentEntity != null) {
						parameters.RotationStep = pattern.Constraints.Rotation != null && pattern.Constraints.Rotation.Step > 0 ? 180: -360;
						parameters.RotationTolerance = 0.0;

						double alignmentRotation = AlignmentManager.GetAlignmentRotation(alignmentEntity, alignmentManager.AlignmentDirection);
						nestingPerimeter = pattern.GetRotatedNestingPerimeter(alignmentRotation);
						nestedRotation = alignmentRotation;
					} else {
						switch (pattern.Constraints.InitialCopyRotation.Type) {
							case RotationType.Custom:
								nestedRotation = pattern.Constraints.InitialCopyRotation.Rotation;
								nestingPerimeter = pattern.GetRotatedNestingPerimeter(nestedRotation);
								break;
							case RotationType.Zero:
								nestingPerimeter = pattern.GetNestingPerimeter();
								break;
							case RotationType.CurrentRotation:
								nestedRotation = pattern.Rotation;
								nestingPerimeter = pattern.GetRotatedNestingPerimeter(nestedRotation);
								break;
							default:
								throw new ArgumentOutOfRangeException();
							// Invalid leaves nestedRotation at 0 and nestingPerimeter unset.
							case RotationType.Invalid:
								break;
						}
						if (pattern.Constraints.Rotation == null) {
							parameters.RotationStep = 0;
							parameters.RotationTolerance = 0.0;
						} else {
							double step = pattern.Constraints.Rotation.Step;
							// A zero step is sent as -360, the same value that
							// GetScaposObstructions uses for its fixed obstructions. A non-zero
							// step is converted to degrees.
							if (step.Equals(0)) {
								parameters.RotationStep = -360;
							} else {
								parameters.RotationStep = step.ToDegrees();
							}
							parameters.RotationTolerance = 0.0;
						}
					}

					if (snappingAxes != 0) {
						RollTemplate roll;
						if ((roll = project.CurrentMaterialTemplate as RollTemplate) != null) {
							// Alignment-layer entities are rotated by the same angle as the
							// perimeter, so the horizontal and vertical tests below match the
							// orientation actually sent to the engine.
							List<ContinuousEntity> alignmentEntities = pattern.Entities.OfType<ContinuousEntity>()
								.Where(e => e.SecondaryLayers.Any(l => l is AlignmentLayer))
								.Select(e => nestedRotation != 0.0 ? RotateEntity(e, nestedRotation) : e)
								.ToList();
							if (alignmentEntities.Any()) {
								StripeMaterialPattern stripePattern;
								PlaidMaterialPattern plaidPattern;

								if ((stripePattern = roll.Pattern as StripeMaterialPattern) != null && (snappingAxes & Axis.Y) != 0) {
									ContinuousEntity entity = alignmentEntities.FirstOrDefault(e => Line2d.HorizontalVector.IsParallel(e.Start, e.End, 0.001, out _));
									if (entity != null) {
										// Keeps a negative step such as -360 unchanged, and
										// otherwise limits rotation to 180 so the stripe stays
										// aligned.
										parameters.RotationStep = parameters.RotationStep >= 0 ? 180 : parameters.RotationStep;
										parameters.RotationTolerance = 0.0;
										parameters.StripeOffset.Y = 0.0;
										// The engine receives the start of the first horizontal
										// alignment entity as the stripe reference.
										parameters.StripeAlignmentPoint.Y = entity.Start.Y;
										patternInfo.Y = stripePattern.RepeatWidth;
										patternParams.Y = stripePattern.Offset;
									}
								}
								if ((plaidPattern = roll.Pattern as PlaidMaterialPattern) != null)
								{
									if ((snappingAxes & Axis.Y) != 0) {
										ContinuousEntity entity = alignmentEntities.FirstOrDefault(e => Line2d.HorizontalVector.IsParallel(e.Start, e.End, 0.001, out _));
										if (entity != null) {
											parameters.RotationStep = parameters.RotationStep >= 0 ? 180 : parameters.RotationStep;
											parameters.RotationTolerance = 0.0;
											parameters.StripeOffset.Y = 0.0;
											parameters.StripeAlignmentPoint.Y = entity.Start.Y;
											patternInfo.Y = plaidPattern.VerticalRepeatWidth;
											patternParams.Y = plaidPattern.VerticalOffset;
										}
									}
									if ((snappingAxes & Axis.X) != 0) {
										ContinuousEntity entity = alignmentEntities.FirstOrDefault(e => Line2d.VerticalVector.IsParallel(e.Start, e.End, 0.001, out _));
										if (entity != null) {
											parameters.RotationStep = parameters.RotationStep >= 0 ? 180 : parameters.RotationStep;
											parameters.RotationTolerance = 0.0;
											parameters.StripeOffset.X = 0.0;
											parameters.StripeAlignmentPoint.X = entity.Start.X;
											patternInfo.X = plaidPattern.HorizontalRepeatWidth;
											patternParams.X = plaidPattern.HorizontalOffset;
										}
									}
								}
							}
						}
					}

					// The perimeter is converted point by point. Its first point later serves as
					// the pivot for the engine's rotation in HandleScaposResult.
					parameters.Perimeter = Utilities.GetScaposPerimeter(nestingPerimeter).Select(ToScaposPoint).ToList();
					parameters.PerimeterLength = parameters.Perimeter.Count;
					parameters.FlipState = (int)FlipStates.NoFlip;

					// Counts manual copies on every nest of the current material, including nests
					// before the current one.
					int manualCopiesCreated = project.GetNests(project.CurrentMaterialTemplate).Sum(nest =>
							nest.Copies.Count(copy => copy.Source == pattern));
					int cutCopiesCreated = project.GetCutCopyCountOnCurrentMaterialNests(pattern,
							applicableNests.AsReadOnly(), nestSettings.CutCopyRestrictionCondition);
					// The engine is asked only for the remaining copies. For example, a quota of
					// 10 with 3 manual copies and 2 cut copies sends 7.
					parameters.Quota = pattern.Constraints.Quota.TotalQuota - manualCopiesCreated - cutCopiesCreated;
					parameters.Group = placementGroupMap.ContainsKey(pattern.Group) ? placementGroupMap[pattern.Group] : 1;
					patternParameters.Add(parameters);
					nestedPatterns.Add(pattern);
				}
			}
			// The log directory is created before the run because the engine is given a log path
			// inside it.
			if (!Directory.Exists(Constants.QuanerenCommonLogPath)) {
				CommonFolderAccess.CreateAppDataFolder(Constants.QuanerenCommonLogPath, "");
			}
			return (Result)ScaposInterop.AutoNester.Run(
				scaposVersion,
				patternParameters,
				obstructions,
				applicableNests.Count,
				boundingBox,
				spacing,
				patternInfo,
				patternParams,
				enablePlacementGroups,
				GetMarkerCombinationModeAsInteger(markerCombinationMode),
				runtime,
				Path.Combine(Constants.QuanerenCommonLogPath, "scapos-autonest"),
				message => errorHandler(message),
				solution => HandleScaposResult(solution, nestedPatterns, patternParameters, applicableNests.AsReadOnly(), alignmentManager, resultHandler));
		}

		/// <summary>
		/// Turns everything already present on the applicable nests into fixed obstructions, each
		/// tagged with the position of its nest in the list. That position lines up with the nest
		/// indexes the engine returns. A missing current nest yields an empty list with InputError.
		/// </summary>
		public static (List<ObstructionParameters>, Result) GetScaposObstructions(PresentationProject project, AutoNestOption option)
		{
			List<Nest> applicableNests = GetApplicableNests(project, option);
			if (applicableNests == null) {
				return (new List<ObstructionParameters>(), Result.InputError);
			}

			// Create obstructions parameters.
			List<ObstructionParameters> parameterList = new List<ObstructionParameters>();
			int currentNestedIndex = 0;
			foreach (Nest nest in applicableNests) {
				foreach (Copy copy in nest.Copies) {
					ObstructionParameters obstructionParams = default(ObstructionParameters);
					Poly2d nestingPerimeter = copy.GetNestingPerimeter();
					nestingPerimeter.Rotate(0.0);
					obstructionParams.RotationStep = -360;
					obstructionParams.RotationTolerance = 0.0;
					obstructionParams.Perimeter = Utilities.GetScaposPerimeter(nestingPerimeter).Select(ToScaposPoint).ToList();
					obstructionParams.PerimeterLength = obstructionParams.Perimeter.Count;
					FlipStates flipState = FlipStates.NoFlip;
					// Existing copies keep their flip as a forced state. When only one axis is
					// flipped, the matching single-axis force value is used.
					if (copy.Flip.HasFlag(Axis.X) && copy.Flip.HasFlag(Axis.Y)) {
						flipState = FlipStates.ForceFlipXy;
					} else {
						if (copy.Flip.HasFlag(Axis.X)) {
							flipState = FlipStates.ForceFlipX;
						}
						if (copy.Flip.HasFlag(Axis.Y)) {
							flipState = FlipStates.ForceFlipY;
						}
					}
					obstructionParams.FlipState = (int)flipState;
					// Each obstruction is placed exactly once, at zero offset, with a -360
					// rotation step.
					obstructionParams.Quota = 1;
					obstructionParams.Offset = ToScaposPoint(Point2d.Zero);
					obstructionParams.NestIndex = currentNestedIndex;
					parameterList.Add(obstructionParams);
				}
				// Add material flaw obstructions.
				foreach (Flaw flaw in nest.Material.Flaws)
				{
					List<Point> points = Utilities.GetScaposPerimeter(new Poly2d(flaw.GetNestingPerimeter())).Select(ToScaposPoint).ToList();
					ObstructionParameters obstructionParams = new ObstructionParameters
					{
						RotationStep = -360,
						RotationTolerance = 0.0,
						Perimeter = points,
						PerimeterLength = points.Count,
						FlipState = (int)FlipStates.NoFlip,
						Quota = 1,
						Offset = ToScaposPoint(Point2d.Zero),
						NestIndex = currentNestedIndex
					};
					parameterList.Add(obstructionParams);
				}
				// Add hide perimeter.
				if (nest.HidePerimeter != null) {
					// The hide perimeter is inverted so that the area outside it becomes
					// obstruction polygons.
					foreach (IPerimeterProvider perimeterProvider in 
						NestHelpers.InvertPerimeter(nest.HidePerimeter)) {
						List<Point> points = Utilities.GetScaposPerimeter(perimeterProvider.GetNestingPerimeter()).Select(ToScaposPoint).ToList();
						ObstructionParameters obstructionParams = new ObstructionParameters
						{
							RotationStep = -360,
							RotationTolerance = 0.0,
							Perimeter = points,
							PerimeterLength = points.Count,
							FlipState = (int)FlipStates.NoFlip,
							Quota = 1,
							Offset = ToScaposPoint(Point2d.Zero),
							NestIndex = currentNestedIndex
						};
						parameterList.Add(obstructionParams);
					}
				}
				++currentNestedIndex;
			}
			return (parameterList, Result.Success);
		}

		/// <summary>
		/// Returns the current nest followed by every nest listed after it for the current
		/// material. Returns null when there is no current nest. If the current nest is not in the
		/// list, the result holds only the current nest.
		/// </summary>
		public static List<Nest> GetApplicableNests(PresentationProject project, AutoNestOption option)
		{
			Nest currentNest = project.CurrentNest;
			if (currentNest == null) {
				return null;
			}

			List<Nest> currentAndAfterNests = new List<Nest>() { currentNest };
			bool found = false;
			foreach (Nest nest in project.GetNests(project.CurrentMaterialTemplate)) {
				if (found) {
					currentAndAfterNests.Add(nest);
				} else if (nest == currentNest) {
					found = true;
				}
			}
			return currentAndAfterNests;
		}

		/// <summary>
		/// Nests listed before the current nest go to the first list; the current nest and
		/// everything after go to the second. With no current nest, both lists are empty. If the
		/// current nest is not found, every nest lands in the first list.
		/// </summary>
		public static (List<Nest> before, List<Nest> including)SplitNestsAtCurrent(PresentationProject project)
		{
			List<Nest> beforeCurrentNest = new List<Nest>();
			List<Nest> includingCurrentNest = new List<Nest>();

			Nest currentNest = project.CurrentNest;
			if (currentNest == null) {
				return (beforeCurrentNest, includingCurrentNest);
			}

			bool pastCurrentNest = false;
			foreach (Nest nest in project.GetNests(project.CurrentMaterialTemplate)) {
				if (pastCurrentNest || nest == currentNest) {
					pastCurrentNest = true;
					includingCurrentNest.Add(nest);
				} else {
					beforeCurrentNest.Add(nest);
				}
			}
			return (beforeCurrentNest, includingCurrentNest);
		}

		/// <summary>
		/// Each engine nest is expanded into nest_multiplicity collections. Engine nest i
		/// corresponds to existingNests[i] as long as i is in range.
		/// </summary>
		private static void HandleScaposResult(
			ManagedProjectSolution solution,
			List<Pattern> patternList,
			List<PatternParameters> patternParameterList,
			ReadOnlyCollection<Nest> existingNests,
			IAlignmentManager alignmentManager,
			ScaposResultHandler resultHandler)
		{
			List<CopyCollection> result = new List<CopyCollection>();

			for (int nestIndex = 0; nestIndex < solution.nests.Count; nestIndex++) {
				ManagedNestSolution nest = solution.nests[nestIndex];

				for (int clones = 0; clones < nest.nest_multiplicity; clones++) {
					CopyCollection copies = new CopyCollection();
					// Only add existing nests in the first nest computed.
					if (nestIndex < existingNests.Count && clones <= 0) {
						copies.AddRange(existingNests[nestIndex].Copies);
					}
					for (int copyIndex = 0; copyIndex < nest.totalCopies; copyIndex++) {
						int patternIndex = nest.polygonIndexReference[copyIndex];
						// Indexes at or past the pattern list are skipped. Indexes map onto
						// patternList, which holds only the patterns that were given
						// parameters.
						if (patternIndex < patternList.Count) {
							Pattern pattern = patternList[patternIndex];
							Copy copy = new Copy(pattern, new Point2d(0.0, 0.0), 0.0, Axis.None, Guid.Empty);

							Point2d ptpiv = FromScaposPoint(patternParameterList[patternIndex].Perimeter[0]);
							double rad = nest.angles[copyIndex].ToRadians();
							Point2d translation = new Point2d(nest.x_translations[copyIndex], nest.y_translations[copyIndex]);

							var transform = new Transform2d();

							ContinuousEntity alignmentEntity = AlignmentManager.GetAlignmentEntity(pattern, alignmentManager.CurrentAlignmentLayer);
							// Rebuilds the same pre-rotation that was applied to the perimeter
							// sent to the engine, because the engine's angle and translation are
							// relative to that rotated shape.
							if (alignmentEntity != null) {
								double alignmentRotation = AlignmentManager.GetAlignmentRotation(alignmentEntity, alignmentManager.AlignmentDirection);
								transform.Rotate(alignmentRotation);
							} else if (pattern.Constraints.InitialCopyRotation.Type == RotationType.Custom) {
								transform.Rotate(pattern.Constraints.InitialCopyRotation.Rotation);
							} else if (pattern.Constraints.InitialCopyRotation.Type == RotationType.CurrentRotation) {
								transform.Rotate(pattern.Rotation);
							}

							// The engine's angle is applied about the perimeter's first point, and
							// only then is the engine translation added. Changing this order would
							// place copies at different positions.
							transform.Translate(-ptpiv);
							transform.Rotate(rad);
							transform.Translate(ptpiv);

							transform.Translate(translation);

							copy = copy.Transform(transform);
							copies.Add(copy);
						}
					}
					result.Add(copies);
				}
			}
			resultHandler(result, solution.yield, solution.targetTime, solution.targetYield, solution.timeLimited);
		}

		/// <summary>
		/// Copies only X and Y between the two point types.
		/// </summary>
		public static Point ToScaposPoint(Point2d point)
		{
			return new Point() { X = point.X, Y = point.Y };
		}

		public static Point2d FromScaposPoint(Point point)
		{
			return new Point2d(point.X, point.Y);
		}

		/// <summary>
		/// Transforms a clone, so the pattern's own entity is left unchanged.
		/// </summary>
		private static ContinuousEntity RotateEntity(ContinuousEntity entity, double rotation)
		{
			var transform = new Transform2d();
			ContinuousEntity ent = (ContinuousEntity) entity.Clone();
			transform.Rotate(rotation);
			ent.Transform(transform);
			return ent;
		}
	}
}
