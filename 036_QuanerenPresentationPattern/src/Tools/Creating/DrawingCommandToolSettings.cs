/*
 * Defines settings for two creation tools, each naming through ToolType the tool class it
 * configures. The spline settings add two properties built on one pattern: a public static
 * default, a static AtomicElement that says how version 1 reads the stored value and builds it
 * back, a property whose setter goes through the inherited Set, and a private field that starts at
 * the default. The circle settings add nothing beyond the base class.
 */
using System;
using System.Reflection;

using Quaneren.Core.Serialization;

namespace Quaneren.Presentation.Pattern.Tools.Creating
{

    #region Creation

    [Obfuscation(Exclude = true)]
    public class CircleCreationToolSettings : EditingToolSettings
    {
        /// <summary>
        /// Ties these settings to the circle tool type and adds no state.
        /// </summary>
        public override Type ToolType => typeof(CircleCreationTool);
    }

    [Obfuscation(Exclude = true)]
    public class SplineCreationToolSettings : EditingToolSettings
    {
        public override Type ToolType => typeof(SplineCreationTool);

        #region CoordinateMode (Property)

        /// <summary>
        /// Used both as the field's starting value and as the default handed to the element below.
        /// </summary>
        public static readonly CoordinateMode         CoordinateModeDefault    = CoordinateMode.Absolute;
        /// <summary>
        /// The key repeats the backing field's name as literal text, so renaming the field leaves
        /// it unchanged. Version 1 reads the value as an enum and builds it back unchanged.
        /// </summary>
        public static readonly AtomicElement<CoordinateMode> CoordinateModeElement =
                                                        new AtomicElement<CoordinateMode>("_coordinateMode",
                                                            CoordinateModeDefault,
                                                            new[]
                                                            {
                                                                new AtomicVersion<CoordinateMode>(
                                                                                           version: 1,
                                                                                           name: SplineCreationToolSettingsXml.Constants.V0001.CoordinateMode,
                                                                                           valueConverter: AtomicReader.ReadAsEnum<CoordinateMode>,
                                                                                           objectConverter: AtomicBuilder.BuildAsIs<CoordinateMode>)
                                                            });
        public CoordinateMode CoordinateMode
        {
            get => _coordinateMode;
            // The inherited Set gets the property as an expression and the field by reference.
            set => Set(() => CoordinateMode, ref _coordinateMode, value);
        }

        private CoordinateMode _coordinateMode = CoordinateModeDefault;

        #endregion

        #region IsEndingCreationOnClosedElement (Property)

        /// <summary>
        /// True, both for new instances and as the element's default.
        /// </summary>
        public static readonly bool         IsEndingCreationOnClosedElementDefault    = true;
        /// <summary>
        /// Same layout as the coordinate mode element, but version 1 reads the value with the
        /// boolean reader.
        /// </summary>
        public static readonly AtomicElement<bool> IsEndingCreationOnClosedElementElement =
                                                        new AtomicElement<bool>("_isEndingCreationOnClosedElement",
                                                            IsEndingCreationOnClosedElementDefault,
                                                            new[]
                                                            {
                                                                new AtomicVersion<bool>(
                                                                                           version: 1,
                                                                                           name: SplineCreationToolSettingsXml.Constants.V0001.IsEndingCreationOnClosedElement,
                                                                                           valueConverter: AtomicReader.ReadAsBoolean,
                                                                                           objectConverter: AtomicBuilder.BuildAsIs<bool>)
                                                            });
        public bool IsEndingCreationOnClosedElement
        {
            get => _isEndingCreationOnClosedElement;
            set => Set(() => IsEndingCreationOnClosedElement, ref _isEndingCreationOnClosedElement, value);
        }

        private bool _isEndingCreationOnClosedElement = IsEndingCreationOnClosedElementDefault;

        #endregion
    }

    #endregion
}
