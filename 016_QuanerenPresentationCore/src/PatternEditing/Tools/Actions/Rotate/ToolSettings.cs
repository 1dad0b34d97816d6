/*
 * Holds the rotate tool's stored options: an angle, a flag for rotating about centroids, and an
 * Update flag for each. Every option follows the same pattern: a default value, a static
 * AtomicElement that describes its version 1 XML form, a backing field set to the default, and a
 * property that raises change notification through Set. To add an option, repeat all four parts
 * and add its XML constant.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;
using Quaneren.Core.Serialization;
using Quaneren.Presentation.Core.Properties;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Actions.Rotate
{
    [Obfuscation(Exclude = true)]
    public class ToolSettings : ToolSettingsBase
    {
        /// <summary>
        /// Title and Category come from resources, and ToolType links these settings to the Tool
        /// class in this namespace.
        /// </summary>
        public override string Title => Resources.RotateLabel;

        public override Type ToolType => typeof(Tool);

        public override string Category => Resources.Actions;

        public static readonly double AngleDefault = 0;
        /// <summary>
        /// The first argument matches the backing field's name, and the version entry pairs version
        /// 1 with its XML name, a double reader and a builder that writes the value unchanged.
        /// </summary>
        public static readonly AtomicElement<double> AngleElement = new AtomicElement<double>( // version 1
            "_angle",
            AngleDefault,
            new AtomicVersion<double>(
                1,
                ToolSettingsXmlConstants.V0001.Angle,
                AtomicReader.ReadAsDouble,
                AtomicBuilder.BuildAsIs<double>));
        /// <summary>
        /// Starts at the same default the element declares, so a new object matches a missing XML
        /// value.
        /// </summary>
        private double _angle = AngleDefault;
        public double Angle
        {
            get => _angle;
            set => Set(() => Angle, ref _angle, value);
        }

        public static readonly bool AngleUpdateDefault = true;
        /// <summary>
        /// Stored the same way as the angle, but read as a boolean.
        /// </summary>
        public static readonly AtomicElement<bool> AngleUpdateElement = new AtomicElement<bool>( // version 1
            "_angleUpdate",
            AngleUpdateDefault,
            new AtomicVersion<bool>(
                1,
                ToolSettingsXmlConstants.V0001.AngleUpdate,
                AtomicReader.ReadAsBoolean,
                AtomicBuilder.BuildAsIs<bool>));
        private bool _angleUpdate = AngleUpdateDefault;
        public bool AngleUpdate
        {
            get => _angleUpdate;
            set => Set(() => AngleUpdate, ref _angleUpdate, value);
        }

        public static readonly bool RotateAboutCentroidDefault = false;
        /// <summary>
        /// The element keeps the plural Centroids name while its default constant uses the
        /// singular; both refer to this one option.
        /// </summary>
        public static readonly AtomicElement<bool> RotateAboutCentroidsElement = new AtomicElement<bool>( // version 1
            "_rotateAboutCentroids",
            RotateAboutCentroidDefault,
            new AtomicVersion<bool>(
                1,
                ToolSettingsXmlConstants.V0001.RotateAboutCentroids,
                AtomicReader.ReadAsBoolean,
                AtomicBuilder.BuildAsIs<bool>));
        private bool _rotateAboutCentroids = RotateAboutCentroidDefault;
        public bool RotateAboutCentroids
        {
            get => _rotateAboutCentroids;
            set => Set(() => RotateAboutCentroids, ref _rotateAboutCentroids, value);
        }

        public static readonly bool RotateAboutCentroidUpdateDefault = true;
        /// <summary>
        /// Companion flag for RotateAboutCentroids, true by default like AngleUpdate.
        /// </summary>
        public static readonly AtomicElement<bool> RotateAboutCentroidsUpdateElement = new AtomicElement<bool>( // version 1
            "_rotateAboutCentroidsUpdate",
            RotateAboutCentroidUpdateDefault,
            new AtomicVersion<bool>(
                1,
                ToolSettingsXmlConstants.V0001.RotateAboutCentroidsUpdate,
                AtomicReader.ReadAsBoolean,
                AtomicBuilder.BuildAsIs<bool>));
        private bool _rotateAboutCentroidsUpdate = RotateAboutCentroidUpdateDefault;
        public bool RotateAboutCentroidsUpdate
        {
            get => _rotateAboutCentroidsUpdate;
            set => Set(() => RotateAboutCentroidsUpdate, ref _rotateAboutCentroidsUpdate, value);
        }
    }
}
