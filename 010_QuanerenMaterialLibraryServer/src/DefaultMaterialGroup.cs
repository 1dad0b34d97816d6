/*
 * Holds a computer name paired with a material group path, with change notification on both. The
 * two static AtomicElement fields map each value to its version-1 XML element, reading and
 * building it as a plain string with an empty default; their names match the backing fields.
 */
using System;
using Quaneren.Core;
using Quaneren.Core.Serialization;

namespace Quaneren.MaterialLibrary.Server
{
    /// <summary>
    /// Represents a default material group
    /// </summary>
    public class DefaultMaterialGroup : ObservableObject
    {
        #region Atomic Serializers

        public static readonly string ComputerNameDefault = "";
        public static readonly AtomicElement<string> ComputerNameElement = new AtomicElement<string>(
            "_computerName",
            ComputerNameDefault,
            new[]
            {
                new AtomicVersion<string>(1, 
                                          DefaultMaterialGroupXml.Constants.V0001.ComputerName,
                                          AtomicReader.ReadAsString,
                                          AtomicBuilder.BuildAsIs)
            }
        );

        public static readonly string GroupPathDefault = "";
        public static readonly AtomicElement<string> GroupPathElement = new AtomicElement<string>(
            "_groupPath",
            GroupPathDefault,
            new[]
            {
                new AtomicVersion<string>(1, 
                                          DefaultMaterialGroupXml.Constants.V0001.GroupPath,
                                          AtomicReader.ReadAsString,
                                          AtomicBuilder.BuildAsIs)
            }
        );

        #endregion

        public DefaultMaterialGroup()
        {
        }

        public DefaultMaterialGroup(string computerName, string groupPath)
        {
            // Assigning the fields directly skips change notifications while the object is being
            // built.
            _computerName = computerName;
            _groupPath = groupPath;
        }

        private string _computerName = ComputerNameDefault;
        public string ComputerName
        {
            get => _computerName;
            set => Set(() => ComputerName, ref _computerName, value);
        }

        private string _groupPath = GroupPathDefault;
        public string GroupPath
        {
            get => _groupPath;
            set
            {
                Set(() => GroupPath, ref _groupPath, value);
                // NoRootGroupPath is derived from the path, so it must be announced whenever
                // GroupPath changes.
                RaisePropertyChanged(() => NoRootGroupPath);
            }
        }

        /// <summary>
        /// Drops everything up to and including the first backslash: "Root\Steel\Plate" gives
        /// "Steel\Plate". With no backslash, IndexOf is -1, so the whole path is returned.
        /// </summary>
        public string NoRootGroupPath => _groupPath.Substring(_groupPath.IndexOf('\\')+1, _groupPath.Length-_groupPath.IndexOf('\\')-1);
    }
}
