/*
 * Properties model for a marking tool that adds nothing beyond the inherited clamped default
 * speed. MakeTool rebuilds a MarkingTool from the name, color, speed, initial mount constraint and
 * mount point offset settings, keeping the source Remap and Id.
 */
using System.Linq.Expressions;
using Quaneren.Core;
using Quaneren.Core.Mathematics;
using Quaneren.Core.Plotting;
using Quaneren.Presentation.Core.Converters;
using Quaneren.Presentation.Core.Properties;

namespace Quaneren.PatternSmith.Toolbox.Properties
{
    public class MarkToolProperties : ContinuousToolProperties
    {
        public MarkToolProperties(MarkingTool tool)
            : base(tool)
        {
        }

        public MarkToolProperties(string name, HSLColor color)
            : this(new MarkingTool(name, color))
        {
        }

        public override string ImageName
        {
            get
            {
                // Same image name as the inkjet model.
                return "Mark";
            }
        }

        public override Tool MakeTool()
        {
            return new MarkingTool(
                Name, Color, new PositiveDouble(DefaultMaxSpeed),
                Tool.Remap, InitialToolMountConstraint, MountPointOffsetOverride, MountPointOffsetX, MountPointOffsetY, Tool.Id);
        }
    }
}
