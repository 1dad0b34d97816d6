/*
 * Reads a text file of triangulation measurements and builds one closed outline pattern from it.
 * BuildPatterns turns the entities from BuildEntitiesFromFile into a pattern, which is then
 * centered and made counterclockwise; an InvalidOperationException caught there is shown to the
 * user, and the method returns null. The input is read in one forward pass: the first nonblank
 * line gives the units, the next line gives the baseline length, and every later line gives a
 * point's distances from the two ends of the baseline. Each point is placed by the law of cosines,
 * and GetDistance converts every length to inches.
 */
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Presentation.Core;
using Quaneren.Conversion.Properties;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
namespace Quaneren.Conversion.Abl
{
	using Project = Quaneren.Core.Project;
	internal class AblImporter
	{
		public List<Pattern> BuildPatterns(Stream stream)
		{
			using StreamReader streamReader = new StreamReader(stream);
			try
			{
				// The pattern gets a fresh Guid and the default perimeter type.
				Pattern pattern = new Pattern(new EntityCollection(BuildEntitiesFromFile(streamReader)), Guid.NewGuid(), default(PerimeterType), new PerimeterOptions(true), new PatternConstraintContainer(), null, null, null).CenterEntities(true, true).WithCounterClockwisePerimeter();
				return new List<Pattern> { pattern };
			}
			catch (InvalidOperationException ex)
			{
				UniformMessageBox.ShowError(ex.Message);
				// A null result means the error has already been shown to the user.
				return null;
			}
		}

		/// <summary>
		/// Yields two entities: the closed polygon on the cut layer, then the baseline on the
		/// reference layer.
		/// </summary>
		private IEnumerable<Entity> BuildEntitiesFromFile(TextReader stream)
		{
			AbVerifierUnits unitsFromStream = GetUnitsFromStream(stream);
			double multiplier = 1.0;
			// For feetinch files, 12 scales only the feet part; GetDistance adds the inches part
			// unscaled, so "5,6" becomes 66.
			if (unitsFromStream == AbVerifierUnits.Feet || unitsFromStream == AbVerifierUnits.FeetAndInches)
			{
				multiplier = 12.0;
			}
			else if (unitsFromStream == AbVerifierUnits.Meters)
			{
				// This is inches per meter; inch files keep 1.0.
				multiplier = 39.3701;
			}
			// The length must be on the line right after the units line; a blank line there is an
			// error.
			string text = stream.ReadLine()?.Trim();
			if (text == null || text.Length == 0)
			{
				throw new InvalidOperationException(Resources.ABVerifierNoABLength);
			}
			double baselineLength = GetDistance(text, multiplier, unitsFromStream);
			if (baselineLength <= 0.0)
			{
				throw new InvalidOperationException(string.Format(Resources.ABVerifierInvalidLength, text));
			}
			List<Point2d> list = new List<Point2d>();
			// Fields split only on spaces and tabs, so a comma stays inside its field for
			// GetDistance.
			char[] whitespaceBreaks = new char[] { ' ', '\t' };
			while ((text = stream.ReadLine()) != null)
			{
				// The sentinels make any line whose field count fits no case below fail the
				// positive check and be skipped.
				double num = double.NegativeInfinity;
				double num2 = double.NegativeInfinity;
				string[] array = text.Split(whitespaceBreaks, StringSplitOptions.RemoveEmptyEntries);
				if (array.Length == 2)
				{
					num = GetDistance(array[0], multiplier, unitsFromStream);
					num2 = GetDistance(array[1], multiplier, unitsFromStream);
				}
				else if (array.Length == 3 && unitsFromStream == AbVerifierUnits.FeetAndInches)
				{
					// Checks whether the first field already holds "feet,inches". For "3,4 5, 6"
					// the first distance is "3,4" and the second is "5,6". For "3, 4 5,6" the
					// first two fields join to give "3,4".
					bool num3 = array[0].Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Length == 2;
					num = GetDistance(num3 ? array[0] : (array[0] + array[1]), multiplier, unitsFromStream);
					num2 = GetDistance(num3 ? (array[1] + array[2]) : array[2], multiplier, unitsFromStream);
				}
				else if (array.Length == 4 && unitsFromStream == AbVerifierUnits.FeetAndInches)
				{
					num = GetDistance(array[0] + array[1], multiplier, unitsFromStream);
					num2 = GetDistance(array[2] + array[3], multiplier, unitsFromStream);
				}
				// A parse failure returns -1, and any zero or negative distance drops the line.
				if (num > 0.0 && num2 > 0.0)
				{
					// This is the angle at the baseline's start point. With distances 3 and 5 and
					// a baseline of 4, cos = (9+16-25)/24 = 0, giving π/2 and the point (0,3).
					double angle = GetAngle(num, baselineLength, num2);
					// The result is NaN when the lengths cannot form a triangle. For example, 1,
					// 10 and 20 give cos = -14.95.
					if (!double.IsNaN(angle))
					{
						double num4 = num * Math.Cos(angle);
						double num5 = num * Math.Sin(angle);
						if (!double.IsNaN(num4) && !double.IsNaN(num5))
						{
							// Acos returns a value in [0,π], so every point lies at y ≥ 0, on one
							// side of the baseline.
							list.Add(new Point2d(num4, num5));
						}
					}
				}
			}
			if (list.Count < 3)
			{
				throw new InvalidOperationException(string.Format(Resources.ABVerifierNotEnoughPoints, list.Count));
			}
			// Repeats the first point so the polyline closes; the points keep their file order.
			list.Add(list[0]);
			yield return new PolyEntity(Project.DefaultCutLayer, Project.DefaultSecondaryLayers, list);
			yield return new LineEntity(Project.DefaultReferenceLayer, Project.DefaultSecondaryLayers, new Line2d(Point2d.Zero, new Point2d(baselineLength, 0.0)));
		}
		/// <summary>
		/// Skips blank and whitespace-only lines; the first nonblank line must name the units.
		/// </summary>
		private static AbVerifierUnits GetUnitsFromStream(TextReader stream)
		{
			string obj;
			string result;
			do
			{
				result = stream.ReadLine();
				obj = result;
			}
			while (result != null && obj.Trim().Length == 0);
			if (obj == null)
			{
				throw new InvalidOperationException(Resources.ABVerifierEmptyOrInvalidFile);
			}
			AbVerifierUnits abVerifierUnits = UnitsFromString(obj);
			if (abVerifierUnits == AbVerifierUnits.Invalid)
			{
				throw new InvalidOperationException(string.Format(Resources.ABVerifierInvalidUnits, obj));
			}
			return abVerifierUnits;
		}

