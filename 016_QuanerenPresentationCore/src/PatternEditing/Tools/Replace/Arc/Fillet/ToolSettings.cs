/*
 * Settings for the arc Fillet tool: a radius plus three flags, each held in a private field whose
 * setter goes through the base class Set. Each value has a static AtomicElement that ties the
 * field's name to its default and to a version 1 XML name, reader and builder. The versioned XML
 * builder and reader in this namespace write and read these elements as format version 1. Title
 * and Category come from string resources, and ToolType links these settings to the Tool type in
 * this namespace.
 */
using Quaneren.Core.Serialization;
using Quaneren.Presentation.Core.Properties;
using System;
using System.Reflection;
using System.Linq.Expressions;
using System.Windows.Media.TextFormatting;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Replace.Arc.Fillet
{
    [Obfuscation(Exclude = true)]
    public class ToolSettings : ToolSettingsBase
    {
        public static readonly double RadiusDefault = 1.0;
        /// <summary>
        /// The element names the private field itself (nameof(_radius)), not the public property,
        /// and reads and writes its value as a double.
        /// </summary>
        public static readonly AtomicElement<double> RadiusElement = new AtomicElement<double>(nameof(_radius), RadiusDefault,
            new AtomicVersion<double>(1, ToolSettingsXmlConstants.V0001.Radius,
                AtomicReader.ReadAsDouble,
                AtomicBuilder.BuildAsIs));

        public static readonly bool RadiusUpdateDefault = true;
        public static readonly AtomicElement<bool> RadiusUpdateElement = new AtomicElement<bool>(nameof(_radiusUpdate), RadiusUpdateDefault,
            new AtomicVersion<bool>(1, ToolSettingsXmlConstants.V0001.RadiusUpdate,
                AtomicReader.ReadAsBoolean,
                AtomicBuilder.BuildAsIs));

        public static readonly bool UseMeasuredRadiusDefault = false;
        public static readonly AtomicElement<bool> UseMeasuredRadiusElement = new AtomicElement<bool>(nameof(_useMeasuredRadius), UseMeasuredRadiusDefault,
            new AtomicVersion<bool>(1, ToolSettingsXmlConstants.V0001.UseMeasuredRadius,
                AtomicReader.ReadAsBoolean,
                AtomicBuilder.BuildAsIs));

        public static readonly bool UseMeasuredRadiusUpdateDefault = true;
        public static readonly AtomicElement<bool> UseMeasuredRadiusUpdateElement = new AtomicElement<bool>(nameof(_useMeasuredRadiusUpdate), UseMeasuredRadiusUpdateDefault,
            new AtomicVersion<bool>(1, ToolSettingsXmlConstants.V0001.UseMeasuredRadiusUpdate,
                AtomicReader.ReadAsBoolean,
                AtomicBuilder.BuildAsIs));

        /// <summary>
        /// Fields start from the same static defaults that the elements carry, so a newly built
        /// object matches the serialization defaults.
        /// </summary>
        private double _radius = RadiusDefault;
        private bool _radiusUpdate = RadiusUpdateDefault;
        private bool _useMeasuredRadius = UseMeasuredRadiusDefault;
        private bool _useMeasuredRadiusUpdate = UseMeasuredRadiusUpdateDefault;
        public override string Title =>
            Resources.ArcFilletLabel;

        public override Type ToolType => typeof(Tool);
        public override string Category => Resources.ReplaceLabel;
        public double Radius
        {
            get => _radius;
            // The lambda names the property as an expression rather than a string, so a rename is
            // checked at compile time.
            set => Set(() => Radius, ref _radius, value);
        }
        public bool RadiusUpdate
        {
            get => _radiusUpdate;
            set => Set(() => RadiusUpdate, ref _radiusUpdate, value);
        }
        public bool UseMeasuredRadius
        {
            get => _useMeasuredRadius;
            set => Set(() => UseMeasuredRadius, ref _useMeasuredRadius, value);
        }
        public bool UseMeasuredRadiusUpdate
        {
            get => _useMeasuredRadiusUpdate;
            set => Set(() => UseMeasuredRadiusUpdate, ref _useMeasuredRadiusUpdate, value);
        }
    }
}
