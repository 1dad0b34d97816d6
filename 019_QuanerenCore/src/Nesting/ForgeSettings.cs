using System.Xml.Linq;
using System.IO.Compression;
using Quaneren.Core.Serialization;
using static Quaneren.Core.Nesting.ForgeSettingsXml.Constants;
using static Quaneren.Core.Nesting.ForgeSettingsXml;

namespace Quaneren.Core.Nesting
{
    /// <summary>
    /// The Forge auto-nesting options kept with a project and in the application settings.
    /// </summary>
    public class ForgeSettings : GalaSoft.MvvmLight.ObservableObject
    {
        /// <summary>
        /// Name of the settings entry inside the project archive; reading and writing both use it.
        /// </summary>
        private const string ArchiveEntryName = "autonest_forge.settings";

        public static readonly bool EnablePlacementGroupsDefault = false;

        /// <summary>
        /// Each setting is stored as an element named after its backing field.
        /// </summary>
        public static readonly AtomicElement<bool> EnablePlacementGroupsElement = new AtomicElement<bool>(
            nameof(_enablePlacementGroups),
            EnablePlacementGroupsDefault,
            new AtomicVersion<bool>(1, V0001.EnablePlacementGroups, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs)
        );

        public static readonly bool EnableGroupMixingDefault = false;

        public static readonly AtomicElement<bool> EnableGroupMixingElement = new AtomicElement<bool>(
            nameof(_enableGroupMixing),
            EnableGroupMixingDefault,
            new AtomicVersion<bool>(1, V0001.EnableGroupMixing, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs)
        );

        public static readonly int GroupMixCountDefault = 1;

        public static readonly AtomicElement<int> GroupMixCountElement = new AtomicElement<int>(
            nameof(_groupMixCount),
            GroupMixCountDefault,
            new AtomicVersion<int>(1, V0001.GroupMixCount, AtomicReader.ReadAsInteger, AtomicBuilder.BuildAsIs)
        );

        public static readonly bool AllowVerticalFlipDefault = false;

        public static readonly AtomicElement<bool> AllowVerticalFlipElement = new AtomicElement<bool>(
            nameof(_allowVerticalFlip),
            AllowVerticalFlipDefault,
            new AtomicVersion<bool>(1, V0001.AllowVerticalFlip, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs)
        );

        public static readonly bool EnableMultiPlyNestingDefault = false;

        public static readonly AtomicElement<bool> EnableMultiPlyNestingElement = new AtomicElement<bool>(
            nameof(_enableMultiPlyNesting),
            EnableMultiPlyNestingDefault,
            new AtomicVersion<bool>(1, V0001.EnableMultiPlyNesting, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs)
        );

        public static readonly MultiPlyNestingOption MultiPlyNestingTypeDefault = MultiPlyNestingOption.Maximum;

        public static readonly AtomicElement<MultiPlyNestingOption> MultiPlyNestingTypeElement = new AtomicElement<MultiPlyNestingOption>(
            nameof(_multiPlyNestingType),
            MultiPlyNestingTypeDefault,
            new AtomicVersion<MultiPlyNestingOption>(1, V0001.MultiPlyNestingType, AtomicReader.ReadAsEnum<MultiPlyNestingOption>, AtomicBuilder.BuildAsIs)
        );

        public static readonly int MaximumPliesDefault = 1;

        public static readonly AtomicElement<int> MaximumPliesElement = new AtomicElement<int>(
            nameof(_maximumPlies),
            MaximumPliesDefault,
            new AtomicVersion<int>(1, V0001.MaximumPlies, AtomicReader.ReadAsInteger, AtomicBuilder.BuildAsIs)
        );

        /// <summary>
        /// 0 leaves the width of a multi-ply nest to the material.
        /// </summary>
        public static readonly double MultiPlyNestWidthDefault = 0;

        public static readonly AtomicElement<double> MultiPlyNestWidthElement = new AtomicElement<double>(
            nameof(_multiPlyNestWidth),
            MultiPlyNestWidthDefault,
            new AtomicVersion<double>(1, V0001.MultiPlyNestWidth, AtomicReader.ReadAsDouble, AtomicBuilder.BuildAsIs)
        );

        public static readonly bool ShowMultiPlyConfirmationDefault = true;

        public static readonly AtomicElement<bool> ShowMultiPlyConfirmationElement = new AtomicElement<bool>(
            nameof(_showMultiPlyConfirmation),
            ShowMultiPlyConfirmationDefault,
            new AtomicVersion<bool>(1, V0001.ShowMultiPlyConfirmation, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs)
        );

        public static readonly bool ShowMultiPlyCompletionDefault = true;

        public static readonly AtomicElement<bool> ShowMultiPlyCompletionElement = new AtomicElement<bool>(
            nameof(_showMultiPlyCompletion),
            ShowMultiPlyCompletionDefault,
            new AtomicVersion<bool>(1, V0001.ShowMultiPlyCompletion, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs)
        );

