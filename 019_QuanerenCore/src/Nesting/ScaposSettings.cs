/*
 * Stores the Scapos nesting options and moves them in and out of a ZIP archive as one XML entry
 * named autonest_scapos.settings. Each option has a public default, a private backing field and a
 * static AtomicElement that ties the field's name (via nameof) to that default and to a version-1
 * entry naming its V0001 XML constant, reader and builder. ReadFromArchive loads the entry, reads
 * the root's version attribute and passes both to ObjectBuilder. WriteToArchive does the reverse
 * through ElementBuilder at CurrentVersion. The two editable properties raise MvvmLight change
 * notifications; EnablePlacementGroups is fixed once the object is constructed.
 */
using System.Xml.Linq;
using System;
using System.IO.Compression;
using GalaSoft.MvvmLight;
using Quaneren.Core.Serialization;
using static Quaneren.Core.Nesting.ScaposSettingsXml.Constants;
using static Quaneren.Core.Nesting.ScaposSettingsXml;

namespace Quaneren.Core.Nesting
{
    public class ScaposSettings : ObservableObject
    {
        public static readonly bool EnablePlacementGroupsDefault = false;

        public static readonly AtomicElement<bool> EnablePlacementGroupsElement = new AtomicElement<bool>(
            nameof(_enablePlacementGroups),
            EnablePlacementGroupsDefault,
            new AtomicVersion<bool>(1, V0001.EnablePlacementGroups, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs)
        );

        public static readonly ScaposMarkerCombinationMode MarkerCombinationModeDefault = ScaposMarkerCombinationMode.Mix;

        public static readonly AtomicElement<ScaposMarkerCombinationMode> MarkerCombinationModeElement = new AtomicElement<ScaposMarkerCombinationMode>(
            nameof(_markerCombinationMode),
            MarkerCombinationModeDefault,
            new AtomicVersion<ScaposMarkerCombinationMode>(1, V0001.MarkerCombinationMode, AtomicReader.ReadAsEnum<ScaposMarkerCombinationMode>,
                AtomicBuilder.BuildAsIs)
        );

        public static readonly bool ShowScaposVerticalStripeConfirmationDefault = true;

        public static readonly AtomicElement<bool> ShowScaposVerticalStripeConfirmationElement = new AtomicElement<bool>(
            nameof(_showScaposVerticalStripeConfirmation),
            ShowScaposVerticalStripeConfirmationDefault,
            new AtomicVersion<bool>(1, V0001.ShowScaposVerticalStripeConfirmation, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs)
        );

        /// <summary>
        /// Readonly, so only a constructor can change it; the getter-only property below therefore
        /// never raises PropertyChanged.
        /// </summary>
        private readonly bool _enablePlacementGroups = EnablePlacementGroupsDefault;
        private ScaposMarkerCombinationMode _markerCombinationMode = MarkerCombinationModeDefault;
        private bool _showScaposVerticalStripeConfirmation = ShowScaposVerticalStripeConfirmationDefault;

        /// <summary>
        /// Plain `new ScaposSettings()` binds here rather than to the all-optional constructor,
        /// leaving every field at its default.
        /// </summary>
        public ScaposSettings()
        {
        }

        /// <summary>
        /// ShowScaposVerticalStripeConfirmation is not a parameter, so it keeps its default of
        /// true.
        /// </summary>
        public ScaposSettings(bool enablePlacementGroups = false,
            ScaposMarkerCombinationMode markerCombinationMode = ScaposMarkerCombinationMode.Mix)
        {
            _enablePlacementGroups = enablePlacementGroups;
            _markerCombinationMode = markerCombinationMode;
        }


        public static ScaposSettings ReadFromArchive(ZipArchive archive)
        {
            // A missing entry returns null rather than a default instance, so callers must handle
            // null.
            var entry = archive.GetEntry("autonest_scapos.settings");

            if (null == entry)
            {
                // no scapos settings
                return null;
            }

            using (var stream = entry.Open())
            {
                // The error record exists only inside this method; the messages added to it are
                // not returned, so callers see just null on a structural failure.
                var atomicErrorRecord = new AtomicErrorRecord();
                var xDocument = XDocument.Load(stream);
                if (xDocument.Root == null)
                {
                    atomicErrorRecord.Add("Missing root element.");
                    return null;
                }

                var versionAttribute = xDocument.Root.Attribute(ScaposSettingsXml.Constants.Version);
                if (versionAttribute == null)
                {
                    atomicErrorRecord.Add("Missing version attribute on scapos settings.");
                    return null;
                }

                // The delegate returning CurrentVersion is passed along with the error record when
                // the attribute text is read as an integer.
                var version = AtomicReader.ReadAsInteger(
                    versionAttribute.Value,
                    () => CurrentVersion,
                    atomicErrorRecord
                );

                // The version read from the file is passed so that the builder can pick the
                // matching version entries of each AtomicElement.
                return ObjectBuilder.BuildObject(
                    xDocument.Root,
                    version,
                    atomicErrorRecord
                );
            }
        }

        public static bool WriteToArchive(ZipArchive archive, ScaposSettings settings, bool deleteExistingSettings)
        {
            // With settings null and this flag true, the call only removes the stored entry and
            // writes nothing new.
            if (deleteExistingSettings)
            {
                archive.GetEntry("autonest_scapos.settings")
                    ?.Delete();
            }

            if (null != settings)
            {
                using (var stream = archive.CreateEntry("autonest_scapos.settings")
                           .Open())
                {
                    var element = ElementBuilder.BuildElement(
                        Root,
                        settings,
                        CurrentVersion
                    );
                    var xDocument = new XDocument(element);
                    xDocument.Save(stream);
                }
            }

            // Every path returns true, so the result carries no success information.
            return true;
        }

        public bool EnablePlacementGroups => _enablePlacementGroups;

        public ScaposMarkerCombinationMode MarkerCombinationMode
        {
            get => _markerCombinationMode;
            // MvvmLight's Set raises PropertyChanged only when the new value differs from the
            // stored one.
            set => Set(() => MarkerCombinationMode, ref _markerCombinationMode, value);
        }

        public bool ShowScaposVerticalStripeConfirmation
        {
            set => Set(
                () => ShowScaposVerticalStripeConfirmation,
                ref _showScaposVerticalStripeConfirmation,
                value
            );
            get => _showScaposVerticalStripeConfirmation;
        }
    }
}
