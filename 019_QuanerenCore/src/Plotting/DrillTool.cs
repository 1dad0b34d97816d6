/*
 * Defines the drill tool as a plain Tool fixed to ProcessType.Drill, adding a dwell time that
 * defaults to 200. The dwell time is kept in one field, which both data-contract serialization and
 * the atomic XML element DwellTimeElement read and write. Constructors chain into the full one,
 * and each With… method returns a new instance through With, keeping Remap and Id.
 */
using Quaneren.Core.Mathematics;
using Quaneren.Core.Properties;
using System;
using Quaneren.Core.Serialization;
using System.Runtime.Serialization;

namespace Quaneren.Core.Plotting
{
    [DataContract(Namespace = PlottingXmlConstants.DataContractNamespace)]
    [AtomicKnownBuilders(typeof(DrillToolXmlReader), typeof(DrillToolXmlBuilder))]
    [System.Reflection.Obfuscation(Exclude = true)]
    public class DrillTool : Tool
    {
        /// <summary>
        /// This field is serialized under the name DwellTime, and the XML element refers to it by
        /// its field name.
        /// </summary>
        [DataMember(Name = "DwellTime")]
        PositiveDouble _dwellTime;

        public static readonly HSLColor DefaultColor = new HSLColor(0.2, 0.6, 0.5, HSLColor.AlphaOpaque);
        public static readonly PositiveDouble DefaultDwellTime = new PositiveDouble(200);

        /// <summary>
        /// All the short constructors use DefaultColor and DefaultDwellTime, and only the Guid one
        /// sets the id.
        /// </summary>
        public DrillTool() : this(string.Empty, DefaultColor, DefaultDwellTime) { }
        public DrillTool(Guid id) : this(string.Empty, DefaultColor, DefaultDwellTime, id: id) { }
        public DrillTool(string name) : this(name, DefaultColor, DefaultDwellTime) { }
        public DrillTool(string name, HSLColor color) : this(name, color, DefaultDwellTime) { }

        /// <summary>
        /// A null id gives the tool a new one.
        /// </summary>
        public DrillTool(string name, HSLColor color, PositiveDouble dwellTime, Tool remap = null,
            ToolMountConstraint toolMountConstraint = ToolMountConstraint.Any, bool mountPointOffsetOverride = false,
            double mountpointOffsetX = 0.0, double mountpointOffsetY = 0.0, Guid? id = null)
            : base(id ?? IdDefault, ProcessType.Drill, name, color, remap, toolMountConstraint, mountPointOffsetOverride, mountpointOffsetX, mountpointOffsetY)
        {
            _dwellTime = dwellTime;
        }

        /// <summary>
        /// nameof gives the field's name, so renaming _dwellTime changes the name string given
        /// here. Version 1 maps to the DwellTime XML constant, which is read as a positive double
        /// and written as is.
        /// </summary>
        public static readonly Serialization.AtomicElement<PositiveDouble> DwellTimeElement = new Serialization.AtomicElement<PositiveDouble>(
            nameof(_dwellTime),
            defaultValue: DefaultDwellTime,
            versions: new[]
            {
                new Serialization.AtomicVersion<PositiveDouble>(
                    version: 1,
                    DrillToolXmlConstants.V0001.DwellTime,
                    valueConverter: AtomicReader.ReadAsPositiveDouble,
                    objectConverter: AtomicBuilder.BuildAsIs<PositiveDouble>
                ),
            }
        );

        [OnDeserializing]
        public void OnDeserializing(StreamingContext c)
        {
            // The data-contract serializer fills fields without running a constructor, so setting
            // the default here leaves 200 in place when the data carries no DwellTime.
            _dwellTime = DefaultDwellTime;
        }

        public override string Name
        {
            get
            {
                // An empty or null stored name falls back to the resource default.
                return !(string.IsNullOrEmpty(base.Name))
                    ? base.Name
                    : Resources.DrillToolDefaultName;
            }
        }

        public PositiveDouble DwellTime
        {
            get { return _dwellTime; }
        }

        public override Tool WithName(string name)
        {
            return With(name: name);
        }
        public override Tool WithColor(HSLColor color)
        {
            return With(color: color);
        }
        public override Tool WithRemap(Tool remap)
        {
            // Every setting is copied, including the dwell time, but the new remap is used.
            return new DrillTool(Name, Color, DwellTime, remap, ToolMountConstraint, MountpointOffsetOverride, MountpointOffsetX, MountpointOffsetY, Id);
        }


        public DrillTool WithDwellTime(PositiveDouble dwellTime)
        {
            // This returns a copy, and the existing tool keeps its dwell time.
            return With(dwellTime: dwellTime);
        }

        public DrillTool With(string name = null, HSLColor color = null, Quaneren.Core.Mathematics.PositiveDouble? dwellTime = null, Plotting.ToolMountConstraint? toolMountConstraint = null, bool? mountPointOverride = null, double? mountpointOffsetX = null, double? mountpointOffsetY = null)
        {
            // Null arguments keep the current values. The name is read through Name, so the
            // resource fallback becomes the copy's stored name.
            return new DrillTool(
                name: name ?? Name,
                color: color ?? Color,
                dwellTime: dwellTime ?? DwellTime,
                remap: Remap,
                toolMountConstraint: toolMountConstraint ?? ToolMountConstraint,
                mountPointOffsetOverride: mountPointOverride ?? MountpointOffsetOverride,
                mountpointOffsetX: mountpointOffsetX ?? MountpointOffsetX,
                mountpointOffsetY: mountpointOffsetY ?? MountpointOffsetY,
                id: Id
            );
        }
    }
}
