using Quaneren.Core.Mathematics;
using Quaneren.Core.Nesting.Materials;
using Quaneren.Core.Serialization;
using System;
using System.Linq;
using System.Runtime.Serialization;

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
        typeof(CuttingToolXmlReader),
        typeof(CuttingToolXmlBuilder))]
    [System.Reflection.Obfuscation(Exclude = true)]
    public partial class CuttingTool : StandardTool
    {
        /// <summary>
        /// Cutting tool; unlike the other standard tools it stores its own default maximum speed.
        /// </summary>
        public CuttingTool() :
            this(DefaultDefaultMaximumSpeed, DefaultColor) { }

        public CuttingTool(HSLColor color) :
            this(DefaultDefaultMaximumSpeed, color) { }

        /// <summary>
        /// These short constructors give each tool a new Id, so two default-constructed tools are
        /// never the same tool.
        /// </summary>
        public CuttingTool(PositiveDouble defaultMaxSpeed, HSLColor color) :
            this(String.Empty, Code.Surface.DefaultSurface, color, defaultMaxSpeed, false, null, ToolMountConstraint.Any, false, 0, 0, Guid.NewGuid()) { }

        public CuttingTool(Code.Surface surface, HSLColor color, PositiveDouble defaultMaxSpeed) :
            this(String.Empty, surface, color, defaultMaxSpeed, false, null, ToolMountConstraint.Any, false, 0, 0, Guid.NewGuid()) { }

        /// <summary>
        /// The mount point settings are nullable here, unlike in the other tools; null is handed on
        /// to the base.
        /// </summary>
        public CuttingTool(string name, Code.Surface surface, HSLColor color, PositiveDouble defaultMaxSpeed, bool rotateable = false,
            Tool remap = null, ToolMountConstraint toolMountConstraint = ToolMountConstraint.Any, 
            bool? MountPointOffsetOverride = null, double? MountpointOffsetX = null, double? MountpointOffsetY = null, Guid? id = null)
            : base(ProcessType.Cut, name, surface, color, rotateable, remap, toolMountConstraint, MountPointOffsetOverride, MountpointOffsetX, MountpointOffsetY, id)
        {
            // The speed is stored in this class because StandardTool takes no speed argument.
            this._defaultMaxSpeed = defaultMaxSpeed;
        }

        public static readonly HSLColor DefaultColor = new HSLColor(340, 0.6, 0.5);
        /// <summary>
        /// Default speed of 1200, used when none is given.
        /// </summary>
        public static readonly PositiveDouble DefaultDefaultMaximumSpeed = new PositiveDouble(1200);

        /// <summary>
        /// Gets the name of the tool instance or the default name for the tool class.
        /// </summary>
        public override String Name
        {
            get
            {
                // A null or empty stored name always reports the class default name.
                if (!String.IsNullOrEmpty(base.Name)) return base.Name;
                return Properties.Resources.CuttingToolDefaultName;
            }
        }

        #region Functions

        public override Tool WithRemap(Tool remap)
        {
            // Keeps the Id and speed, so the remapped copy still counts as the same tool.
            return new CuttingTool(Name, this.Surface, this.Color, DefaultMaximumSpeed, Rotateable, remap, ToolMountConstraint, MountpointOffsetOverride, MountpointOffsetX, MountpointOffsetY, Id);
        }

        public override StandardTool WithName(String name)
        {
            return this.With(name);
        }

        public override StandardTool WithColor(HSLColor color)
        {
            return this.With(color: color);
        }

        public override StandardTool WithSurface(Code.Surface surface)
        {
            return this.With(surface: surface);
        }

        /// <summary>
        /// Creates a new instance of "CuttingTool" with defined changes or if no changes defined returns 
        /// the current tool.
        /// </summary>
        /// <param name="name">Defines the name of the tool.</param>
        /// <param name="surface">Defines the cutting surface of the end effector.</param>
        /// <param name="color">Defines the display color of the tool.</param>
        /// <param name="defaultMaxSpeed">Defines the suggested cutting speed of the tool.</param>
        /// <param name="rotateable">Defines that the tool can be rotated 90 degrees to improve fit density and shape agility. (Default off)</param>
        /// <returns>
        /// A tool with named changes or if no changes defined returns the current tool.
        /// </returns>
        public override StandardTool With(String name = null, Code.Surface surface = null,
            HSLColor color = null, bool? rotateable = null,
            ToolMountConstraint? toolMountConstraint = null, bool? mountPointOverride = null,
            double? mountpointOffsetX = null, double? mountpointOffsetY = null)
        {
            // Using the resolved Name stores the resource default into the copy when the name was
            // empty.
            return new CuttingTool(
                name ?? this.Name,
                surface ?? this.Surface,
                color ?? (HSLColor)this.Color,
                this.DefaultMaximumSpeed,
                rotateable ?? this.Rotateable,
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
