/*
 * Holds the selector tool's persisted options, element list enabled and unsearchable entity types
 * disabled, both defaulting to true. Each option pairs a backing field with a static AtomicElement
 * that ties that field's name and default to a version 1 XML name and to boolean read and write
 * functions.
 */
namespace Quaneren.Presentation.Core.PatternEditing.Tools.Selectors
{
    using System;
    using Quaneren.Core.Serialization;
    using Quaneren.Presentation.Core.Data;

    [System.Reflection.Obfuscation]
    public class SelectorSettings : ToolSettingsBase
    {
        private bool _enableElementList = EnableElementListDefault;
        public static bool EnableElementListDefault = true;
        /// <summary>
        /// Names the backing field, so renaming _enableElementList must change this string too.
        /// </summary>
        public static readonly AtomicElement<bool> EnableElementListElement =
            new AtomicElement<bool>("_enableElementList", EnableElementListDefault,
                new AtomicVersion<bool>(1, SelectorSettingsXmlConstants.V0001.EnableElementList, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs));

        private bool _disableUnsearchableEntityTypes = DisableUnsearchableEntityTypesDefault;
        public static readonly bool DisableUnsearchableEntityTypesDefault = true;

        #region Element: DisableUnsearchableEntityTypes

        /// <summary>
        /// Version 1 is the only version declared for this option.
        /// </summary>
        public static readonly
            AtomicElement<bool> DisableUnsearchableEntityTypesElement =
                new AtomicElement<bool>("_disableUnsearchableEntityTypes", DisableUnsearchableEntityTypesDefault,
                    new AtomicVersion<bool>(1, SelectorSettingsXmlConstants.V0001.DisableUnsearchableEntityTypes,
                        AtomicReader.ReadAsBoolean,
                        AtomicBuilder.BuildAsIs));

        #endregion //Element: DisableUnsearchableEntityTypes
        
        #region Properties

        public override string Title =>
             Quaneren.Presentation.Core.Properties.Resources.SelectorTool;

        /// <summary>
        /// Links these settings to the Selector tool type.
        /// </summary>
        public override Type ToolType => typeof (Selector);

        public override string Category => Quaneren.Presentation.Core.Properties.Resources.Select;

        public bool EnableElementList
        {
            get { return this._enableElementList; }
            set { Set(() => EnableElementList, ref this._enableElementList, value); }
        }

        public event EventHandler DisableUnsearchableEntityTypesChanged;
        /// <summary>
        /// The change event fires on every set, even when the value is unchanged.
        /// </summary>
        public bool DisableUnsearchableEntityTypes
        {
            get { return this._disableUnsearchableEntityTypes; }
            set
            {
                Set(() => DisableUnsearchableEntityTypes, ref this._disableUnsearchableEntityTypes, value);
                // Raised after Set has stored the value, so handlers read the new state.
                this.DisableUnsearchableEntityTypesChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        #endregion //Properties
    }
}
