/*
 * Holds the nesting and copy-tool settings, each described for serialization by one static
 * AtomicElement. The static constructor assigns each default and then builds its descriptor, which
 * pairs the backing field name with a version-1 XML element name and two converters. Instance
 * fields start from those defaults, and every setter goes through the base class Set helper. Two
 * settings are child objects, one for offset copying and one for grid copying. The settings source
 * set here is handed down to both, and GetChildSettings returns either child by its exact type.
 */
using System.Linq.Expressions;
using Quaneren.Core;
using Quaneren.Core.Nesting;
using Quaneren.Core.Serialization;
using Quaneren.Presentation.Core.Data;

namespace Quaneren.PatternSmith.ProjectEditing.Nesting
{
    public class NestSettings : SettingsBase, INestSettings, INestDefaults
    {
        #region Construction and initialization

        /// <summary>
        /// The static constructor runs before any instance is created, so every instance field
        /// initializer below reads defaults that are already assigned.
        /// </summary>
        static NestSettings()
        {
            // The two child settings are stored as whole objects. The XML ObjectBuilder and
            // ElementBuilder of their own types convert them, instead of the AtomicReader and
            // AtomicBuilder pair used for the single values further down.
            CopyDuplicateDeltaSettingsElement = new AtomicElement<CopyDuplicateDeltaSettings>
                (
                    fieldName: "_copyDuplicateDeltaSettings",
                    defaultValue: CopyDuplicateDeltaSettingsDefault,
                    new AtomicVersion<CopyDuplicateDeltaSettings>
                    (
                        version: 1,
                        name: NestSettingsXml.Constants.V0001.CopyDuplicateDeltaSettings,
                        elementConverter: CopyDuplicateDeltaSettingsXml.ObjectBuilder.BuildObject,
                        objectConverter: CopyDuplicateDeltaSettingsXml.ElementBuilder.BuildElement
                    )
                );

            // This follows the same pattern for the grid-copy child. Its descriptor receives its
            // own fresh instance from the Default property.
            CopyArraySettingsElement = new AtomicElement<CopyArraySettings>
                (
                    fieldName: "_copyArraySettings",
                    defaultValue: CopyArraySettingsDefault,
                    new AtomicVersion<CopyArraySettings>
                    (
                        version: 1,
                        name: NestSettingsXml.Constants.V0001.CopyArraySettings,
                        elementConverter: CopyArraySettingsXml.ObjectBuilder.BuildObject,
                        objectConverter: CopyArraySettingsXml.ElementBuilder.BuildElement
                    )
                );

            // Each default is assigned before its descriptor is built because the descriptor
            // receives a copy of the double at construction. With the two lines swapped, the
            // descriptor would get 0 instead of 140.
            NestingLengthDefault = 140;
            NestingLengthElement = new AtomicElement<double>
                (
                    fieldName: "_nestingLength",
                    defaultValue: NestingLengthDefault,
                    new AtomicVersion<double>
                    (
                        version: 1,
                        name: NestSettingsXml.Constants.V0001.NestingLength,
                        valueConverter: AtomicReader.ReadAsDouble,
                        objectConverter: AtomicBuilder.BuildAsIs
                    )
                );

            // Both nested-line flags default to true and use the boolean reader; only their field
            // and element names differ.
            ShowHorizontalNestedLineDefault = true;
            ShowHorizontalNestedLineElement = new AtomicElement<bool>
                (
                    fieldName: "_showHorizontalNestedLine",
                    defaultValue: ShowHorizontalNestedLineDefault,
                    new AtomicVersion<bool>
                    (
                        version: 1,
                        name: NestSettingsXml.Constants.V0001.ShowHorizontalNestedLine,
                        valueConverter: AtomicReader.ReadAsBoolean,
                        objectConverter: AtomicBuilder.BuildAsIs
                    )
                );

            ShowVerticalNestedLineDefault = true;
            ShowVerticalNestedLineElement = new AtomicElement<bool>
                (
                    fieldName: "_showVerticalNestedLine",
                    defaultValue: ShowVerticalNestedLineDefault,
                    new AtomicVersion<bool>
                    (
                        version: 1,
                        name: NestSettingsXml.Constants.V0001.ShowVerticalNestedLine,
                        valueConverter: AtomicReader.ReadAsBoolean,
                        objectConverter: AtomicBuilder.BuildAsIs
                    )
                );

            // The default target bite size is 20.0. It uses the same double reader and as-is
            // builder as NestingLength.
            DefaultTargetBiteSizeDefault = 20.0d;
            DefaultTargetBiteSizeElement = new AtomicElement<double>
                (
                    fieldName: "_defaultTargetBiteSize",
                    defaultValue: DefaultTargetBiteSizeDefault,
                    new AtomicVersion<double>
                    (
                        version: 1,
                        name: NestSettingsXml.Constants.V0001.DefaultTargetBiteSize,
                        valueConverter: AtomicReader.ReadAsDouble,
                        objectConverter: AtomicBuilder.BuildAsIs
                    )
                );

            // This default is also 140.0, the same number as NestingLengthDefault, but the fields
            // and descriptors are separate. Changing one default leaves the other at 140.
            ConveyorNestLengthOverrideDefault = 140.0d;
            ConveyorNestLengthOverrideElement = new AtomicElement<double>
                (
                    fieldName: "_conveyorNestLengthOverride",
                    defaultValue: ConveyorNestLengthOverrideDefault,
                    new AtomicVersion<double>
                    (
                        version: 1,
                        name: NestSettingsXml.Constants.V0001.ConveyorNestLengthOverride,
                        valueConverter: AtomicReader.ReadAsDouble,
                        objectConverter: AtomicBuilder.BuildAsIs
                    )
                );

            // EnableSpecialPlacement defaults to true and uses the same boolean converters as the
            // nested-line flags.
            EnableSpecialPlacementDefault = true;
            EnableSpecialPlacementElement = new AtomicElement<bool>
                (
                    fieldName: "_enableSpecialPlacement",
                    defaultValue: EnableSpecialPlacementDefault,
                    new AtomicVersion<bool>
                    (
                        version: 1,
                        name: NestSettingsXml.Constants.V0001.EnableSpecialPlacement,
                        valueConverter: AtomicReader.ReadAsBoolean,
                        objectConverter: AtomicBuilder.BuildAsIs
                    )
                );

            // The property of the same name is an enum, so CutCopyRestrictionCondition.Always here
            // resolves to the enum member. Reading uses the generic ReadAsEnum for that type.
            CutCopyRestrictionConditionDefault = CutCopyRestrictionCondition.Always;
            CutCopyRestrictionConditionElement = new AtomicElement<CutCopyRestrictionCondition>
                (
                    fieldName: "_cutCopyRestrictionCondition",
                    defaultValue: CutCopyRestrictionConditionDefault,
                    new AtomicVersion<CutCopyRestrictionCondition>
                    (
                        version: 1,
                        name: NestSettingsXml.Constants.V0001.CutCopyRestrictionCondition,
                        valueConverter: AtomicReader.ReadAsEnum<CutCopyRestrictionCondition>,
                        objectConverter: AtomicBuilder.BuildAsIs
                    )
                );
        }
        #endregion

