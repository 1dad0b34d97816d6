/*
 * Editable model for a notch tool, derived directly from CommonToolProperties, so it keeps its own
 * mount-constraint field. Width is seeded from the tool and clamped to 0.1..0.26 mm on edit.
 * MakeTool builds a NotchTool from that width and constraint, with the offset override off, and
 * keeps the source Remap and Id.
 */
using System.Linq.Expressions;
using Quaneren.Core;
using Quaneren.Core.Mathematics;
using Quaneren.Core.Plotting;
using Quaneren.Presentation.Core.Converters;
using Quaneren.Presentation.Core.Properties;
using Quaneren.PatternSmith.Properties;
using Point2D = System.Windows.Point;

namespace Quaneren.PatternSmith.Toolbox.Properties
{
	public class NotchToolProperties : CommonToolProperties
	{
		private double _width;
		/// <summary>
		/// Initialised from the tool, then edited through SelectedToolMountConstraint.
		/// </summary>
		private ToolMountConstraint _selectedToolMountConstraint;

		public NotchToolProperties(NotchTool tool)
			: base(tool)
		{
			// Assigned directly, so the width clamp does not apply here.
			_width = tool.Width;
			_selectedToolMountConstraint = tool.ToolMountConstraint;
		}

		public NotchToolProperties(string name, HSLColor color)
			: this(new NotchTool(name, color))
		{
		}

		public override string ImageName
		{
			get
			{
				// Shares the cut image.
				return "Cut";
			}
		}

		// Units are in mm.
		public double Width
		{
			get
			{
				return _width;
			}

			set
			{
				// Example: 0.3 is stored as 0.26 and 0.05 as 0.1.
				Set(() => Width, ref _width, value.MinMax(MinimumWidth, MaximumWidth));
			}
		}
		public double MinimumWidth
		{
			get
			{
				return 0.1;
			}

		}
		public double MaximumWidth
		{
			get
			{
				return 0.26;
			}
		}

		public string WidthToolTip
		{
			get
			{
				// The range is converted from mm into display units.
				return string.Format(ToolTips.AcceptableRange, AppSettings.Default.LengthConverter.FromNative(MinimumWidth).ToString(LengthUnitsConverter.GetFormat(null)),
					AppSettings.Default.LengthConverter.FromNative(MaximumWidth).ToString(LengthUnitsConverter.GetFormat(null)), AppSettings.Default.LengthUnitsLabel);

			}
		}

		public ToolMountConstraint SelectedToolMountConstraint
		{
			get
			{
				return _selectedToolMountConstraint;
			}

			set
			{
				// Any constraint value is accepted, with no clamp or check.
				Set(() => SelectedToolMountConstraint, ref _selectedToolMountConstraint, value);
			}
		}

		public override Tool MakeTool()
		{
			// Width is passed as a PositiveDouble; the false, 0.0, 0.0 arguments disable the
			// offset override.
			var t = new NotchTool(Name, Color,
				new PositiveDouble(Width),
				Tool.Remap,
				_selectedToolMountConstraint, false, 0.0, 0.0, Tool.Id);

			return t;
		}
	}
}
