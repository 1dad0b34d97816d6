/*
 * Holds the merge tool's stored settings: merge distance, tolerance and smoothing, each paired
 * with an Update flag. Every value has a default and a static AtomicElement descriptor that ties
 * the backing field's name to its version 1 XML name, reader and builder for the serialization
 * layer. The numeric setters clamp values into the native constant ranges. Tool copies these
 * values in when it is constructed, and in Cleanup it writes back only the values whose Update
 * flag is true before saving.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using Quaneren.Core.Entities.Extensions;
using Quaneren.Core.Serialization;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Properties;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Actions.Merge
{
    [Obfuscation(Exclude = true)]
    public class ToolSettings : ToolSettingsBase
    {
        #region Consts

        /// <summary>
        /// These native ranges are shared by the defaults, the clamping setters and the Minimum and
        /// Maximum properties.
        /// </summary>
        [SuppressMessage("ReSharper", "InconsistentNaming")]
        internal const double MinimumToleranceNative = 0.01;

        [SuppressMessage("ReSharper", "InconsistentNaming")]
        internal const double MaximumToleranceNative = 1.00;

        [SuppressMessage("ReSharper", "InconsistentNaming")]
        internal const double MinimumMergeDistanceNative = 0.00;

        [SuppressMessage("ReSharper", "InconsistentNaming")]
        internal const double MaximumMergeDistanceNative = 0.10;

        #endregion Consts

        #region MergeDistance

        /// <summary>
        /// Defaults to the lower bound, 0.
        /// </summary>
        public static readonly double MergeDistanceDefault = MinimumMergeDistanceNative;
        /// <summary>
        /// Keyed through nameof by the backing field's name, so renaming the field changes the key;
        /// version 1 reads and writes the value as a double under the V0001 name.
        /// </summary>
        public static readonly AtomicElement<double> MergeDistanceElement =
            new AtomicElement<double>(nameof(_mergeDistance), MergeDistanceDefault, new AtomicVersion<double>(1, ToolSettingsXmlConstants.V0001.MergeDistance, AtomicReader.ReadAsDouble, AtomicBuilder.BuildAsIs<double>));

        private double _mergeDistance = MergeDistanceDefault;

        public override string Title => Resources.Merge;

        public override Type ToolType => typeof(Tool);

        public override string Category => Resources.Actions;

        public double MaximumMergeDistance => MaximumMergeDistanceNative;

        public double MinimumMergeDistance => MinimumMergeDistanceNative;

        public double MergeDistance
        {
            get
            {
                return _mergeDistance;
            }

            set
            {
                // Math.Max lifts values below 0 to 0, then Math.Min caps them at 0.1; for 0.3, Max
                // gives 0.3 and Min gives 0.1.
                var distance = value;

                distance = Math.Max(distance, MinimumMergeDistanceNative);
                distance = Math.Min(distance, MaximumMergeDistanceNative);

                Set(() => MergeDistance, ref _mergeDistance, distance);
            }
        }

        /// <summary>
        /// When true, Tool.Cleanup copies the tool's current merge distance here before saving;
        /// when false, the stored value is kept.
        /// </summary>
        public static readonly bool MergeDistanceUpdateDefault = true;
        public static readonly AtomicElement<bool> MergeDistanceUpdateElement =
            new AtomicElement<bool>(nameof(_mergeDistanceUpdate), MergeDistanceUpdateDefault, new AtomicVersion<bool>(1, ToolSettingsXmlConstants.V0001.MergeDistanceUpdate, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs<bool>));

        private bool _mergeDistanceUpdate = MergeDistanceUpdateDefault;

        public bool MergeDistanceUpdate
        {
            get
            {
                return _mergeDistanceUpdate;
            }

            set
            {
                Set(() => MergeDistanceUpdate, ref _mergeDistanceUpdate, value);
            }
        }

        #endregion MergeDistance

        #region Tolerance

        /// <summary>
        /// Defaults to 0.01, the lower bound.
        /// </summary>
        public static readonly double ToleranceDefault = MinimumToleranceNative;
        public static readonly AtomicElement<double> ToleranceElement =
            new AtomicElement<double>(nameof(_tolerance), ToleranceDefault, new AtomicVersion<double>(1, ToolSettingsXmlConstants.V0001.Tolerance, AtomicReader.ReadAsDouble, AtomicBuilder.BuildAsIs<double>));

        private double _tolerance = ToleranceDefault;

        public double MinimumTolerance => MinimumToleranceNative;

        /// <summary>
        /// Returns 1, the same value as MaximumToleranceNative.
        /// </summary>
        public double MaximumTolerance => 1;

        public double Tolerance
        {
            get
            {
                return _tolerance;
            }

            set
            {
                // Clamps in the same order as MergeDistance, so 0 becomes 0.01 and 1.5 becomes 1.
                var distance = value;

                distance = Math.Max(distance, MinimumToleranceNative);
                distance = Math.Min(distance, MaximumToleranceNative);

                Set(() => Tolerance, ref _tolerance, distance);
            }
        }

        /// <summary>
        /// Decides whether Tool.Cleanup saves the tool's tolerance back here.
        /// </summary>
        public static readonly bool ToleranceUpdateDefault = true;
        public static readonly AtomicElement<bool> ToleranceUpdateElement =
            new AtomicElement<bool>(nameof(_toleranceUpdate), ToleranceUpdateDefault, new AtomicVersion<bool>(1, ToolSettingsXmlConstants.V0001.ToleranceUpdate, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs<bool>));

        private bool _toleranceUpdate = ToleranceUpdateDefault;

        public bool ToleranceUpdate
        {
            get
            {
                return _toleranceUpdate;
            }

            set
            {
                Set(() => ToleranceUpdate, ref _toleranceUpdate, value);
            }
        }

        #endregion Tolerance

        #region Smoothing

        /// <summary>
        /// Smoothing defaults to on here, while Tool starts with smoothing off when no stored
        /// settings exist.
        /// </summary>
        public static readonly bool SmoothingOnDefault = true;
        /// <summary>
        /// Descriptor for the smoothing flag, keyed by its backing field's name like the others.
        /// </summary>
        public static readonly AtomicElement<bool> Element =
            new AtomicElement<bool>(nameof(_smoothingOn), SmoothingOnDefault, new AtomicVersion<bool>(1, ToolSettingsXmlConstants.V0001.SmoothingOn, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs<bool>));

        private bool _smoothingOn = SmoothingOnDefault;

        public bool SmoothingOn
        {
            get
            {
                return _smoothingOn;
            }

            set
            {
                Set(() => SmoothingOn, ref _smoothingOn, value);
            }
        }

        /// <summary>
        /// Decides whether Tool.Cleanup saves the smoothing choice back here.
        /// </summary>
        public static readonly bool SmoothingOnUpdateDefault = true;
        public static readonly AtomicElement<bool> SmoothingOnUpdateElement =
            new AtomicElement<bool>(nameof(_smoothingOnUpdate), SmoothingOnUpdateDefault, new AtomicVersion<bool>(1, ToolSettingsXmlConstants.V0001.SmoothingOnUpdate, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs<bool>));

        private bool _smoothingOnUpdate = SmoothingOnUpdateDefault;

        public bool SmoothingOnUpdate
        {
            get
            {
                return _smoothingOnUpdate;
            }

            set
            {
                Set(() => SmoothingOnUpdate, ref _smoothingOnUpdate, value);
            }
        }

        #endregion Smoothing
    }
}
