/*
 * Defines the inkjet tool as a ContinuousTool fixed to ProcessType.Inkjet, adding a dots-per-inch
 * setting that defaults to 20 and a default maximum speed of 25. GetMaxSpeed caps the material's
 * plot speed at that maximum. The dots-per-inch value lives in one field used by both
 * data-contract serialization and the atomic XML element DotsPerInchElement. OnDeserializing sets
 * that field first, so data without the value still gets one. Constructors chain into the full
 * one, and each With… method returns a new instance through With, keeping Remap and Id.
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
    /// <summary>
    /// Class providing defaults for <see cref="Quaneren.Core.Plotting.ProcessType.Inkjet"/> mode
    /// tools.
    /// </summary>
    [DataContract(Namespace = PlottingXmlConstants.XmlNamespace)]
    [AtomicKnownBuilders(typeof(InkjetToolXmlReader),
                         typeof(InkjetToolXmlBuilder))]
    [Obfuscation(Exclude = true)]
    public class InkjetTool : ContinuousTool
    {
        ///
        public InkjetTool(Guid? id = null)
                : this(string.Empty,
                       DefaultColor,
                       DefaultDefaultMaximumSpeed,
                       DefaultDotsPerInch,
                       null,
                       ToolMountConstraint.Any,
                       false,
                       0.0,
                       0.0,
                       id)
        {
        }

        ///
        public InkjetTool(string name)
                : this(name,
                       DefaultColor,
                       DefaultDefaultMaximumSpeed,
                       DefaultDotsPerInch,
                       null,
                       ToolMountConstraint.Any,
                       false,
                       0.0,
                       0.0)
        {
        }

        ///
        public InkjetTool(string name,
                          HSLColor color)
                : this(name,
                       color,
                       DefaultDefaultMaximumSpeed,
                       DefaultDotsPerInch,
                       null,
                       ToolMountConstraint.Any,
                       false,
                       0.0,
                       0.0)
        {
        }

        ///
        public InkjetTool(string name,
                          HSLColor color,
                          PositiveDouble defaultMaxSpeed,
                          uint dotsPerInch,
                          Tool remap = null,
                          ToolMountConstraint toolMountConstraint = ToolMountConstraint.Any,
                          bool mountPointOffsetOverride = false,
                          double mountpointOffsetX = 0.0,
                          double mountpointOffsetY = 0.0,
                          Guid? id = null)
            : base(ProcessType.Inkjet, name, color, defaultMaxSpeed, remap, toolMountConstraint, mountPointOffsetOverride, mountpointOffsetX, mountpointOffsetY, id)
        {
            // The value is stored as given; the type is unsigned, so zero is the lowest possible
            // value, and it is accepted.
            _dotsPerInch = dotsPerInch;
        }

        ///
        public override string Name
        {
            get
            {
                // An empty or null stored name falls back to the DotMarkToolDefaultName resource.
                return string.IsNullOrEmpty(base.Name) ? Resources.DotMarkToolDefaultName : base.Name;
            }
        }

        ///
        public uint DotsPerInch
        {
            // This is read-only; use WithDotsPerInch to get a new tool with a different value.
            get { return _dotsPerInch; }
        }

        ///
        public override PositiveDouble GetMaxSpeed(MaterialTemplate material)
        {
            var maxPlotSpeed = material.MaxPlotSpeed;
            // Both sides are compared as Double and the smaller is returned. For example, a plot
            // speed of 30 against a maximum of 25 gives 25, 10 gives 10, and equal values return
            // the material's speed. This reads MaxPlotSpeed, where the cutting and creasing tools
            // read MaxCutSpeed.
            return ((Double)maxPlotSpeed <= (Double)_defaultMaxSpeed) ? maxPlotSpeed : _defaultMaxSpeed;
        }

        ///
        [OnDeserializing]
        public void OnDeserializing(StreamingContext c)
        {
            // ContinuousTool's handler runs first, and then the dots-per-inch value is set.
            base.OnDeserializing(c);
            // The data-contract serializer fills fields without running a constructor, so this
            // value remains when the data has no DotsPerInch. The literal 20 equals
            // DefaultDotsPerInch but is not tied to it, so changing one leaves the other as it
            // was.
            _dotsPerInch = 20;
        }

        ///
        public override Tool WithName(string name)
        {
            // A null name keeps the current one.
            return With(name: name);
        }

        ///
        public override Tool WithColor(HSLColor color)
        {
            // A null color keeps the current one.
            return With(color: color);
        }

        ///
        public override ContinuousTool WithDefaultMaxSpeed(PositiveDouble defaultMaxSpeed)
        {
            // Returns a copy with the new speed, which GetMaxSpeed then uses as its cap.
            return With(defaultMaxSpeed: defaultMaxSpeed);
        }

        ///
        public InkjetTool WithDotsPerInch(uint dotsPerInch)
        {
            // This returns a copy, and this tool keeps its value.
            return With(dotsPerInch: dotsPerInch);
        }

        ///
        public override Tool WithRemap(Tool remap)
        {
            // Every setting is copied, including dots per inch, but the new remap is used.
            return new InkjetTool(Name,
                                  Color,
                                  DefaultMaximumSpeed,
                                  DotsPerInch,
                                  remap,
                                  ToolMountConstraint,
                                  MountpointOffsetOverride,
                                  MountpointOffsetX,
                                  MountpointOffsetY,
                                  Id);
        }

        ///
        public InkjetTool With(string name = null,
                               HSLColor color = null,
                               PositiveDouble? defaultMaxSpeed = null,
                               uint? dotsPerInch = null,
                               ToolMountConstraint? toolMountConstraint = null,
                               bool? mountPointOverride = null,
                               double? mountpointOffsetX = null,
                               double? mountpointOffsetY = null)
        {
            // Null arguments keep the current values. The name comes from Name, so the resource
            // fallback becomes the copy's stored name.
            return new InkjetTool(name ?? Name,
                                  color ?? Color,
                                  defaultMaxSpeed ?? DefaultMaximumSpeed,
                                  dotsPerInch ?? DotsPerInch,
                                  Remap,
                                  toolMountConstraint ?? ToolMountConstraint,
                                  mountPointOverride ?? MountpointOffsetOverride,
                                  mountpointOffsetX ?? MountpointOffsetX,
                                  mountpointOffsetY ?? MountpointOffsetY,
                                  Id);
        }

        /// <summary>
        /// A default HSL color
        /// </summary>
        public static readonly HSLColor DefaultColor = new HSLColor(0.33, 0.5, 0.5, 1.0);

        /// <summary>
        /// A default maximum speed for marking.
        /// </summary>
        public static readonly PositiveDouble DefaultDefaultMaximumSpeed = new PositiveDouble(25.0);

        /// <summary>
        /// A default dots per inch.
        /// </summary>
        public static readonly uint DefaultDotsPerInch = 20;

        /// <summary>
        /// Serialization element for the <see cref="DotsPerInch"/> property.
        /// </summary>
        public static readonly AtomicElement<uint> DotsPerInchElement = new AtomicElement<uint>(nameof(_dotsPerInch), DefaultDotsPerInch,
                                                                                                   new AtomicVersion<uint>(1,
                                                                                                                               InkjetToolXmlConstants.V0001.DotsPerInch,
                                                                                                                               AtomicReader.ReadAsUInt,
                                                                                                                               AtomicBuilder.BuildAsIs));

        /// <summary>
        /// This field is serialized as DotsPerInch. DotsPerInchElement names it with nameof, so
        /// renaming the field also changes that name string.
        /// </summary>
        [DataMember(Name = "DotsPerInch")]
        private uint _dotsPerInch;
    }
}
