/*
 * Holds the spline replace tool's settings: a maximum tolerance clamped to the range 0.01 to 1.0
 * and a flag named MaximumToleranceUpdate. The static constructor sets their defaults, 0.5 and
 * true. It also builds AtomicElement descriptors that pair each backing field's name with its
 * default and with its version 1 XML name, reader and builder.
 */
using System.Linq.Expressions;
using System.Reflection;
using Quaneren.Core.Serialization;
using Quaneren.Presentation.Core.Properties;
using static Quaneren.Core.Serialization.AtomicBuilder;
using static Quaneren.Core.Serialization.AtomicReader;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Replace.Spline
{
    [Obfuscation(Exclude = true)]
    public class ToolSettings : ToolSettingsBase
    {
        public override string Title => Resources.Spline;
        public override string Category => Resources.ReplaceLabel;

        #region Maximum Tolerance
        public static readonly double MaximumToleranceDefault;
        public static readonly AtomicElement<double> MaximumToleranceElement;
        private const double MinimumMaxTolerance = 0.01;
        private const double MaximumMaxTolerance = 1.0;
        /// <summary>
        /// The static constructor runs before any instance exists, so this initializer already sees
        /// the 0.5 default rather than zero.
        /// </summary>
        private double _maximumTolerance = MaximumToleranceDefault;

        public double MinimumMaximumTolerance => MinimumMaxTolerance;
        public double MaximumMaximumTolerance => MaximumMaxTolerance;

        public double MaximumTolerance
        {
            get { return _maximumTolerance; }
            set
            {
                double newValue = value;
                // Out-of-range input is clamped, not rejected: 2.0 becomes 1.0 and 0.001 becomes
                // 0.01.
                if (newValue < MinimumMaxTolerance) newValue = MinimumMaxTolerance;
                else if (newValue > MaximumMaxTolerance) newValue = MaximumMaxTolerance;

                // The lambda names the property for the base Set helper, which receives the
                // clamped value and the backing field by reference.
                Set(() => MaximumTolerance, ref _maximumTolerance, newValue);
            }
        }


        public static readonly bool MaximumToleranceUpdateDefault;
        public static readonly AtomicElement<bool> MaximumToleranceUpdateElement;
        private bool _maximumToleranceUpdate = MaximumToleranceUpdateDefault;

        public bool MaximumToleranceUpdate
        {
            get { return _maximumToleranceUpdate; }
            set { Set(() => MaximumToleranceUpdate, ref _maximumToleranceUpdate, value); }
        }
        #endregion

        static ToolSettings()
        {
            // A float literal, widened exactly to 0.5 for the double field.
            MaximumToleranceDefault = 0.5f;
            MaximumToleranceElement = new AtomicElement<double>(
                "_maximumTolerance",
                MaximumToleranceDefault,
                new AtomicVersion<double>(1, ToolSettingsXmlConstants.V0001.MaximumTolerance, ReadAsDouble, BuildAsIs));
            MaximumToleranceUpdateDefault = true;
            MaximumToleranceUpdateElement = new AtomicElement<bool>(
                "_maximumToleranceUpdate",
                MaximumToleranceUpdateDefault,
                new AtomicVersion<bool>(1, ToolSettingsXmlConstants.V0001.MaximumToleranceUpdate, ReadAsBoolean, BuildAsIs));
        }

        /// <summary>
        /// Links these settings to the spline replace Tool type.
        /// </summary>
        public override System.Type ToolType => typeof(Tool);
    }
}