        private bool _enablePlacementGroups = EnablePlacementGroupsDefault;
        private bool _enableGroupMixing = EnableGroupMixingDefault;
        private int _groupMixCount = GroupMixCountDefault;
        private bool _allowVerticalFlip = AllowVerticalFlipDefault;
        private bool _enableMultiPlyNesting = EnableMultiPlyNestingDefault;
        private MultiPlyNestingOption _multiPlyNestingType = MultiPlyNestingTypeDefault;
        private int _maximumPlies = MaximumPliesDefault;
        private double _multiPlyNestWidth = MultiPlyNestWidthDefault;
        private bool _showMultiPlyConfirmation = ShowMultiPlyConfirmationDefault;
        private bool _showMultiPlyCompletion = ShowMultiPlyCompletionDefault;

        public ForgeSettings()
        {
        }

        /// <summary>
        /// MultiPlyNestWidth, ShowMultiPlyConfirmation and ShowMultiPlyCompletion keep their
        /// defaults. The fields are set directly, so no change notifications are raised.
        /// </summary>
        public ForgeSettings(bool enablePlacementGroups, bool enableGroupMixing, int groupMixCount, bool allowVerticalFlip,
            bool enableMultiPlyNesting, int maximumPlies, MultiPlyNestingOption multiPlyNestingType)
        {
            _enablePlacementGroups = enablePlacementGroups;
            _enableGroupMixing = enableGroupMixing;
            _groupMixCount = groupMixCount;
            _allowVerticalFlip = allowVerticalFlip;
            _enableMultiPlyNesting = enableMultiPlyNesting;
            _maximumPlies = maximumPlies;
            _multiPlyNestingType = multiPlyNestingType;
        }

        /// <summary>
        /// Returns null when the archive has no settings entry, or when the document has no root or
        /// no version attribute.
        /// </summary>
        public static ForgeSettings ReadFromArchive(ZipArchive archive)
        {
            var entry = archive.GetEntry(ArchiveEntryName);
            if (entry == null)
            {
                return null;
            }

            using (var stream = entry.Open())
            {
                // The error record is shared by the version read and BuildObject; it is not
                // returned to the caller.
                var atomicErrorRecord = new AtomicErrorRecord();
                // Malformed XML makes Load throw, and that exception is not caught here.
                var xDocument = XDocument.Load(stream);
                var versionAttribute = xDocument.Root?.Attribute(Version);
                if (versionAttribute == null)
                {
                    return null;
                }

                var version = AtomicReader.ReadAsInteger(versionAttribute.Value, () => CurrentVersion, atomicErrorRecord);

                // The factory starts from the parameterless constructor, with every field at its
                // default.
                return ObjectBuilder.BuildObject(xDocument.Root, version, () => new ForgeSettings(), atomicErrorRecord);
            }
        }

        /// <summary>
        /// With deleteExistingSettings the old entry is removed first; a null settings object writes
        /// nothing. Always returns true.
        /// </summary>
        public static bool WriteToArchive(ZipArchive archive, ForgeSettings settings, bool deleteExistingSettings)
        {
            if (deleteExistingSettings)
            {
                // ZipArchive.CreateEntry does not replace an entry of the same name. Delete needs
                // the archive open in Update mode.
                archive.GetEntry(ArchiveEntryName)?.Delete();
            }

            if (settings != null)
            {
                using (var stream = archive.CreateEntry(ArchiveEntryName).Open())
                {
                    // Settings are always written in CurrentVersion under the Root element.
                    var xDocument = new XDocument(ElementBuilder.BuildElement(Root, settings, CurrentVersion));
                    xDocument.Save(stream);
                }
            }

            return true;
        }

        public bool EnablePlacementGroups
        {
            get => _enablePlacementGroups;
            // ObservableObject.Set raises PropertyChanged only when the value actually changes.
            set => Set(() => EnablePlacementGroups, ref _enablePlacementGroups, value);
        }

        public bool EnableGroupMixing
        {
            get => _enableGroupMixing;
            set => Set(() => EnableGroupMixing, ref _enableGroupMixing, value);
        }

        public int GroupMixCount
        {
            get => _groupMixCount;
            set => Set(() => GroupMixCount, ref _groupMixCount, value);
        }

        public bool AllowVerticalFlip
        {
            get => _allowVerticalFlip;
            set => Set(() => AllowVerticalFlip, ref _allowVerticalFlip, value);
        }

        public bool EnableMultiPlyNesting
        {
            get => _enableMultiPlyNesting;
            set => Set(() => EnableMultiPlyNesting, ref _enableMultiPlyNesting, value);
        }

        public MultiPlyNestingOption MultiPlyNestingType
        {
            get => _multiPlyNestingType;
            set => Set(() => MultiPlyNestingType, ref _multiPlyNestingType, value);
        }

        public int MaximumPlies
        {
            get => _maximumPlies;
            set => Set(() => MaximumPlies, ref _maximumPlies, value);
        }

        public double MultiPlyNestWidth
        {
            get => _multiPlyNestWidth;
            set => Set(() => MultiPlyNestWidth, ref _multiPlyNestWidth, value);
        }

        public bool ShowMultiPlyConfirmation
        {
            get => _showMultiPlyConfirmation;
            set => Set(() => ShowMultiPlyConfirmation, ref _showMultiPlyConfirmation, value);
        }

        public bool ShowMultiPlyCompletion
        {
            get => _showMultiPlyCompletion;
            set => Set(() => ShowMultiPlyCompletion, ref _showMultiPlyCompletion, value);
        }
    }
}
