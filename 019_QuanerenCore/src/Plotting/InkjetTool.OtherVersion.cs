/*
 * Defines an inkjet tool as a StandardTool fixed to ProcessType.Inkjet, with a drawing surface, a
 * rotateable flag, a default color and a name that falls back to a resource string. The short
 * constructors chain into the full one with defaults. WithName, WithColor and WithSurface all go
 * through With, which builds a new instance and keeps Remap and Id. WithRemap builds a new
 * instance directly with the new remap.
 */
namespace Quaneren.Core.Plotting
{
    using System;
    using System.Linq;
    using System.Runtime.Serialization;

    using Quaneren.Core.Mathematics;
    using Quaneren.Core.Nesting.Materials;
    using Quaneren.Core.Serialization;

    [DataContract(Namespace = "http://quaneren.com/xml/plotting")]
    [AtomicKnownBuilders(
        typeof(InkjetToolXmlReader),
        typeof(InkjetToolXmlBuilder))]
    [System.Reflection.Obfuscation(Exclude = true)]
    public partial class InkjetTool : StandardTool
    {
        /// <summary>
        /// Uses DefaultColor with the default surface.
        /// </summary>
        public InkjetTool() :
            this(DefaultColor) { }

        /// <summary>
        /// The remaining values are defaults: an empty name, the default surface, not rotateable,
        /// no remap, any mount, no offset override, zero offsets and no id.
        /// </summary>
        public InkjetTool(HSLColor color) :
            this(String.Empty, Code.Surface.DefaultSurface, color, false, null, ToolMountConstraint.Any, false, 0, 0) { }

        public InkjetTool(Code.Surface surface, HSLColor color) :
            this(String.Empty, surface, color, false, null, ToolMountConstraint.Any, false, 0, 0) { }

        /// <summary>
        /// The process type is fixed as Inkjet, and the remaining arguments go to StandardTool in
        /// order.
        /// </summary>
        public InkjetTool(String name, Code.Surface surface, HSLColor color, bool rotateable = false,
            Tool remap = null, ToolMountConstraint toolMountConstraint = ToolMountConstraint.Any,
            bool mountPointOffsetOverride = false, double mountpointOffsetX = 0.0, double mountpointOffsetY = 0.0,
            Guid? id = null)
            : base(ProcessType.Inkjet, name, surface, color, rotateable, remap, toolMountConstraint, mountPointOffsetOverride, mountpointOffsetX, mountpointOffsetY,
                  id)
        { }

        public static readonly HSLColor DefaultColor = new HSLColor(200, 0.15, 0.85);

        /// <summary>
        /// Gets the name of the tool instance or the default name for the tool class.
        /// </summary>
        public override String Name
        {
            get
            {
                // An empty or null stored name falls through to the resource default.
                if (!String.IsNullOrEmpty(base.Name)) return base.Name;
                return Properties.Resources.InkjetToolDefaultName;
            }
        }

        #region Functions
        public override Tool WithRemap(Tool remap)
        {
            // Every setting is copied except the remap, which takes the new value.
            return new InkjetTool(Name, Surface, Color, Rotateable, remap, ToolMountConstraint, MountpointOffsetOverride, MountpointOffsetX, MountpointOffsetY, Id);
        }

        public override StandardTool WithName(String name)
        {
            // A null name keeps the current one.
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

        public override StandardTool With(String name = null, Code.Surface surface = null,
            HSLColor color = null, bool? rotateable = null,
            ToolMountConstraint? toolMountConstraint = null, bool? mountPointOverride = null,
            double? mountpointOffsetX = null, double? mountpointOffsetY = null)
        {
            // Each null argument takes the current value. The color is cast to HSLColor before it
            // is passed on, and the name comes from the Name property with its fallback.
            return new InkjetTool(
                name ?? this.Name,
                surface ?? this.Surface,
                color ?? (HSLColor)Color,
                rotateable ?? Rotateable,
                Remap,
                toolMountConstraint ?? ToolMountConstraint,
                mountPointOverride ?? MountpointOffsetOverride,
                mountpointOffsetX ?? MountpointOffsetX,
                mountpointOffsetY ?? MountpointOffsetY,
                Id);
        }
        #endregion
    }
}
