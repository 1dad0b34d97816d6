/*
 * Holds the merge tool's stored settings: a merge distance, a smoothing switch and a tolerance.
 * Each setting has a default and an AtomicElement that ties the backing field's name to a version
 * 1 key with a reader and a builder. The static range and step values describe bounds and
 * increments. MergeDistance is clamped in its setter, while Tolerance is stored as given.
 */
using Quaneren.Core;
using Quaneren.Core.Serialization;
using QuanerenResources = Quaneren.Presentation.Core.Properties.Resources;
using PatternResources = Quaneren.Presentation.Pattern.Properties.Resources;
using System.Reflection;

namespace Quaneren.Presentation.Pattern.Tools.Actions
{
    [Obfuscation(Exclude = true)]
    public class MergeToolSettings : EditingToolSettings
    {
        public override System.Type ToolType => typeof(MergeTool);

        public static readonly double MergeDistanceDefault = 0.011;
        /// <summary>
        /// The element's name comes from nameof the backing field, so renaming _mergeDistance
        /// changes the name passed in. Version 1 reads the value as a double.
        /// </summary>
        public static readonly AtomicElement<double> MergeDistanceElement = new AtomicElement<double>(nameof(_mergeDistance), MergeDistanceDefault, new[] { new AtomicVersion<double>(1, MergeToolSettingsXml.Constants.V0001.MergeDistance, AtomicReader.ReadAsDouble, AtomicBuilder.BuildAsIs<double>) });

        private double _mergeDistance = MergeDistanceDefault;

        public static double MinimumMergeDistance => 0;

        public static double MaximumMergeDistance => 0.1;

        public static double MergeDistanceSmallChange => 0.001;

        public static double MergeDistanceLargeChange => 0.01;

        public static double MergeDistanceTickFrequency => 0.01;

        public double MergeDistance
        {
            get => _mergeDistance;

            // Clamped to the range 0 to 0.1, so setting 0.25 stores 0.1 and setting -1 stores 0.
            set => Set(() => MergeDistance, ref _mergeDistance, System.Math.Min(System.Math.Max(value, MinimumMergeDistance), MaximumMergeDistance));
        }

        public static readonly bool IsSmoothingEnabledDefault = false;
        public static readonly AtomicElement<bool> IsSmoothingEnabledElement = new AtomicElement<bool>(nameof(_isSmoothingEnabled), IsSmoothingEnabledDefault, new[] { new AtomicVersion<bool>(1, MergeToolSettingsXml.Constants.V0001.IsSmoothingEnabled, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs<bool>) });

        private bool _isSmoothingEnabled = IsSmoothingEnabledDefault;

        public bool IsSmoothingEnabled
        {
            get => _isSmoothingEnabled;

            set => Set(() => IsSmoothingEnabled, ref _isSmoothingEnabled, value);
        }

        /// <summary>
        /// The default equals the minimum, 0.01. MinimumTolerance is a property returning a
        /// constant, so this static initializer reads it correctly despite being declared first.
        /// </summary>
        public static readonly double ToleranceDefault = MinimumTolerance;
        public static readonly AtomicElement<double> ToleranceElement = new AtomicElement<double>(nameof(_tolerance), ToleranceDefault, new[] { new AtomicVersion<double>(1, MergeToolSettingsXml.Constants.V0001.Tolerance, AtomicReader.ReadAsDouble, AtomicBuilder.BuildAsIs<double>) });

        private double _tolerance = ToleranceDefault;

        public static double MinimumTolerance => 0.01;

        public static double MaximumTolerance => 1;

        public static double ToleranceSmallChange => 0.001;

        public static double ToleranceLargeChange => 0.01;

        public static double ToleranceTickFrequency => 0.1;

        public double Tolerance
        {
            get => _tolerance;

            // Stored without clamping; MinimumTolerance and MaximumTolerance are not applied here.
            set => Set(() => Tolerance, ref _tolerance, value);
        }
    }
}
