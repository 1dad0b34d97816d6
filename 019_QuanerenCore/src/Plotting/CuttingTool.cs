/*
 * Defines the cutting tool as a ContinuousSteeredTool fixed to ProcessType.Cut, with a default
 * maximum speed of 45 and an optional tool number used only to form a default name. Constructors
 * chain into the full one. Every With… method builds a new instance through With and keeps Remap
 * and Id. GetMaxSpeed caps the material's cut speed at the tool's maximum.
 */
using System;
using System.Reflection;
using System.Runtime.Serialization;
using Quaneren.Core.Mathematics;
using Quaneren.Core.Nesting.Materials;
using Quaneren.Core.Properties;
using Quaneren.Core.Serialization;

namespace Quaneren.Core.Plotting
{
    [DataContract(Namespace = "http://cutting-systems.example/xml/plotting")]
    [Obfuscation(Exclude = true)]
    [AtomicKnownBuilders(typeof(CuttingToolXmlReader), typeof(CuttingToolXmlBuilder))]
    public class CuttingTool : ContinuousSteeredTool
    {
        public static readonly HSLColor DefaultColor = new HSLColor(0, 0.6, 0.5);
        public static readonly HSLColor DefaultColor2 = new HSLColor(0.7999999999999999, 0.8, 0.5);
        /// <summary>
        /// This field is set only by the numbered constructor and has no DataMember attribute, so
        /// data-contract serialization does not write it and copies do not receive it.
        /// </summary>
        private readonly int _defaultCuttingToolNumber;

        public static readonly PositiveDouble DefaultDefaultMaximumSpeed = new PositiveDouble(45);

        /// <summary>
        /// The number is assigned after the chained constructor has run; a zero number makes Name
        /// skip the numbered form.
        /// </summary>
        public CuttingTool(int whichCuttingTool, HSLColor color, Guid? id = null)
            : this(string.Empty, color, DefaultDefaultMaximumSpeed, DefaultDefaultExtension, id: id)
        {
            _defaultCuttingToolNumber = whichCuttingTool;
        }

        public CuttingTool(string name) : this(name, DefaultColor, DefaultDefaultMaximumSpeed, DefaultDefaultExtension) { }

        public CuttingTool(string name, HSLColor color) : this(name, color, DefaultDefaultMaximumSpeed, DefaultDefaultExtension) { }

        public CuttingTool(EntityExtension extension) : this(string.Empty, DefaultColor, DefaultDefaultMaximumSpeed, extension) { }

        public CuttingTool(
            string name,
            HSLColor color,
            PositiveDouble defaultMaxSpeed,
            EntityExtension extension,
            Tool remap = null,
            ToolMountConstraint toolMountConstraint = ToolMountConstraint.Any,
            bool mountPointOffsetOverride = false,
            double mountpointOffsetX = 0,
            double mountpointOffsetY = 0,
            Guid? id = null
            ) : base(ProcessType.Cut, name, color, defaultMaxSpeed, extension, remap, toolMountConstraint, mountPointOffsetOverride, mountpointOffsetX, mountpointOffsetY, id)
        {
        }

        public override string Name
        {
            get
            {
                if (!string.IsNullOrEmpty(base.Name)) return base.Name;
                // For example, with no stored name and number 2, the result is the
                // CutxToolDefaultName resource formatted with 2.
                if (_defaultCuttingToolNumber != 0) return string.Format(Resources.CutxToolDefaultName, _defaultCuttingToolNumber);
                return Resources.CuttingToolDefaultName;
            }
        }
        public override PositiveDouble GetMaxSpeed(MaterialTemplate material)
        {
            var matMaxSpeed = material.MaxCutSpeed;
            // Returns the smaller speed; for example, a material speed of 60 against 45 gives 45,
            // and 30 gives 30.
            return matMaxSpeed > DefaultMaximumSpeed
                ? DefaultMaximumSpeed
                : matMaxSpeed;
        }

        public override Tool WithRemap(Tool remap)
        {
            // Every setting is copied except the remap. Name is read through the property, so a
            // numbered default name is written into the copy as plain text even though the number
            // itself is not carried over.
            return new CuttingTool(
                Name,
                Color,
                DefaultMaximumSpeed,
                Extension,
                remap,
                ToolMountConstraint,
                MountpointOffsetOverride,
                MountpointOffsetX,
                MountpointOffsetY,
                Id);
        }

        public override Tool WithName(string name)
        {
            // A null name keeps the current one.
            return With(name: name);
        }

        public override Tool WithColor(HSLColor color)
        {
            return With(color: color);
        }

        public override ContinuousTool WithDefaultMaxSpeed(PositiveDouble defaultMaxSpeed)
        {
            return With(defaultMaxSpeed: defaultMaxSpeed);
        }

        public override ContinuousSteeredTool WithExtension(EntityExtension extension)
        {
            return With(extension: extension);
        }

        /// <summary>
        /// Null arguments keep the current values, and the copy's name comes from the Name property
        /// with its fallbacks included.
        /// </summary>
        public CuttingTool With(
            string name = null, 
            HSLColor color = null, 
            PositiveDouble? defaultMaxSpeed = null, 
            EntityExtension extension = null,
            ToolMountConstraint? toolMountConstraint = null,
            bool? mountPointOverride = null,
            double? mountpointOffsetX = null,
            double? mountpointOffsetY = null)
        {
            return new CuttingTool(
                name ?? Name,
                color ?? Color,
                defaultMaxSpeed ?? DefaultMaximumSpeed,
                extension ?? Extension,
                Remap,
                toolMountConstraint ?? this.ToolMountConstraint,
                mountPointOverride ?? this.MountpointOffsetOverride,
                mountpointOffsetX ?? this.MountpointOffsetX,
                mountpointOffsetY ?? this.MountpointOffsetY,
                Id
                );
        }

    }
}
