/*
 * Defines the creasing tool as a ContinuousSteeredTool fixed to ProcessType.Crease, with a default
 * color, a default maximum speed of 25 and a name that falls back to a resource string. The short
 * constructors all pass defaults into the full one. Every With… method builds a new instance
 * through With, so an existing tool is never changed, and Remap and Id carry over to each copy.
 */
using System;
using System.Runtime.Serialization;

using Quaneren.Core.Mathematics;
using Quaneren.Core.Nesting.Materials;

namespace Quaneren.Core.Plotting
{
    /// <summary>
    /// The attribute links the XML reader and builder classes used to read and write this type.
    /// </summary>
    [DataContract(Namespace = "http://quaneren.com/xml/plotting")]
    [Serialization.AtomicKnownBuilders(
        typeof(CreasingToolXmlReader),
        typeof(CreasingToolXmlBuilder))]
    [System.Reflection.Obfuscation(Exclude = true)]
    public class CreasingTool : ContinuousSteeredTool
    {
        /// <summary>
        /// This chains through the extension constructor, so the tool starts with an empty name,
        /// DefaultColor and DefaultDefaultMaximumSpeed.
        /// </summary>
        public CreasingTool() :
            this(DefaultDefaultExtension)
        { }

        public CreasingTool(string name) :
            this(name, DefaultColor, DefaultDefaultMaximumSpeed, DefaultDefaultExtension, null, ToolMountConstraint.Any, false, 0, 0) { }

        public CreasingTool(string name, HSLColor color) :
            this(name, color, DefaultDefaultMaximumSpeed, DefaultDefaultExtension, null, ToolMountConstraint.Any, false, 0, 0) { }

        public CreasingTool(EntityExtension defaultExtension) :
            this(string.Empty, DefaultColor, DefaultDefaultMaximumSpeed, defaultExtension, null, ToolMountConstraint.Any, false, 0, 0) { }

        /// <summary>
        /// The process type is fixed as Crease, and everything else is handed to
        /// ContinuousSteeredTool unchanged.
        /// </summary>
        public CreasingTool(string name, HSLColor color, PositiveDouble defaultMaxSpeed, EntityExtension extension,
            Tool remap = null, ToolMountConstraint toolMountConstraint = ToolMountConstraint.Any,
            bool mountPointOffsetOverride = false, double mountpointOffsetX = 0.0, double mountpointOffsetY = 0.0, Guid? id = null)
            : base(ProcessType.Crease, name, color, defaultMaxSpeed, extension, remap, toolMountConstraint,
                  mountPointOffsetOverride, mountpointOffsetX, mountpointOffsetY, id)
        {

        }

        public static readonly HSLColor DefaultColor = new HSLColor(0.57, 0.80, 0.6);
        public static readonly PositiveDouble DefaultDefaultMaximumSpeed = new PositiveDouble(25);

        #region Properties
        /// <summary>
        /// Gets the name of the tool instance or the default name for the tool class.
        /// </summary>
        public override String Name
        {
            get
            {
                // An empty or null stored name falls through to the resource default.
                if (!String.IsNullOrEmpty(base.Name)) return base.Name;
                return Properties.Resources.CreasingToolDefaultName;
            }
        }
        #endregion 

        #region Functions

        public override PositiveDouble GetMaxSpeed(MaterialTemplate material)
        {
            // The speed is the smaller of the material's cut speed and this tool's maximum; for
            // example, 40 against 25 gives 25 and 10 gives 10, and equal values return the
            // material's speed.
            var result = material.MaxCutSpeed;
            if (result > DefaultMaximumSpeed) return DefaultMaximumSpeed;
            return result;
        }

        public override Tool WithRemap(Tool remap)
        {
            // Every setting is copied except the remap, which takes the new value; With would keep
            // the current Remap instead.
            return new CreasingTool(Name, Color, DefaultMaximumSpeed, Extension, remap, ToolMountConstraint, MountpointOffsetOverride, MountpointOffsetX, MountpointOffsetY, Id);
        }

        public override Tool WithName(String name)
        {
            // A null name keeps the current one, because With substitutes the current Name for
            // each null argument.
            return this.With(name);
        }

        public override Tool WithColor(HSLColor color)
        {
            return this.With(color: color);
        }

        public override ContinuousTool WithDefaultMaxSpeed(PositiveDouble defaultMaxSpeed)
        {
            return this.With(defaultMaxSpeed: defaultMaxSpeed);
        }

        public override ContinuousSteeredTool WithExtension(EntityExtension extension)
        {
            return this.With(extension: extension);
        }

        public CreasingTool With(String name = null, HSLColor color = null,
            PositiveDouble? defaultMaxSpeed = null, EntityExtension extension = null,
            ToolMountConstraint? toolMountConstraint = null, bool? mountPointOverride = null,
            double? mountpointOffsetX = null, double? mountpointOffsetY = null)
        {
            // Each argument left null takes the current value. Name is read through the property,
            // so a tool with an empty stored name gets the resource default written into the
            // copy's name.
            return new CreasingTool(
                name ?? this.Name,
                color ?? this.Color,
                defaultMaxSpeed ?? this.DefaultMaximumSpeed,
                extension ?? this.Extension,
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
