/*
 * Editable model for a creasing tool. The constructor copies the tool's start and end extensions
 * into fields. Each setter clamps its value to -1..1 mm, and each tooltip joins heel or toe help
 * text to that range in display units. MakeTool builds a fresh CreasingTool from the edited
 * values: it takes the speed and mount constraint from SteeredToolProperties and keeps the source
 * tool's Remap and Id.
 */
using System.Linq.Expressions;
using Quaneren.Core;
using Quaneren.Core.Mathematics;
using Quaneren.Core.Plotting;
using Quaneren.Presentation.Core.Converters;
using Quaneren.Presentation.Core.Properties;
using Resources = Quaneren.PatternSmith.Properties.Resources;
using Point2D = System.Windows.Point;

namespace Quaneren.PatternSmith.Toolbox.Properties
{
	public class CreaseToolProperties : SteeredToolProperties
    {
	    private double _startExtension;
	    private double _endExtension;

		public CreaseToolProperties(CreasingTool tool)
			: base(tool)
		{
			// Read directly rather than through the setter, so initial values are not clamped.
			_startExtension = tool.Extension.Start;
			_endExtension = tool.Extension.End;
		}

		public CreaseToolProperties(string name, HSLColor color)
			: this(new CreasingTool(name, color))
		{
		}

		public override string ImageName
		{
			get
			{
				return "Crease";
			}
		}

		// Tool start (heel) extension. Units are in mm.
		public double StartExtension
		{
			get
			{
				return _startExtension;
			}
			
			set
			{
				// Values outside the range snap to the nearest bound: 1.5 becomes 1.0 and -2
				// becomes -1.0.
				Set(() => StartExtension, ref _startExtension, value.MinMax(MinimumStartExtension, MaximumStartExtension));
			}
		}
		public double MinimumStartExtension
		{
			get
			{
				return -1.0;
			}
			
		}
		public double MaximumStartExtension
		{
			get
			{
				return 1.0;
			}
		}

		public string StartExtensionToolTip
		{
			get
			{
				// Bounds are held in mm and converted with the app's length converter before
				// formatting, so a user working in inches sees the range in inches.
				var s = string.Format(ToolTips.AcceptableRange, AppSettings.Default.LengthConverter.FromNative(MinimumStartExtension).ToString(LengthUnitsConverter.GetFormat(null)),
					AppSettings.Default.LengthConverter.FromNative(MaximumStartExtension).ToString(LengthUnitsConverter.GetFormat(null)), AppSettings.Default.LengthUnitsLabel);

				// Help text comes first, then a blank line, then the acceptable range.
				return Resources.HeelHelpText + "\n\n" + s;
			}
		}



		// Tool end (toe) extension. Units are in mm.
		public double EndExtension
		{
			get
			{
				return _endExtension;
			}
			
			set
			{
				Set(() => EndExtension, ref _endExtension, value.MinMax(MinimumEndExtension, MaximumEndExtension));
			}
		}
		public double MinimumEndExtension
		{
			get
			{
				return -1.0;
			}
			
		}
		public double MaximumEndExtension
		{
			get
			{
				return 1.0;
			}
		}

		public string EndExtensionToolTip
		{
			get
			{
				// Same construction as the start tooltip, but with the end bounds.
				var s = string.Format(ToolTips.AcceptableRange, AppSettings.Default.LengthConverter.FromNative(MinimumEndExtension).ToString(LengthUnitsConverter.GetFormat(null)),
					AppSettings.Default.LengthConverter.FromNative(MaximumEndExtension).ToString(LengthUnitsConverter.GetFormat(null)), AppSettings.Default.LengthUnitsLabel);

				// Toe help text is used here, matching the end of the tool.
				return Resources.ToeHelpText + "\n\n" + s;
			}
		}

		public override Tool MakeTool()
        {
			// The false, 0.0, 0.0 arguments sit where InkjetTool and MarkingTool receive the mount
			// point offset override and its X and Y offsets, so this tool is built with the
			// override off and zero offsets.
			return new CreasingTool(Name, Color,
				new PositiveDouble(DefaultMaxSpeed),
				new EntityExtension(StartExtension, EndExtension), 
				Tool.Remap, SelectedToolMountConstraint,
				false, 0.0, 0.0, Tool.Id);
		}
	}
}
