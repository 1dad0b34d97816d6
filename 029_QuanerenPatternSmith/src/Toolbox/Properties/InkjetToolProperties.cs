/*
 * Editable model for an inkjet tool that adds a dots-per-inch resolution to the inherited default
 * speed. Resolution is clamped to 1..500 when edited. MakeTool passes both values, plus the base's
 * initial mount constraint and offset settings, into a new InkjetTool that keeps the source Remap
 * and Id.
 */
using System.Linq.Expressions;
using Quaneren.Core;
using Quaneren.Core.Mathematics;
using Quaneren.Core.Plotting;
using Quaneren.Presentation.Core.Converters;
using Quaneren.Presentation.Core.Properties;

namespace Quaneren.PatternSmith.Toolbox.Properties
{
    public class InkjetToolProperties : ContinuousToolProperties
    {
		private uint _resolution;

		public InkjetToolProperties(InkjetTool tool)
			: base(tool)
		{
			// Copied without clamping, so a zero from the tool stays until the property is set.
			_resolution = tool.DotsPerInch;
		}

		public InkjetToolProperties(string name, HSLColor color)
			: this(new InkjetTool(name, color))
		{
		}

		public override string ImageName
		{
			get
			{
				return "Mark";
			}
		}

		// Units are in dots per inch.
		public uint Resolution
		{
			get
			{
				return _resolution;
			}
			
			set
			{
				// Clamped as uint: 0 becomes 1 and 800 becomes 500.
				Set(() => Resolution, ref _resolution, value.MinMax(MinimumResolution, MaximumResolution));
			}
		}
		public uint MinimumResolution
		{
			get
			{
				return 1;
			}
			
		}
		public uint MaximumResolution
		{
			get
			{
				return 500;
			}
		}
		public string ResolutionToolTip
		{
			get
			{
				// The range is shown as raw integers, because dots per inch need no length
				// conversion.
				return string.Format(ToolTips.AcceptableRange, MinimumResolution, MaximumResolution, Resources.DotsPerInchLabel);
			}
		}

		public override Tool MakeTool()
		{
			// Unlike crease and cut, this passes the real mount point override flag and X and Y
			// offsets.
			return new InkjetTool(
				Name, Color, new PositiveDouble(DefaultMaxSpeed), Resolution,
				Tool.Remap, InitialToolMountConstraint, MountPointOffsetOverride, MountPointOffsetX, MountPointOffsetY, Tool.Id);
		}
	}
}