		/// <summary>
		/// Matching ignores case and surrounding whitespace.
		/// </summary>
		private static AbVerifierUnits UnitsFromString(string inputString)
		{
			inputString = inputString.Trim().ToLowerInvariant();
			switch (inputString)
			{
				case "feet":
					return AbVerifierUnits.Feet;
				case "inch":
					return AbVerifierUnits.Inch;
				case "feetinch":
					return AbVerifierUnits.FeetAndInches;
				case "meters":
					return AbVerifierUnits.Meters;
				default:
					return AbVerifierUnits.Invalid;
			}
		}

		/// <summary>
		/// Returns -1 for empty, unparsable or negative text. Outside feetinch mode, anything after
		/// the first comma is ignored, so "2,6" is 24 in feet but 30 in feetinch.
		/// </summary>
		private static double GetDistance(string inputString, double multiplier, AbVerifierUnits units)
		{
			string[] array = inputString.Split(new char[] { ',' });
			if (array.Length < 1)
			{
				return -1.0;
			}
			string text = array[0].Trim();
			if (text.Length == 0)
			{
				return -1.0;
			}
			if (!text.TryParse(NumberFormatInfo.InvariantInfo, out var result) || result < 0.0)
			{
				return -1.0;
			}
			result *= multiplier;
			if (units == AbVerifierUnits.FeetAndInches && array.Length > 1 && array[1].Trim().TryParse(NumberFormatInfo.InvariantInfo, out var result2) && result2 > 0.0)
			{
				result += result2;
			}
			return result;
		}

		/// <summary>
		/// Law of cosines; callers pass only positive lengths, so d is never zero.
		/// </summary>
		private static double GetAngle(double leftSideLength, double rightSideLength, double oppositeSideLength)
		{
			double num = leftSideLength * leftSideLength + rightSideLength * rightSideLength - oppositeSideLength * oppositeSideLength;
			double d = 2.0 * leftSideLength * rightSideLength;
			return Math.Acos(num / d);
		}
		private enum AbVerifierUnits
		{
			Meters,
			Feet,
			Inch,
			FeetAndInches,
			Invalid
		}
	}
}
