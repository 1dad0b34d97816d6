/*
 * Editable model for a cutting tool, laid out like the crease model. Start and end extensions are
 * copied from the tool's Extension and clamped to -1..1 mm when edited. Tooltips prefix heel or
 * toe help text to the converted range. MakeTool assembles a new CuttingTool from the name, color,
 * steered-base speed and mount constraint and the edited extensions, reusing the source tool's
 * Remap and Id.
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
	public class CutToolProperties : SteeredToolProperties
    {
	    private double _startExtension;
	    private double _endExtension;

		public CutToolProperties(CuttingTool tool)
			: base(tool)
		{
			// Assigned to the fields directly, bypassing the clamp in the setters.
			_startExtension = tool.Extension.Start;
			_endExtension = tool.Extension.End;
		}

		public CutToolProperties(string name, HSLColor color)
			: this(new CuttingTool(name, color))
		{
		}

		public override string ImageName
		{
			get
			{
				return "Cut";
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
				// Clamped to the bounds below; for example, 3.0 is stored as 1.0.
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
				// Bounds in mm pass through the length converter, so the displayed range follows
				// the user's unit setting.
				var s = string.Format(ToolTips.AcceptableRange, AppSettings.Default.LengthConverter.FromNative(MinimumStartExtension).ToString(LengthUnitsConverter.GetFormat(null)),
					AppSettings.Default.LengthConverter.FromNative(MaximumStartExtension).ToString(LengthUnitsConverter.GetFormat(null)), AppSettings.Default.LengthUnitsLabel);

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
				// Same clamp as the start extension, applied to the toe side.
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
				var s = string.Format(ToolTips.AcceptableRange, AppSettings.Default.LengthConverter.FromNative(MinimumEndExtension).ToString(LengthUnitsConverter.GetFormat(null)),
					AppSettings.Default.LengthConverter.FromNative(MaximumEndExtension).ToString(LengthUnitsConverter.GetFormat(null)), AppSettings.Default.LengthUnitsLabel);

				return Resources.ToeHelpText + "\n\n" + s;
			}
		}

		public override Tool MakeTool()
        {

		    // The extension pair is rebuilt from the current edited values, and the mount point
		    // override is passed as off with zero offsets.
		    var t = new CuttingTool(Name, Color, new PositiveDouble(DefaultMaxSpeed), 
				new EntityExtension(StartExtension, EndExtension),
				Tool.Remap, 
				this.SelectedToolMountConstraint, false, 0.0, 0.0, Tool.Id);

			return t;
		}
	}
}