        #region Settings

        public override IPresentationSettingsSource SettingsSource
        {
            get { return base.SettingsSource; }
            set
            {
                // The base class stores the value first, and then both children are given the same
                // source, so the whole settings tree uses one source. The getter only returns the
                // base value.
                base.SettingsSource = value;
                CopyDuplicateDeltaSettings.SettingsSource = value;
                CopyArraySettings.SettingsSource = value;
            }
        }

        /// <summary>
        /// Matching is on exact runtime type, and the delta child is checked first. Asking for
        /// CopyArraySettings returns the grid-copy child. Asking for a base class, an interface of
        /// either child or any other type returns null, the default of a reference type.
        /// </summary>
        public T GetChildSettings<T>() where T : class
        {
            var type = typeof(T);
            if (CopyDuplicateDeltaSettings.GetType() == type)
                return CopyDuplicateDeltaSettings as T;

            if (CopyArraySettings.GetType() == type)
                return CopyArraySettings as T;

            return default(T);
        }

        public static readonly AtomicElement<CopyDuplicateDeltaSettings> CopyDuplicateDeltaSettingsElement;
        public static CopyDuplicateDeltaSettings CopyDuplicateDeltaSettingsDefault
        {
            // A new instance is returned on every read, so the static descriptor and each
            // NestSettings object get separate child objects instead of sharing one mutable
            // default.
            get { return new CopyDuplicateDeltaSettings(); }
        }
        private CopyDuplicateDeltaSettings _copyDuplicateDeltaSettings = CopyDuplicateDeltaSettingsDefault;
        public CopyDuplicateDeltaSettings CopyDuplicateDeltaSettings
        {
            get { return _copyDuplicateDeltaSettings; }
            // Only the SettingsSource setter hands the source down. A child assigned here later
            // keeps whatever source it already carries.
            set { Set(() => CopyDuplicateDeltaSettings, ref _copyDuplicateDeltaSettings, value); }
        }

