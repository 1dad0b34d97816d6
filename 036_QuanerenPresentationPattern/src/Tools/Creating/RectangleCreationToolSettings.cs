/*
 * Holds the rectangle creation tool's options: width, height, rotation and whether to create line
 * elements. ToolType names the tool that reads them. The static constructor fills each default
 * before building the matching serialization element, which records the backing field name, that
 * default and a version-1 entry. Field initializers copy the defaults into every new instance. The
 * setters call the base Set helper with the property expression, the field by reference and the
 * new value. Width and height are first clamped to a minimum.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;
using Quaneren.Core.Serialization;
using Quaneren.Presentation.Core;

namespace Quaneren.Presentation.Pattern.Tools.Creating
{
    [Obfuscation(Exclude = true)]
    public class RectangleCreationToolSettings : EditingToolSettings
    {
        #region Constructor

        public RectangleCreationToolSettings()
        {
        }

        #endregion

        #region EditingToolSettings overrides

        public override Type ToolType => typeof(RectangleCreationTool);

        #endregion

        #region Static initialization
        public static readonly double WidthDefault;
        public static readonly AtomicElement<double> WidthElement;
        public static readonly double HeightDefault;
        public static readonly AtomicElement<double> HeightElement;
        public static readonly double RotationDefault;
        public static readonly AtomicElement<double> RotationElement;
        public static readonly bool IsCreatingLineElementsDefault;
        public static readonly AtomicElement<bool> IsCreatingLineElementsElement;

        static RectangleCreationToolSettings()
        {
            // Keep each default above its element. The element takes the default's current value,
            // which is still 0.0 or false until it is assigned.
            WidthDefault = 1.0;
            WidthElement = new AtomicElement<double>("_width", WidthDefault, new AtomicVersion<double>(1,RectangleCreationToolSettingsXml.Constants.V0001.Width, AtomicReader.ReadAsDouble, AtomicBuilder.BuildAsIs));
            HeightDefault = 1.0;
            HeightElement = new AtomicElement<double>("_height", HeightDefault, new AtomicVersion<double>(1,RectangleCreationToolSettingsXml.Constants.V0001.Height, AtomicReader.ReadAsDouble, AtomicBuilder.BuildAsIs));
            RotationDefault = 0.0;
            RotationElement = new AtomicElement<double>("_rotation", RotationDefault, new AtomicVersion<double>(1,RectangleCreationToolSettingsXml.Constants.V0001.Rotation, AtomicReader.ReadAsDouble, AtomicBuilder.BuildAsIs));
            IsCreatingLineElementsDefault = false;
            // Unlike the double entries, this one reads its value as a boolean. The first argument
            // again mirrors the private field name.
            IsCreatingLineElementsElement = new AtomicElement<bool>("_isCreatingLineElements", IsCreatingLineElementsDefault, new AtomicVersion<bool>(1, RectangleCreationToolSettingsXml.Constants.V0001.IsCreatingLineElements, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs));
        }
        #endregion

        #region Width
        public double Width
        {
            get => _width;
            // Values below 0.0195 are replaced by 0.0195 before storing. For example, setting
            // Width to 0.01 stores 0.0195, and 2.0 stays 2.0.
            set => Set(() => Width, ref _width, Math.Max(value, 0.0195));
        }
        private double _width = WidthDefault;
        #endregion

        #region Height
        public double Height
        {
            get => _height;
            // Height uses the same lower bound as Width, so a zero or negative height is never
            // stored.
            set => Set(() => Height, ref _height, Math.Max(value, 0.0195));
        }
        private double _height = HeightDefault;
        #endregion

        #region Rotation
        public double Rotation
        {
            get => _rotation;
            // Rotation has no clamp, so any double, negative ones included, is stored as given.
            set => Set(() => Rotation, ref _rotation, value);
        }
        private double _rotation = RotationDefault;
        #endregion

        #region IsCreatingLineElements

        public bool IsCreatingLineElements
        {
            get => _isCreatingLineElements;
            // A plain flag with no clamping. It defaults to false, as set in the static
            // constructor.
            set => Set(() => IsCreatingLineElements, ref _isCreatingLineElements, value);
        }
        private bool _isCreatingLineElements = IsCreatingLineElementsDefault;

        #endregion
    }
}
