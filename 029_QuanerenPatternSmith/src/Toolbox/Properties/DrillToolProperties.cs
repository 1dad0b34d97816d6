/*
 * Editable model for a drill tool. Dwell time is seeded from the tool and clamped to 100..2000 ms
 * on edit. MakeTool builds a new DrillTool from the dwell time, the source Remap and Id, and a
 * default mount constraint.
 */
using System.Linq.Expressions;
using Quaneren.Core;
using Quaneren.Core.Mathematics;
using Quaneren.Core.Plotting;
using Quaneren.Presentation.Core.Properties;
using Color = System.Windows.Media.Color;
using Point2D = System.Windows.Point;
using ToolTips = Quaneren.Presentation.Core.Properties.ToolTips;

namespace Quaneren.PatternSmith.Toolbox.Properties
{
    public class DrillToolProperties : CommonToolProperties
    {
		private double _dwellTime;

		public DrillToolProperties(DrillTool tool)
			: base(tool)
		{
			// Bypasses the clamp, so a tool's out-of-range dwell time survives until edited.
			_dwellTime = tool.DwellTime;
		}

		public DrillToolProperties(string name, HSLColor color)
			: this(new DrillTool(name, color))
		{
		}

		public override string ImageName
		{
			get
			{
				return "Drill";
			}
		}

		// Units are in milliseconds.
		public double DwellTime
		{
			get
			{
				return _dwellTime;
			}
			
			set
			{
				// Example: 50 ms becomes 100 and 5000 ms becomes 2000.
				Set(() => DwellTime, ref _dwellTime, value.MinMax(MinimumDwellTime, MaximumDwellTime));
			}
		}
		public double MinimumDwellTime
		{
			get
			{
				return 100.0;
			}
			
		}
		public double MaximumDwellTime
		{
			get
			{
				return 2000.0;
			}
		}
		public bool IsDwellTimeValid
		{
			get
			{
				// The setter always clamps, so this is false only when the constructor loaded an
				// out-of-range value.
				return _dwellTime >= MinimumDwellTime && _dwellTime <= MaximumDwellTime;
			}
		}

		public string DwellTimeToolTip
		{
			get
			{
				// Milliseconds are shown with F0 (no decimals) and no unit conversion.
				return string.Format(ToolTips.AcceptableRange, MinimumDwellTime.ToString("F0"),
					MaximumDwellTime.ToString("F0"), Resources.MillisecondsLabel);
			}
		}

		public override Tool MakeTool()
		{
			// No speed is passed, and default(ToolMountConstraint) replaces any selected
			// constraint.
			return new DrillTool(
				Name, Color, new PositiveDouble(DwellTime), 
				Tool.Remap, default(ToolMountConstraint), false, 0.0, 0.0, Tool.Id);
		}
	}
}
