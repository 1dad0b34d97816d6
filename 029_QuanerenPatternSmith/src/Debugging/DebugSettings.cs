/*
 * Holds two boolean debug options, each built from a default, a versioned serialization element, a
 * backing field and a property. Setters hand the new value and the backing field by reference to
 * the inherited Set. Getters go through GetValue, which returns the default it is given and not
 * the stored field, so each property keeps reporting its default even after a new value has been
 * set.
 */
using Quaneren.Core.Serialization;
using Quaneren.Presentation.Core.Data;

using System.Linq.Expressions;
using DSxml = Quaneren.PatternSmith.Debugging.DebugSettingsXml;


namespace Quaneren.PatternSmith.Debugging
{
    public class DebugSettings : SettingsBase
    {
        public DebugSettings()
        {
        }

        /// <summary>
        /// Ignores property and returns releaseValue. For example, after ClearRecoveryFolder is set
        /// to false, its getter still yields true.
        /// </summary>
        private static T GetValue<T>(T property, T releaseValue)
        {
            return releaseValue;
        }

        public static readonly bool ClearRecoveryFolderDefault = true;
        /// <summary>
        /// The element's name string matches the backing field's name. Its single version-1 entry
        /// reads the value as a boolean and builds it unchanged.
        /// </summary>
        public static readonly AtomicElement<bool> ClearRecoveryFolderElement = new AtomicElement<bool>("_clearRecoveryFolder", ClearRecoveryFolderDefault, new[]
        {
            new AtomicVersion<bool>(
                    1,
                    DSxml.Constants.V0001.ClearRecoveryFolder,
                    AtomicReader.ReadAsBoolean,
                    AtomicBuilder.BuildAsIs)
        });

        private bool _clearRecoveryFolder = ClearRecoveryFolderDefault;

        public bool ClearRecoveryFolder
        {
            get { return GetValue(_clearRecoveryFolder, ClearRecoveryFolderDefault); }
            set { Set(() => ClearRecoveryFolder, ref _clearRecoveryFolder, value); }
        }

        public static readonly bool DisableCheckingForUpdatesDefault = false;
        public static readonly AtomicElement<bool> DisableCheckingForUpdatesElement = new AtomicElement<bool>("_disableCheckingForUpdates", DisableCheckingForUpdatesDefault, new[]
        {
            new AtomicVersion<bool>(
                    1,
                    DSxml.Constants.V0001.DisableCheckingForUpdates,
                    AtomicReader.ReadAsBoolean,
                    AtomicBuilder.BuildAsIs)
        });

        private bool _disableCheckingForUpdates = DisableCheckingForUpdatesDefault;

        public bool DisableCheckingForUpdates
        {
            get { return GetValue(_disableCheckingForUpdates, DisableCheckingForUpdatesDefault); }
            set { Set(() => DisableCheckingForUpdates, ref _disableCheckingForUpdates, value); }
        }
    }
}