        public static readonly AtomicElement<CopyArraySettings> CopyArraySettingsElement;
        public static CopyArraySettings CopyArraySettingsDefault
        {
            // Like the delta default, this builds a fresh CopyArraySettings on each read, so
            // instances never share one grid-copy object.
            get { return new CopyArraySettings(); }
        }
        private CopyArraySettings _copyArraySettings = CopyArraySettingsDefault;
        public CopyArraySettings CopyArraySettings
        {
            get { return _copyArraySettings; }
            set { Set(() => CopyArraySettings, ref _copyArraySettings, value); }
        }

        /// <summary>
        /// This field has no initializer, so its value comes only from the static constructor. The
        /// descriptor and every instance field read that same value.
        /// </summary>
        public static readonly double NestingLengthDefault;
        public static readonly AtomicElement<double> NestingLengthElement;
        private double _nestingLength = NestingLengthDefault;
        public double NestingLength
        {
            get { return _nestingLength; }
            // The backing field is passed by reference, together with an expression naming this
            // property, to the base class Set helper. The other scalar settings below follow the
            // same pattern.
            set { Set(() => NestingLength, ref _nestingLength, value); }
        }

        public static readonly bool ShowHorizontalNestedLineDefault;
        public static readonly AtomicElement<bool> ShowHorizontalNestedLineElement;
        private bool _showHorizontalNestedLine = ShowHorizontalNestedLineDefault;
        public bool ShowHorizontalNestedLine
        {
            get { return _showHorizontalNestedLine; }
            set { Set(() => ShowHorizontalNestedLine, ref _showHorizontalNestedLine, value); }
        }

        public static readonly bool ShowVerticalNestedLineDefault;
        public static readonly AtomicElement<bool> ShowVerticalNestedLineElement;
        private bool _showVerticalNestedLine = ShowVerticalNestedLineDefault;
        public bool ShowVerticalNestedLine
        {
            get { return _showVerticalNestedLine; }
            set { Set(() => ShowVerticalNestedLine, ref _showVerticalNestedLine, value); }
        }

        public static readonly double DefaultTargetBiteSizeDefault;
        public static readonly AtomicElement<double> DefaultTargetBiteSizeElement;
        private double _defaultTargetBiteSize = DefaultTargetBiteSizeDefault;
        public double DefaultTargetBiteSize
        {
            get { return _defaultTargetBiteSize; }
            set { Set(() => DefaultTargetBiteSize, ref _defaultTargetBiteSize, value); }
        }

        public static readonly double ConveyorNestLengthOverrideDefault;
        public static readonly AtomicElement<double> ConveyorNestLengthOverrideElement;
        /// <summary>
        /// Each instance starts from the static default, which is the same number the descriptor
        /// was given as its default.
        /// </summary>
        private double _conveyorNestLengthOverride = ConveyorNestLengthOverrideDefault;
        public double ConveyorNestLengthOverride
        {
            get { return _conveyorNestLengthOverride; }
            set { Set(() => ConveyorNestLengthOverride, ref _conveyorNestLengthOverride, value); }
        }

        public static readonly bool EnableSpecialPlacementDefault;
        public static readonly AtomicElement<bool> EnableSpecialPlacementElement;
        private bool _enableSpecialPlacement = EnableSpecialPlacementDefault;
        public bool EnableSpecialPlacement
        {
            get { return _enableSpecialPlacement; }
            set { Set(() => EnableSpecialPlacement, ref _enableSpecialPlacement, value); }
        }

        public static readonly CutCopyRestrictionCondition CutCopyRestrictionConditionDefault;
        public static readonly AtomicElement<CutCopyRestrictionCondition> CutCopyRestrictionConditionElement;
        /// <summary>
        /// The default is assigned in the static constructor, so new instances start at Always.
        /// </summary>
        private CutCopyRestrictionCondition _cutCopyRestrictionCondition = CutCopyRestrictionConditionDefault;
        public CutCopyRestrictionCondition CutCopyRestrictionCondition
        {
            get { return _cutCopyRestrictionCondition; }
            set { Set(() => CutCopyRestrictionCondition, ref _cutCopyRestrictionCondition, value); }
        }

        #endregion
    }
}
