/*
 * Holds the Bezier creation tool's two options: the coordinate mode, and whether creation ends
 * once an element closes. Each option follows one pattern. It has a static default and a static
 * AtomicElement that ties the private field's name to a version 1 stored name, with a reader and a
 * builder for the value. It also has a property whose setter passes the change to the base class's
 * Set. The backing fields start from the same defaults the elements declare, so a new instance and
 * each element agree on Absolute and true.
 */
using Quaneren.Core.Serialization;
using System;
using System.Reflection;

namespace Quaneren.Presentation.Pattern.Tools.Creating
{
    [Obfuscation(Exclude = true)]
    public class BezierCreationToolSettings : EditingToolSettings
    {
        public static readonly CoordinateMode CoordinateModeDefault = CoordinateMode.Absolute;

        /// <summary>
        /// The fieldName string is the name of the private field _coordinateMode below, so renaming
        /// one means renaming the other.
        /// </summary>
        public static readonly AtomicElement<CoordinateMode> CoordinateModeElement =
            new AtomicElement<CoordinateMode>(
                fieldName: "_coordinateMode",
                defaultValue: CoordinateModeDefault,
                new AtomicVersion<CoordinateMode>(
                    version: 1,
                    name: BezierCreationToolSettingsXml.Constants.V0001.CoordinateMode,
                    valueConverter: AtomicReader.ReadAsEnum<CoordinateMode>,
                    AtomicBuilder.BuildAsIs<CoordinateMode>));

        public static readonly bool IsEndingCreationOnClosedElementDefault = true;

        /// <summary>
        /// This option is read as a Boolean and built unchanged, and its stored name comes from the
        /// V0001 constants that match version 1.
        /// </summary>
        public static readonly AtomicElement<bool> IsEndingCreationOnClosedElementElement =
            new AtomicElement<bool>(
                fieldName: "_isEndingCreationOnClosedElement",
                defaultValue: IsEndingCreationOnClosedElementDefault,
                new AtomicVersion<bool>(
                    version: 1,
                    name: BezierCreationToolSettingsXml.Constants.V0001.IsEndingCreationOnClosedElement,
                    valueConverter: AtomicReader.ReadAsBoolean,
                    AtomicBuilder.BuildAsIs<bool>));


        /// <summary>
        /// Seeded from the static default, so this starting value matches the element's
        /// defaultValue unless one of them is edited on its own.
        /// </summary>
        private CoordinateMode _coordinateMode = CoordinateModeDefault;

        private bool _isEndingCreationOnClosedElement = IsEndingCreationOnClosedElementDefault;

        public override Type ToolType
        {
            get { return typeof(BezierCreationTool); }
        }

        public CoordinateMode CoordinateMode
        {
            get { return _coordinateMode; }
            set
            {
                Set(() => CoordinateMode, ref _coordinateMode, value);
            }
        }

        public bool IsEndingCreationOnClosedElement
        {
            get { return _isEndingCreationOnClosedElement; }
            set
            {
                Set(() => IsEndingCreationOnClosedElement, ref _isEndingCreationOnClosedElement, value);
            }
        }
    }
}
