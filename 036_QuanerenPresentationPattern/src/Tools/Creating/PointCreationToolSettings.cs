/*
 * Holds three options for the point creation tool: a designator text, a radius and a rotation.
 * ToolType ties them to that tool. A static constructor assigns each default and then builds an
 * element from the backing field name, that default and a version-1 entry with the XML constant, a
 * reader and a builder. Each instance field starts from its default, and setters route changes
 * through the base Set helper.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;
using Quaneren.Core.Serialization;
using Quaneren.Presentation.Core;

namespace Quaneren.Presentation.Pattern.Tools.Creating
{
    [Obfuscation(Exclude = true)]
    public class PointCreationToolSettings : EditingToolSettings
    {
        #region Constructor

        public PointCreationToolSettings()
        {
        }

        #endregion

        #region EditingToolSettings overrides

        public override Type ToolType => typeof(PointCreationTool);

        #endregion

        #region Static initialization
        public static readonly string DesignatorDefault;
        public static readonly AtomicElement<string> DesignatorElement;
        public static readonly double RadiusDefault;
        public static readonly AtomicElement<double> RadiusElement;
        public static readonly double RotationDefault;
        public static readonly AtomicElement<double> RotationElement;

        static PointCreationToolSettings()
        {
            // Each default is assigned on the line before the element that captures it. Moving an
            // element above its default would hand it null or 0.0 instead.
            DesignatorDefault = "";
            // The string argument must spell the private field name declared below. Renaming that
            // field means changing this text too.
            DesignatorElement = new AtomicElement<string>("_designator", DesignatorDefault, new AtomicVersion<string>(1,PointCreationToolSettingsXml.Constants.V0001.Designator, AtomicReader.ReadAsString, AtomicBuilder.BuildAsIs));
            RadiusDefault = 0.25;
            RadiusElement = new AtomicElement<double>("_radius", RadiusDefault, new AtomicVersion<double>(1,PointCreationToolSettingsXml.Constants.V0001.Radius, AtomicReader.ReadAsDouble, AtomicBuilder.BuildAsIs));
            RotationDefault = 0.0;
            RotationElement = new AtomicElement<double>("_rotation", RotationDefault, new AtomicVersion<double>(1,PointCreationToolSettingsXml.Constants.V0001.Rotation, AtomicReader.ReadAsDouble, AtomicBuilder.BuildAsIs));
        }
        #endregion

        #region Designator
        public string Designator
        {
            get => _designator;
            set => Set(() => Designator, ref _designator, value);
        }
        private string _designator = DesignatorDefault;
        #endregion

        #region Radius
        public double Radius
        {
            get => _radius;
            // The incoming value is raised to at least 0.0195 before Set sees it. For example, 0
            // or -3 is stored as 0.0195, while 0.5 is kept as 0.5.
            set => Set(() => Radius, ref _radius, Math.Max(value, 0.0195));
        }
        private double _radius = RadiusDefault;
        #endregion

        #region Rotation
        public double Rotation
        {
            get => _rotation;
            // Rotation is passed through unchanged, so negative values and values beyond a full
            // turn are stored as given.
            set => Set(() => Rotation, ref _rotation, value);
        }
        private double _rotation = RotationDefault;
        #endregion
    }
}
