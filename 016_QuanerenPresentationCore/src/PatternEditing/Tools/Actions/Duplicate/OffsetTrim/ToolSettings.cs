/*
 * Holds the persisted settings of the offset-trim duplicate tool: a list of offset presets, a
 * selected offset, an extend-trim flag and two update flags. Each persisted value has a backing
 * field, a static default, and a static AtomicElement that pairs the field name with that default
 * and a version-1 XML reader and writer. The scalar properties notify listeners through Set. The
 * preset list is read and written by OffsetPresetXmlReader and OffsetPresetXmlBuilder. Its
 * defaults also feed the reset command in OffsetPresetContext.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quaneren.Core.Serialization;
using Quaneren.Presentation.Core.PatternEditing.Tools.Actions.Duplicate.OffsetTrim.Offsets;
using Quaneren.Presentation.Core.Properties;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Actions.Duplicate.OffsetTrim
{
    [System.Reflection.Obfuscation(Exclude = true)]
    public class ToolSettings : ToolSettingsBase
    {
        /// <summary>
        /// Starts as the five default presets; each ToolSettings instance gets its own preset
        /// objects, because the default sequence builds new ones every time it is enumerated.
        /// </summary>
        private List<OffsetPreset> _offsets = new List<OffsetPreset>(OffsetPresetsDefault);
        private int _selectedOffset = SelectedOffsetDefault;
        private bool _selectedOffsetUpdate = SelectedOffsetUpdateDefault;
        private bool _extendTrim = ExtendTrimDefault;
        private bool _extendTrimUpdate = ExtendTrimUpdateDefault;

        public ToolSettings() { }

        public override string Title { get { return Quaneren.Presentation.Core.Properties.Resources.CopyOffsetLabel; } }

        /// <summary>
        /// Links these settings to the Tool type; the title and category come from localized
        /// resources.
        /// </summary>
        public override Type ToolType { get { return typeof(Tool); } }
        public override string Category { get { return Quaneren.Presentation.Core.Properties.Resources.Actions; } }

        /// <summary>
        /// An iterator, so each enumeration yields five new presets with offsets 0.25, 0.50, 0.75,
        /// 1.0 and 1.25, all in ColorDefault, named with suffixes 1 to 5.
        /// </summary>
        public static IEnumerable<OffsetPreset> OffsetPresetsDefault
        {
            get
            {
                yield return new OffsetPreset(Quaneren.Presentation.Core.Properties.Resources.Offset + " 1", OffsetPreset.ColorDefault, 0.25);
                yield return new OffsetPreset(Quaneren.Presentation.Core.Properties.Resources.Offset + " 2", OffsetPreset.ColorDefault, 0.50);
                yield return new OffsetPreset(Quaneren.Presentation.Core.Properties.Resources.Offset + " 3", OffsetPreset.ColorDefault, 0.75);
                yield return new OffsetPreset(Quaneren.Presentation.Core.Properties.Resources.Offset + " 4", OffsetPreset.ColorDefault, 1.0);
                yield return new OffsetPreset(Quaneren.Presentation.Core.Properties.Resources.Offset + " 5", OffsetPreset.ColorDefault, 1.25);
            }
        }

        /// <summary>
        /// The default is a function rather than a value, so each call produces a new list of new
        /// presets instead of one shared list.
        /// </summary>
        public static readonly AtomicElement<List<OffsetPreset>> OffsetsElement = new AtomicElement<List<OffsetPreset>>
        (
            "_offsets",
            () => OffsetPresetsDefault.ToList(),
            new[]
            {
                new AtomicVersion<List<OffsetPreset>>
                (
                    1,
                    ToolSettingsXmlConstants.V0001.Offsets,
                    OffsetPresetXmlReader.BuildList,
                    OffsetPresetXmlBuilder.BuildList
                )
            }
        );

        public List<OffsetPreset> Offsets
        {
            get { return _offsets; }
            // Copies the given sequence into a new list, so later changes to the caller's
            // collection don't reach it; it raises no change notification, unlike the Set-based
            // properties, and a null value makes ToList throw ArgumentNullException.
            set { _offsets = value.ToList(); }
        }


        public static readonly int SelectedOffsetDefault = 0;

        public static readonly AtomicElement<int> SelectedOffsetElement = new AtomicElement<int>
        (
               "_selectedOffset",
               SelectedOffsetDefault,
               new[]
                {
                    new AtomicVersion<int>
                    (
                        1,
                        ToolSettingsXmlConstants.V0001.SelectedOffset,
                        AtomicReader.ReadAsInteger,
                        AtomicBuilder.BuildAsIs
                    )
                }
        );

        /// <summary>
        /// Nothing here checks SelectedOffset against the length of Offsets; it starts at 0.
        /// </summary>
        public int SelectedOffset
        {
            get { return _selectedOffset; }
            set { Set(() => SelectedOffset, ref _selectedOffset, value); }
        }

        /// <summary>
        /// SelectedOffsetUpdate and ExtendTrimUpdate default to true and ExtendTrim to false;
        /// version 1 reads and writes each of them as a boolean.
        /// </summary>
        public static readonly bool SelectedOffsetUpdateDefault = true;

        public static readonly AtomicElement<bool> SelectedOffsetUpdateElement = new AtomicElement<bool>
        (
               "_selectedOffsetUpdate",
               SelectedOffsetUpdateDefault,
               new[]
                {
                    new AtomicVersion<bool>
                    (
                        1,
                        ToolSettingsXmlConstants.V0001.SelectedOffsetUpdate,
                        AtomicReader.ReadAsBoolean,
                        AtomicBuilder.BuildAsIs
                    )
                }
        );

        public bool SelectedOffsetUpdate
        {
            get { return _selectedOffsetUpdate; }
            set { Set(() => SelectedOffsetUpdate, ref _selectedOffsetUpdate, value); }
        }


        public static readonly bool ExtendTrimDefault = false;

        public static readonly AtomicElement<bool> ExtendTrimElement = new AtomicElement<bool>
        (
               "_extendTrim",
               ExtendTrimDefault,
               new[]
                {
                    new AtomicVersion<bool>
                    (
                        1,
                        ToolSettingsXmlConstants.V0001.ExtendTrim,
                        AtomicReader.ReadAsBoolean,
                        AtomicBuilder.BuildAsIs
                    )
                }
        );

        public bool ExtendTrim
        {
            get { return _extendTrim; }
            set { Set(() => ExtendTrim, ref _extendTrim, value); }
        }


        public static readonly bool ExtendTrimUpdateDefault = true;

        public static readonly AtomicElement<bool> ExtendTrimUpdateElement = new AtomicElement<bool>
        (
               "_extendTrimUpdate",
               ExtendTrimUpdateDefault,
               new[]
                {
                    new AtomicVersion<bool>
                    (
                        1,
                        ToolSettingsXmlConstants.V0001.ExtendTrimUpdate,
                        AtomicReader.ReadAsBoolean,
                        AtomicBuilder.BuildAsIs
                    )
                }
        );

        public bool ExtendTrimUpdate
        {
            get { return _extendTrimUpdate; }
            set { Set(() => ExtendTrimUpdate, ref _extendTrimUpdate, value); }
        }

    }
}
