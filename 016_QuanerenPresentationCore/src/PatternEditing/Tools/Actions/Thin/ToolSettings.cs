/*
 * Holds the Thin tool's settings: a maximum error kept within 0.01 to 1.0 and a MaximumErrorUpdate
 * flag, both raising change notifications through Set. Each setting has an AtomicElement that
 * pairs its backing field name and default with a version-1 XML reader and builder.
 */
using System;
using Quaneren.Core.Serialization;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Actions.Thin
{
    [global::System.Reflection.Obfuscation(Exclude = true)]
    public class ToolSettings : ToolSettingsBase
    {
        public static readonly double MaximumErrorDefault = 1.0;
        /// <summary>
        /// The first argument repeats the backing field name _maximumError. Version 1 reads the
        /// value as a double and writes it as is.
        /// </summary>
        public static readonly AtomicElement<double> MaximumErrorElement = new AtomicElement<double>(
            "_maximumError", MaximumErrorDefault,
            new AtomicVersion<double>(1, ToolSettingsXmlConstants.V0001.MaximumError,
                                      AtomicReader.ReadAsDouble, AtomicBuilder.BuildAsIs)
        );
        
        private const double MinimumErrorNative = 0.01;
        private const double MaximumErrorNative = 1.0;

        public static readonly bool MaximumErrorUpdateDefault = true;
        public static readonly AtomicElement<bool> MaximumErrorUpdateElement = new AtomicElement<bool>(
            "_maximumErrorUpdate", MaximumErrorUpdateDefault,
            new AtomicVersion<bool>(1, ToolSettingsXmlConstants.V0001.MaximumErrorUpdate,
                                    AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs)
        );

        private double _maximumError = MaximumErrorDefault;
        private bool _maximumErrorUpdate = MaximumErrorUpdateDefault;

        public override string Title => Quaneren.Presentation.Core.Properties.Resources.ThinPointsLabel;
        public override Type ToolType => typeof(Tool);
        public override string Category => Quaneren.Presentation.Core.Properties.Resources.Actions;

        /// <summary>
        /// These expose the same clamp limits that the MaximumError setter applies.
        /// </summary>
        public double MinimumMaximumError => MinimumErrorNative;
        public double MaximumMaximumError => MaximumErrorNative;

        public double MaximumError
        {
            get => _maximumError;
            // Clamps before Set, so 0.001 is stored as 0.01 and 5 is stored as 1.0. Set then
            // raises a change only if the clamped value differs from the current one.
            set
            {
                var maximumError = value;
                if (maximumError < MinimumErrorNative)
                    maximumError = MinimumErrorNative;
                else if (maximumError > MaximumErrorNative)
                    maximumError = MaximumErrorNative;
                Set(() => MaximumError, ref _maximumError, maximumError);
            }
        }

        public bool MaximumErrorUpdate
        {
            get => _maximumErrorUpdate;
            set => Set(() => MaximumErrorUpdate, ref _maximumErrorUpdate, value);
        }
    }
}
