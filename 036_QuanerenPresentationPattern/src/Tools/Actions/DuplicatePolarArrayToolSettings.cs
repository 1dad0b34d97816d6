/*
 * Persisted settings for the polar-array duplicate tool: the angle to fill, the number of copies
 * and the center X and Y. Each property writes through the base Set, and the count is first
 * clamped into a fixed range. Each property also has a static AtomicElement that pairs the backing
 * field's name and its default with a version-1 XML element and its reader and builder.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using Quaneren.Core.Serialization;
using static System.Math;

namespace Quaneren.Presentation.Pattern.Tools.Actions
{
	[Obfuscation(Exclude = true)]
	public class DuplicatePolarArrayToolSettings : EditingToolSettings
	{
		#region Construction and Destruction

		static DuplicatePolarArrayToolSettings()
		{
		}

		#endregion

		#region Overriden Methods

		public override Type ToolType => typeof(DuplicatePolarArrayTool);

		#endregion

		#region Properties

		public double AngleToFill
		{
			get => _angleToFill;
			set => Set(() => AngleToFill, ref _angleToFill, value);
		}
		/// <summary>
		/// PI / 4 is about 0.785, the Math.PI-based radian measure of an eighth of a turn.
		/// </summary>
		static public readonly double AngleToFillDefault = PI / 4;
		static public readonly AtomicElement<double> AngleToFillElement = new AtomicElement<double>(nameof(_angleToFill), AngleToFillDefault, new AtomicVersion<double>(1, DuplicatePolarArrayToolSettingsXml.Constants.V0001.AngleToFill, AtomicReader.ReadAsDouble, AtomicBuilder.BuildAsIs));

		/// <summary>
		/// These are declared before CountDefault, so CountDefault reads the already-initialized 2,
		/// since static fields initialize in textual order.
		/// </summary>
		static public readonly int MinimumCount = 2;
		static public readonly int MaximumCount = 100;
		public int Count
		{
			get => _count;
			// Clamps into [2, 100] before Set: 0 becomes 2, 150 becomes 100 and 37 stays 37.
			set => Set(() => Count, ref _count, Min(Max(value, MinimumCount), MaximumCount));
		}
		/// <summary>
		/// The default count equals the minimum, 2.
		/// </summary>
		static public readonly int CountDefault = MinimumCount;
		static public readonly AtomicElement<int> CountElement = new AtomicElement<int>(nameof(_count), CountDefault, new AtomicVersion<int>(1, DuplicatePolarArrayToolSettingsXml.Constants.V0001.Count, AtomicReader.ReadAsInteger, AtomicBuilder.BuildAsIs));

		public double CenterX
		{
			get => _centerX;
			set => Set(() => CenterX, ref _centerX, value);
		}
		/// <summary>
		/// The center defaults to the origin, (0, 0).
		/// </summary>
		static public readonly double CenterXDefault = 0.0;
		static public readonly AtomicElement<double> CenterXElement = new AtomicElement<double>(nameof(_centerX), CenterXDefault, new AtomicVersion<double>(1, DuplicatePolarArrayToolSettingsXml.Constants.V0001.CenterX, AtomicReader.ReadAsDouble, AtomicBuilder.BuildAsIs));

		public double CenterY
		{
			get => _centerY;
			set => Set(() => CenterY, ref _centerY, value);
		}
		static public readonly double CenterYDefault = 0.0;
		static public readonly AtomicElement<double> CenterYElement = new AtomicElement<double>(nameof(_centerY), CenterYDefault, new AtomicVersion<double>(1, DuplicatePolarArrayToolSettingsXml.Constants.V0001.CenterY, AtomicReader.ReadAsDouble, AtomicBuilder.BuildAsIs));

		#endregion

		#region Fields

		private double _angleToFill = AngleToFillDefault;

		/// <summary>
		/// Starts at CountDefault, which is inside the range, without passing through the clamp.
		/// </summary>
		private int _count = CountDefault;

		private double _centerX = CenterXDefault;

		private double _centerY = CenterYDefault;

		#endregion
	}
}
