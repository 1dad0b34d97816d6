/*
 * Holds the stored Scale tool settings: the X and Y factors, and whether the tool writes its last
 * factors back on cleanup. Each value has an AtomicElement descriptor that ties together the
 * private field name, its default, its version 1 XML name, a reader and a builder. ToolType links
 * these settings to the Scale Tool, which reads them in its constructor and updates them in
 * Cleanup.
 */
using System;
using System.Reflection;
using Quaneren.Core.Serialization;
using Quaneren.Presentation.Core.Properties;
#nullable enable

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Actions.Scale
{
    [Obfuscation(Exclude = true)]
    public class ToolSettings : ToolSettingsBase
    {
        public static readonly double FactorXDefault = 1.0;
        /// <summary>
        /// The descriptor names the field through nameof(_factorX), so renaming the field changes
        /// the name it carries.
        /// </summary>
        public static readonly AtomicElement<double> FactorXElement = new AtomicElement<double>(
            nameof(_factorX),
            FactorXDefault,
            new AtomicVersion<double>(1,
                ToolSettingsXmlConstants.V0001.FactorX,
                AtomicReader.ReadAsDouble,
                AtomicBuilder.BuildAsIs));

        public static readonly double FactorYDefault = 1.0;
        public static readonly AtomicElement<double> FactorYElement = new AtomicElement<double>(
            nameof(_factorY),
            FactorYDefault,
            new AtomicVersion<double>(1,
                ToolSettingsXmlConstants.V0001.FactorY,
                AtomicReader.ReadAsDouble,
                AtomicBuilder.BuildAsIs));

        /// <summary>
        /// Defaults to true, so the Scale tool stores its last factors unless this is turned off.
        /// </summary>
        public static readonly bool FactorsUpdateDefault = true;
        public static readonly AtomicElement<bool> FactorsUpdateElement = new AtomicElement<bool>(
            nameof(_factorsUpdate),
            FactorsUpdateDefault,
            new AtomicVersion<bool>(1,
                ToolSettingsXmlConstants.V0001.FactorsUpdate,
                AtomicReader.ReadAsBoolean,
                AtomicBuilder.BuildAsIs));

        /// <summary>
        /// The fields start at the same defaults their descriptors declare.
        /// </summary>
        private double _factorX = FactorXDefault;
        private double _factorY = FactorYDefault;
        private bool _factorsUpdate = FactorsUpdateDefault;

        public override string Title => Resources.ScaleLabel;
        public override Type ToolType => typeof(Tool);
        public override string Category => Resources.Actions;

        public double FactorX
        {
            get => _factorX;
            // Set stores the value and raises property change notification.
            set => Set(() => FactorX, ref _factorX, value);
        }

        public double FactorY
        {
            get => _factorY;
            set => Set(() => FactorY, ref _factorY, value);
        }

        public bool FactorsUpdate
        {
            get => _factorsUpdate;
            set => Set(() => FactorsUpdate, ref _factorsUpdate, value);
        }
    }
}
