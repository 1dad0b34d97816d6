/*
 * PrintTool is a ContinuousTool for the print process, and it is serialized through its
 * DataContract attributes and the PrintToolXmlReader and PrintToolXmlBuilder pair. Every
 * constructor chains into the full constructor, which passes ProcessType.Print to the base. Any
 * parameter left out takes DefaultColor, DefaultMaxSpeed, no remap, ToolMountConstraint.Any, no
 * offset override and zero offsets. The With… methods never alter this tool; each builds a new
 * PrintTool and carries over the same Id. The speed a print job may use is capped by the material,
 * by the tool's own default and by the printer limit.
 */
using System;
using System.Reflection;
using System.Runtime.Serialization;
using Quaneren.Core.Mathematics;
using Quaneren.Core.Nesting.Materials;
using Quaneren.Core.Plotting.Printing;
using Quaneren.Core.Properties;
using Quaneren.Core.Serialization;

namespace Quaneren.Core.Plotting
{
    /// <summary>
    /// A <see cref="Tool"/> for printing.
    /// </summary>
    [DataContract(Namespace = PlottingXmlConstants.XmlNamespace)]
    [AtomicKnownBuilders(typeof(PrintToolXmlReader),
                         typeof(PrintToolXmlBuilder))]
    [Obfuscation(Exclude = true)]
    public class PrintTool : ContinuousTool
    {
        ///
        public PrintTool(Guid? id = null)
                : this(string.Empty,
                       DefaultColor,
                       DefaultMaxSpeed,
                       null,
                       ToolMountConstraint.Any,
                       false,
                       0.0,
                       0.0,
                       id)
        {
        }

        ///
        public PrintTool(string name)
                : this(name,
                       DefaultColor,
                       DefaultMaxSpeed,
                       null,
                       ToolMountConstraint.Any,
                       false,
                       0.0,
                       0.0)
        {
        }
        
        ///
        public PrintTool(string name,
                         HSLColor color)
                : this(name,
                       color,
                       DefaultMaxSpeed,
                       null,
                       ToolMountConstraint.Any,
                       false,
                       0.0,
                       0.0)
        {
        }

        ///
        public PrintTool(string name,
                         HSLColor color,
                         PositiveDouble defaultMaxSpeed,
                         Tool remap = null,
                         ToolMountConstraint toolMountConstraint = ToolMountConstraint.Any,
                         bool mountPointOffsetOverride = false,
                         double mountpointOffsetX = 0.0,
                         double mountpointOffsetY = 0.0,
                         Guid? id = null)
            : base(ProcessType.Print, name, color, defaultMaxSpeed, remap, toolMountConstraint, mountPointOffsetOverride, mountpointOffsetX, mountpointOffsetY, id)
        {
        }

        /// <summary>
        /// The default color for the tool.
        /// </summary>
        public static readonly HSLColor DefaultColor = new HSLColor(0.7972, 0.4400, 0.7200, 1.0);

        /// <summary>
        /// The default maximum speed for marking.
        /// </summary>
        private static readonly PositiveDouble DefaultMaxSpeed = new PositiveDouble(25.0);

        ///
        public override String Name
        {
            get
            {
                // A null or empty stored name shows the localized default name. Because WithRemap
                // and With pass Name rather than the base value, a copy of an unnamed tool stores
                // that resolved default as its real name.
                return string.IsNullOrEmpty(base.Name) ? Resources.PrintToolDefaultName : base.Name;
            }
        }

        ///
        [OnDeserializing]
        public void OnDeserializing(StreamingContext c)
        {
            // The [OnDeserializing] attribute makes the serializer call this before members are
            // filled in. It only forwards to the base hook, so any setup the base does there still
            // runs for PrintTool.
            base.OnDeserializing(c);
        }

        ///
        public override PositiveDouble GetMaxSpeed(MaterialTemplate material)
        {
            // The result is the smallest of three limits. For example, with a material
            // MaxPlotSpeed of 40 and a DefaultMaximumSpeed of 25, the result is 25, unless
            // PrintingUtilities.MaxPrinterSpeed is lower still.
            return new PositiveDouble(Math.Min((Double)material.MaxPlotSpeed, Math.Min((Double)DefaultMaximumSpeed, PrintingUtilities.MaxPrinterSpeed)));
        }

        ///
        public override Tool WithRemap(Tool remap)
        {
            // With has no remap parameter, so this is the only path here that replaces Remap.
            // Every other setting and the Id are copied unchanged.
            return new PrintTool(Name,
                                 Color,
                                 DefaultMaximumSpeed,
                                 remap,
                                 ToolMountConstraint,
                                 MountpointOffsetOverride,
                                 MountpointOffsetX,
                                 MountpointOffsetY,
                                 Id);
        }

        ///
        public override Tool WithName(string name)
        {
            // WithName, WithColor and WithDefaultMaxSpeed each change one setting through With, so
            // all other settings, Remap and Id carry over.
            return With(name: name);
        }

        ///
        public override Tool WithColor(HSLColor color)
        {
            return With(color: color);
        }

        ///
        public override ContinuousTool WithDefaultMaxSpeed(PositiveDouble defaultMaxSpeed)
        {
            return With(defaultMaxSpeed: defaultMaxSpeed);
        }

        ///
        public PrintTool With(string name = null,
                              HSLColor color = null,
                              PositiveDouble? defaultMaxSpeed = null,
                              ToolMountConstraint? toolMountConstraint = null,
                              bool? mountPointOverride = null,
                              double? mountpointOffsetX = null,
                              double? mountpointOffsetY = null)
        {
            // Each null argument keeps the current value. Nullable value types let a caller pass
            // false or 0.0 on purpose. Remap and Id always come from this tool.
            return new PrintTool(name ?? Name,
                                 color ?? Color,
                                 defaultMaxSpeed ?? DefaultMaximumSpeed,
                                 Remap,
                                 toolMountConstraint ?? ToolMountConstraint,
                                 mountPointOverride ?? MountpointOffsetOverride,
                                 mountpointOffsetX ?? MountpointOffsetX,
                                 mountpointOffsetY ?? MountpointOffsetY,
                                 Id);
        }
    }
}
