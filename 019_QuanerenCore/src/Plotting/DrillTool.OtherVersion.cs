using System;
using System.Linq;
using System.Runtime.Serialization;

using Quaneren.Core.Mathematics;
using Quaneren.Core.Nesting.Materials;
using Quaneren.Core.Serialization;

namespace Quaneren.Core.Plotting
{
    /// <summary>
    /// Each subclass describes the differences between an interface with a particular hardware module or software plugin.
    /// Note that a particular plugin does not necessarily contain only one tool type. The tool description and functions
    /// defined in this class are used to derive a description and functions in the interface, which will then be used
    /// to guide processes and end-user interactions.
    /// 
    /// The main purpose of this class is to define a list of functions that provide all of the hardware- and software-specific
    /// information and calculations. See "ToolDescription" for a list of functions.
    /// The rest of the library works blindly with this generic interface. The specific implementations of Tool can be accessed
    /// anywhere they are "known", which effectly means at the configuration-time of this project.
    /// </summary>
    [DataContract(Namespace = "http://quaneren.com/xml/plotting")]
    [AtomicKnownBuilders(
        typeof(DrillToolXmlReader),
        typeof(DrillToolXmlBuilder))]
    [System.Reflection.Obfuscation(Exclude = true)]
    public partial class DrillTool : StandardTool
    {
        /// <summary>
        /// Drill tool with the default surface and no speed setting of its own.
        /// </summary>
        public DrillTool() :
            this(DefaultColor) { }

        /// <summary>
        /// The name is stored empty, so Name falls back to the resource default.
        /// </summary>
        public DrillTool(HSLColor color) :
            this(String.Empty, Code.Surface.DefaultSurface, color, false, null, ToolMountConstraint.Any, false, 0, 0) { }

        public DrillTool(Code.Surface surface, HSLColor color) :
            this(String.Empty, surface, color, false, null, ToolMountConstraint.Any, false, 0, 0) { }

        public DrillTool(String name, Code.Surface surface, HSLColor color, bool rotateable = false,
            Tool remap = null, ToolMountConstraint toolMountConstraint = ToolMountConstraint.Any,
            bool mountPointOffsetOverride = false, double mountpointOffsetX = 0.0, double mountpointOffsetY = 0.0,
            Guid? id = null)
            : base(ProcessType.Drill, name, surface, color, rotateable, remap, toolMountConstraint, mountPointOffsetOverride, mountpointOffsetX, mountpointOffsetY,
                  id)
        { }

        /// <summary>
        /// Default colour used when a drill tool is created without one.
        /// </summary>
        public static readonly HSLColor DefaultColor = new HSLColor(280.0, 0.9, 0.5);

        /// <summary>
        /// Gets the name of the tool instance or the default name for the tool class.
        /// </summary>
        public override String Name
        {
            get
            {
                // A null or empty stored name always reports the class default name.
                if (!String.IsNullOrEmpty(base.Name)) return base.Name;
                return Properties.Resources.DrillToolDefaultName;
            }
        }

        #region Functions
        public override Tool WithRemap(Tool remap)
        {
            // Keeps the Id, so the remapped copy still counts as the same tool.
            return new DrillTool(Name, Surface, Color, Rotateable, remap, ToolMountConstraint, MountpointOffsetOverride, MountpointOffsetX, MountpointOffsetY, Id);
        }

        public override StandardTool WithName(String name)
        {
            return this.With(name);
        }

        public override StandardTool WithColor(HSLColor color)
        {
            return this.With(color : color);
        }

        public override StandardTool WithSurface(Code.Surface surface)
        {
            return this.With(surface : surface);
        }

        /// <summary>
        /// Each null argument keeps the current value; Remap and Id always carry over. Color is
        /// cast because the base property type differs from HSLColor.
        /// </summary>
        public override StandardTool With(String name = null, Code.Surface surface = null,
            HSLColor color = null, bool? rotateable = null,
            ToolMountConstraint? toolMountConstraint = null, bool? mountPointOverride = null,
            double? mountpointOffsetX = null, double? mountpointOffsetY = null)
        {
            // Using the resolved Name stores the resource default into the copy when the name was
            // empty.
            return new DrillTool(
                name ?? this.Name,
                surface ?? this.Surface,
                color ?? (HSLColor)Color,
                rotateable ?? Rotateable,
                Remap,
                toolMountConstraint ?? ToolMountConstraint,
                mountPointOverride ?? this.MountpointOffsetOverride,
                mountpointOffsetX ?? this.MountpointOffsetX,
                mountpointOffsetY ?? this.MountpointOffsetY,
                Id);
        }
        #endregion
    }
}
