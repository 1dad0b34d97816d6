/*
 * Holds the poly creation tool's three options: the coordinate mode, whether line elements are
 * created, and whether creation stops once an element closes. Each option follows one pattern. It
 * has a static default and a static AtomicElement that ties the private field's name to a version
 * 1 stored name, with a reader and a builder. It also has a backing field seeded from that default
 * and a property whose setter passes through the base class's Set. A fresh instance therefore
 * reads Absolute, false and true.
 */
using Quaneren.Core.Serialization;
using System;
using System.Linq.Expressions;
using System.Reflection;

namespace Quaneren.Presentation.Pattern.Tools.Creating
{
    [Obfuscation(Exclude = true)]
    public class PolyCreationToolSettings : EditingToolSettings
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
                    name: PolyCreationToolSettingsXml.Constants.V0001.CoordinateMode,
                    valueConverter: AtomicReader.ReadAsEnum<CoordinateMode>,
                    AtomicBuilder.BuildAsIs<CoordinateMode>));

        /// <summary>
        /// Line elements are off unless set, whereas ending on a closed element defaults to on.
        /// </summary>
        public static readonly bool IsCreatingLineElementsDefault = false;

        /// <summary>
        /// This option is read with ReadAsBoolean and built as is, and its stored name comes from
        /// the V0001 constants that match version 1.
        /// </summary>
        public static readonly AtomicElement<bool> IsCreatingLineElementsElement =
            new AtomicElement<bool>(
                fieldName: "_isCreatingLineElements",
                defaultValue: IsCreatingLineElementsDefault,
                new AtomicVersion<bool>(
                    version: 1,
                    name: PolyCreationToolSettingsXml.Constants.V0001.IsCreatingLineElements,
                    valueConverter: AtomicReader.ReadAsBoolean,
                    AtomicBuilder.BuildAsIs<bool>));

        public static readonly bool IsEndingCreationOnClosedElementDefault = true;

        public static readonly AtomicElement<bool> IsEndingCreationOnClosedElementElement =
            new AtomicElement<bool>(
                fieldName: "_isEndingCreationOnClosedElement",
                defaultValue: IsEndingCreationOnClosedElementDefault,
                new AtomicVersion<bool>(
                    version: 1,
                    name: PolyCreationToolSettingsXml.Constants.V0001.IsEndingCreationOnClosedElement,
                    valueConverter: AtomicReader.ReadAsBoolean,
                    AtomicBuilder.BuildAsIs<bool>));

        /// <summary>
        /// Each backing field here is seeded from its static default, the same value its element
        /// declares as defaultValue.
        /// </summary>
        private CoordinateMode _coordinateMode = CoordinateModeDefault;

        private bool _isCreatingLineElements = IsCreatingLineElementsDefault;

        private bool _isEndingCreationOnClosedElement = IsEndingCreationOnClosedElementDefault;

        public override Type ToolType
        {
            get { return typeof(PolyCreationTool); }
        }

        public CoordinateMode CoordinateMode
        {
            get { return _coordinateMode; }
            set
            {
                Set(() => CoordinateMode, ref _coordinateMode, value);
            }
        }

        /// <summary>
        /// Backed by _isCreatingLineElements, the field named in IsCreatingLineElementsElement, so
        /// that string follows any rename of the field.
        /// </summary>
        public bool IsCreatingLineElements
        {
            get { return _isCreatingLineElements; }
            set
            {
                Set(() => IsCreatingLineElements, ref _isCreatingLineElements, value);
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
