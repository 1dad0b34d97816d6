/*
 * Persistable settings for the triangle creation tool: base side length, distances from start and
 * end, and three flags. Each setting has a public default and an AtomicElement that pairs a name
 * string with that default and a version-1 XML reader and builder. Each also has a private field
 * initialised from the default. Properties raise change notifications through Set.
 */
using System;
using System.Reflection;
using Quaneren.Core.Serialization;

namespace Quaneren.Presentation.Pattern.Tools.Creating
{
    [Obfuscation(Exclude = true)]
    public class TriangleCreationToolSettings : EditingToolSettings
    {
        #region Overrides of EditingToolSettings

        /// <summary>
        /// Links these settings to TriangleCreationTool.
        /// </summary>
        public override Type ToolType { get { return typeof (TriangleCreationTool); } }

        #endregion

        /// <summary>
        /// Empty constructor; every field takes its value from its initialiser.
        /// </summary>
        public TriangleCreationToolSettings()
        {}

        #region Default Values

        /// <summary>
        /// Lengths and distances default to 0.0.
        /// </summary>
        public static readonly double BaseSideLengthDefault = 0.0;
        /// <summary>
        /// The name string matches the private field declared below. Version 1 reads the value as a
        /// double and writes it unchanged.
        /// </summary>
        public static readonly AtomicElement<double> BaseSideLengthElement = new AtomicElement<double>(
            "_baseSideLength",
            BaseSideLengthDefault,
            new AtomicVersion<double>(1,
                TriangleCreationToolSettingsXml.Constants.V0001.BaseSideLength,
                AtomicReader.ReadAsDouble,
                AtomicBuilder.BuildAsIs));

        public static readonly double DistanceFromStartDefault = 0.0;
        public static readonly AtomicElement<double> DistanceFromStartElement = new AtomicElement<double>(
            "_distanceFromStart",
            DistanceFromStartDefault,
            new AtomicVersion<double>(1,
                TriangleCreationToolSettingsXml.Constants.V0001.DistanceFromStart,
                AtomicReader.ReadAsDouble,
                AtomicBuilder.BuildAsIs));

        public static readonly double DistanceFromEndDefault = 0.0;
        public static readonly AtomicElement<double> DistanceFromEndElement = new AtomicElement<double>(
            "_distanceFromEnd",
            DistanceFromEndDefault,
            new AtomicVersion<double>(1,
                TriangleCreationToolSettingsXml.Constants.V0001.DistanceFromEnd,
                AtomicReader.ReadAsDouble,
                AtomicBuilder.BuildAsIs));

        /// <summary>
        /// The base side is included unless changed.
        /// </summary>
        public static readonly bool IsIncludingBaseSideDefault = true;
        /// <summary>
        /// Booleans are read with ReadAsBoolean and written unchanged, like the doubles.
        /// </summary>
        public static readonly AtomicElement<bool> IsBaseSideIncludedElement = new AtomicElement<bool>(
            "_isBaseSideIncluded",
            IsIncludingBaseSideDefault,
            new AtomicVersion<bool>(1,
                TriangleCreationToolSettingsXml.Constants.V0001.IsBaseSideIncluded,
                AtomicReader.ReadAsBoolean,
                AtomicBuilder.BuildAsIs));

        /// <summary>
        /// Line elements are off by default.
        /// </summary>
        public static readonly bool IsCreatingLineElementsDefault = false;
        public static readonly AtomicElement<bool> IsCreatingLineElementsElement = new AtomicElement<bool>(
            "_isCreatingLineElements",
            IsCreatingLineElementsDefault,
            new AtomicVersion<bool>(1,
                TriangleCreationToolSettingsXml.Constants.V0001.IsCreatingLineElements,
                AtomicReader.ReadAsBoolean,
                AtomicBuilder.BuildAsIs));

        /// <summary>
        /// Changing the selection to reference is on by default.
        /// </summary>
        public static readonly bool IsChangingSelectedToReferenceDefault = true;
        public static readonly AtomicElement<bool> IsChangingSelectedToReferenceElement = new AtomicElement<bool>(
            "_isChangingSelectedToReference",
            IsChangingSelectedToReferenceDefault,
            new AtomicVersion<bool>(1,
                TriangleCreationToolSettingsXml.Constants.V0001.IsChangingSelectedToReference,
                AtomicReader.ReadAsBoolean,
                AtomicBuilder.BuildAsIs));

        #endregion

        /// <summary>
        /// Fields start at the defaults above, so a fresh instance matches the AtomicElement
        /// defaults.
        /// </summary>
        private double _baseSideLength = BaseSideLengthDefault;
        private double _distanceFromStart = DistanceFromStartDefault;
        private double _distanceFromEnd = DistanceFromEndDefault;
        private bool _isBaseSideIncluded = IsIncludingBaseSideDefault;
        private bool _isCreatingLineElements = IsCreatingLineElementsDefault;
        private bool _isChangingSelectedToReference = IsChangingSelectedToReferenceDefault;

        /// <summary>
        /// All six properties store through Set, passing the property expression so the matching
        /// change notification is raised.
        /// </summary>
        public double BaseSideLength
        {
            get { return _baseSideLength; }
            set { Set(() => BaseSideLength, ref _baseSideLength, value); }
        }

        public double DistanceFromStart
        {
            get { return _distanceFromStart; }
            set { Set(() => DistanceFromStart, ref _distanceFromStart, value); }
        }

        public double DistanceFromEnd
        {
            get { return _distanceFromEnd; }
            set { Set(() => DistanceFromEnd, ref _distanceFromEnd, value); }
        }

        public bool IsBaseSideIncluded
        {
            get { return _isBaseSideIncluded; }
            set { Set(() => IsBaseSideIncluded, ref _isBaseSideIncluded, value); }
        }

        public bool IsCreatingLineElements
        {
            get { return _isCreatingLineElements; }
            set { Set(() => IsCreatingLineElements, ref _isCreatingLineElements, value); }
        }

        public bool IsChangingSelectedToReference
        {
            get { return _isChangingSelectedToReference; }
            set { Set(() => IsChangingSelectedToReference, ref _isChangingSelectedToReference, value); }
        }
    }
}
