/*
 * Properties model for a print tool that replaces the unlimited speed ceiling with a printer
 * maximum. The inherited setter reads the virtual MaximumDefaultMaxSpeed, so edits are clamped to
 * that value, and the tooltip shows the converted number instead of the unlimited label. MakeTool
 * builds a PrintTool with the base's mount settings.
 */
using System.Linq.Expressions;
using Quaneren.Core;
using Quaneren.Core.Mathematics;
using Quaneren.Core.Plotting;
using Quaneren.Core.Plotting.Printing;
using Quaneren.Presentation.Core.Converters;
using Quaneren.Presentation.Core.Properties;
using Quaneren.PatternSmith.Properties;

namespace Quaneren.PatternSmith.Toolbox.Properties
{
	public class PrintToolProperties : ContinuousToolProperties
	{
		public PrintToolProperties(PrintTool tool)
			: base(tool)
		{
		}

		public PrintToolProperties(string name, HSLColor color)
			: this(new PrintTool(name, color))
		{
		}

		public override string ImageName
		{
			get
			{
				return "Print";
			}
		}

		public override double MaximumDefaultMaxSpeed
		{
			get
			{
				// This value becomes the upper clamp in the inherited DefaultMaxSpeed setter.
				return PrintingUtilities.MaxPrinterSpeed;
			}
		}

		public override string DefaultMaxSpeedToolTip
		{
			get
			{
				// Both bounds go through the length converter, because the maximum here is finite.
				return string.Format(ToolTips.AcceptableRange,
					AppSettings.Default.LengthConverter.FromNative(MinimumDefaultMaxSpeed).ToString(
						LengthUnitsConverter.GetFormat(null)), AppSettings.Default.LengthConverter.FromNative(MaximumDefaultMaxSpeed).ToString(
										LengthUnitsConverter.GetFormat(null)),
					AppSettings.Default.LengthPerSecondUnitsLabel);
			}
		}

		public override Tool MakeTool()
		{
			return new PrintTool(
				Name, Color, new PositiveDouble(DefaultMaxSpeed),
				Tool.Remap, InitialToolMountConstraint, MountPointOffsetOverride, MountPointOffsetX, MountPointOffsetY, Tool.Id);
		}
	}
}
