/*
 * Stores the point tool's designator, radius and rotation, each paired with an Update flag that
 * tells Tool.Cleanup whether to write the tool's last value back. Every value has a static
 * AtomicElement giving its default, its version-1 XML name from ToolSettingsXmlConstants, and its
 * reader and builder methods. Each element is keyed by its private field's name. Properties go
 * through Set, so changes raise notifications. ToolType links these settings to the Tool class in
 * the same namespace.
 */
using System;
using System.Reflection;
using Quaneren.Core.Serialization;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Creation.Points
{
    [Obfuscation(Exclude = true)]
    public class ToolSettings : ToolSettingsBase
    {
        #region Serialization

        public static readonly string DesignatorDefault = "";
        /// <summary>
        /// The key is the string "_designator" made by nameof, so renaming the field changes the
        /// key.
        /// </summary>
        public static readonly AtomicElement<string> DesignatorElement =
            new AtomicElement<string>(
                nameof(_designator), DesignatorDefault,
                new AtomicVersion<string>(
                    1, ToolSettingsXmlConstants.V0001.Designator,
                    AtomicReader.ReadAsString, AtomicBuilder.BuildAsIs
                )
            );

        /// <summary>
        /// All three Update flags default to true, so by default Cleanup stores every last-used
        /// value.
        /// </summary>
        public static readonly bool DesignatorUpdateDefault = true;
        public static readonly AtomicElement<bool> DesignatorUpdateElement =
            new AtomicElement<bool>(
                nameof(_designatorUpdate), DesignatorUpdateDefault,
                new AtomicVersion<bool>(
                    1, ToolSettingsXmlConstants.V0001.DesignatorUpdate,
                    AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs
                )
            );

        /// <summary>
        /// Matches Tool's DefaultRadius and its initial _radius of 1.
        /// </summary>
        public static readonly double RadiusDefault = 1.0;
        public static readonly AtomicElement<double> RadiusElement =
            new AtomicElement<double>(
                nameof(_radius), RadiusDefault,
                new AtomicVersion<double>(
                    1, ToolSettingsXmlConstants.V0001.Radius,
                    AtomicReader.ReadAsDouble, AtomicBuilder.BuildAsIs
                )
            );

        public static readonly bool RadiusUpdateDefault = true;
        public static readonly AtomicElement<bool> RadiusUpdateElement =
            new AtomicElement<bool>(
                nameof(_radiusUpdate), RadiusUpdateDefault,
                new AtomicVersion<bool>(
                    1, ToolSettingsXmlConstants.V0001.RadiusUpdate,
                    AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs
                )
            );

        /// <summary>
        /// Matches Tool's DefaultRotation of 0.
        /// </summary>
        public static readonly double RotationDefault = 0.0;
        public static readonly AtomicElement<double> RotationElement =
            new AtomicElement<double>(
                nameof(_rotation), RotationDefault,
                new AtomicVersion<double>(
                    1, ToolSettingsXmlConstants.V0001.Rotation,
                    AtomicReader.ReadAsDouble, AtomicBuilder.BuildAsIs
                )
            );

        public static readonly bool RotationUpdateDefault = true;
        public static readonly AtomicElement<bool> RotationUpdateElement =
            new AtomicElement<bool>(
                nameof(_rotationUpdate), RotationUpdateDefault,
                new AtomicVersion<bool>(
                    1, ToolSettingsXmlConstants.V0001.RotationUpdate,
                    AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs
                )
            );
        #endregion

        public override string Title => Quaneren.Presentation.Core.Properties.Resources.Point;
        /// <summary>
        /// Ties these settings to the point creation Tool; Title and Category come from localized
        /// resources.
        /// </summary>
        public override Type ToolType => typeof(Tool);
        public override string Category => Quaneren.Presentation.Core.Properties.Resources.CreateGroupLabel;

        /// <summary>
        /// Static readonly defaults are set before any instance exists, so each field starts from
        /// its declared default.
        /// </summary>
        private string _designator = DesignatorDefault;
        public string Designator
        {
            get { return _designator; }
            set { Set(() => Designator, ref _designator, value); }
        }

        private bool _designatorUpdate = DesignatorUpdateDefault;
        public bool DesignatorUpdate
        {
            get { return _designatorUpdate; }
            set { Set(() => DesignatorUpdate, ref _designatorUpdate, value); }
        }

        private double _radius = RadiusDefault;
        public double Radius
        {
            get { return _radius; }
            // Stored without checks; Tool.GetSource replaces a radius of zero or below with its
            // default of 1.
            set { Set(() => Radius, ref _radius, value); }
        }

        private bool _radiusUpdate = RadiusUpdateDefault;
        public bool RadiusUpdate
        {
            get { return _radiusUpdate; }
            set { Set(() => RadiusUpdate, ref _radiusUpdate, value); }
        }

        private double _rotation = RotationDefault;
        public double Rotation
        {
            get { return _rotation; }
            // Stored as given; only Tool's Rotation setter applies ConstrainAngle.
            set { Set(() => Rotation, ref _rotation, value); }
        }

        private bool _rotationUpdate = RotationUpdateDefault;
        public bool RotationUpdate
        {
            get { return _rotationUpdate; }
            set { Set(() => RotationUpdate, ref _rotationUpdate, value); }
        }

    }
}
