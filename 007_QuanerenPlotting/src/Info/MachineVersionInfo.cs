/*
 * Holds the expected versions and capability flags of one machine. These are read from and written
 * to XML with XmlSerializer and compared with a QueryMachineInfoResult reported by a plotter.
 * IsMachineEqual checks whether the plotter is the same kind of machine by its flags and internal
 * name, ignoring versions. NeedsUpdate compares versions through CompareVersions, which either
 * parses System.Version strings or uses SplitVersion for dotted numbers with an optional letter
 * suffix. Loading returns null on parse errors, and saving ignores serialization errors.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using System.Xml;
using Quaneren.Core.IO;
using Quaneren.Plotting.Connections;
using System.Globalization;

namespace Quaneren.Plotting.Info
{
    [Serializable]
    /// <summary>
    /// Holds the machine information contained in the VersionInfo.xml file.
    /// </summary>
    [XmlType("VersionInfo")]
    public class MachineVersionInfo
    {
        public string ProductName = string.Empty;
        public string FirmwareVersion = string.Empty;
        public string InitVersion = string.Empty;
        public string KdmVersion = string.Empty;

        public bool IsKinematixController;
        public bool HasDotMark;
        public bool HasThermalInkJet;
        public bool IsConveyor;
        public bool HasUltrasonicHead;
        /// <summary>
        /// When this is null, IsMachineEqual skips the multi-threading check entirely.
        /// </summary>
        public bool? IsMultiThreaded;

        //
        // HMITYPE from the query machine response.
        //
        public HmiTypeEnum HmiType;
        //
        // Product type from the query machine response.
        //
        public string InternalName = string.Empty;

        /// <summary>
        /// Compares the property bits for a given machine info and a query response, ignoring version numbers.
        /// </summary>
        public bool IsMachineEqual(QueryMachineInfoResult query)
        {
            if (query == null)
            {
                return false;
            }

            // A null IsMultiThreaded acts as a wildcard; any other value must equal the query's
            // exactly.
            if (IsMultiThreaded != null)
            {
                if (IsMultiThreaded != query.IsMultiThreaded)
                {
                    return false;
                }
            }

            // Thermal ink jet support is compared only when this machine has dot mark; otherwise
            // that flag plays no part in the match.
            if (HasDotMark && HasThermalInkJet != query.IsThermalInkJetSupported)
            {
                return false;
            }

            // IsKinematixController is matched against the query's IsCallabexController. The
            // internal name comparison runs last, only after all the flags agree.
            return IsKinematixController == query.IsCallabexController &&
                   HasDotMark == query.DotMarkUnlocked &&
                   HmiType == query.HmiType &&
                   IsConveyor == query.IsConveyor &&
                   HasUltrasonicHead == query.HasUltrasonicHead &&
                   AreInternalTypesEqual(query);
        }

        /// <summary>
        /// Names that are equal ignoring case match at once. Otherwise the query's name is mapped
        /// to a plotter type. If it is either of the two Advantage types, any name accepted by
        /// IsRadiumOrArgon matches. If it is Carbon, this name must map to Carbon too. Every other
        /// difference is a mismatch.
        /// </summary>
        private bool AreInternalTypesEqual(QueryMachineInfoResult query)
        {
            // At some point, the plotter types were consolidated to all use the common REN designation. However, the new corresponding machines
            // have different datecode ranges on firmware. This corrects those datecodes to display the correct types.

            if (InternalName.Equals(query.InternalName, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            var pType = QuanerenPlotterTypeSupport.GetPlotterTypeFromString(query.InternalName);
            if (pType == QuanerenPlotterType.QuanerenAdvantageRadium || pType == QuanerenPlotterType.QuanerenAdvantageArgon)
            {
                return QuanerenPlotterTypeSupport.IsRadiumOrArgon(InternalName);
            }

            if (pType == QuanerenPlotterType.QuanerenCarbon)
            {
                var infoType = QuanerenPlotterTypeSupport.GetPlotterTypeFromString(InternalName);
                return infoType == pType;
            }

            return false;
        }

        /// <summary>
        /// Turns a version string into integers, with an optional leading V or v removed and a
        /// trailing lowercase letter stored last as a=0, b=1, and so on. A missing letter counts as
        /// a. Empty input or a lone V gives an empty array. Parts that fail to parse stay 0. For
        /// example, "1.5" becomes [1,0,5,0], and "V2.3.4c" becomes [2,3,4,2].
        /// </summary>
        public static int[] SplitVersion(string version)
        {
            if (string.IsNullOrEmpty(version))
            {
                return new int[0];
            }

            if (version[0] == 'V' || version[0] == 'v')
            {
                version = version.Substring(1);
                if (string.IsNullOrEmpty(version))
                {
                    return new int[0];
                }
            }

            char lastChar = version[version.Length - 1];
            if (lastChar >= 'a' && lastChar <= 'z')
            {
                version = version.Substring(0, version.Length - 1);
            }
            else
            {
                lastChar = 'a';
            }

            var inputArray = version.Split('.');
            var outputlength = Math.Max(inputArray.Length + 1, 4);
            int[] outArray = new int[outputlength];
            var pad = Math.Max(3 - inputArray.Length, 0);
            uint result;
            if (uint.TryParse(inputArray[0], NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite, CultureInfo.InvariantCulture, out result))
            {
                outArray[0] = (int)result;
            }

            for (int i = 1; i < inputArray.Length; ++i)
            {
                if (uint.TryParse(inputArray[i], NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite, CultureInfo.InvariantCulture, out result))
                {
                    outArray[pad + i] = (int)result;
                }
            }

            outArray[outputlength - 1] = lastChar - 'a';
            return outArray;
        }

        /// <summary>
        /// Positive means machVer is newer. An empty machVer returns 0, so an unset expected
        /// version never requests an update, and an exact, case-sensitive string match also returns
        /// 0. With isRealVerNumber both strings go to System.Version, which throws on a letter
        /// suffix, an empty string or null. Otherwise the SplitVersion arrays are compared in order
        /// and the first difference is returned, so "1.2.3b" against "1.2.3a" gives 1. Arrays of
        /// different length return 1.
        /// </summary>
        public static int CompareVersions(bool isRealVerNumber, string machVer, string queryVer)
        {
            if (string.IsNullOrEmpty(machVer))
            {
                return 0;
            }

            if (machVer.Equals(queryVer))
            {
                return 0;
            }

            if (isRealVerNumber)
            {
                var machineVersion = new Version(machVer);
                var queryVersion = new Version(queryVer);
                return machineVersion.CompareTo(queryVersion);
            }
            else
            {
                int[] macVer = SplitVersion(machVer);
                int[] queVer = SplitVersion(queryVer);
                var macVerLength = macVer.Length;
                if (macVerLength != queVer.Length)
                {
                    return 1;
                }

                for (int i = 0; i < macVerLength; ++i)
                {
                    var diff = macVer[i] - queVer[i];
                    if (diff != 0)
                    {
                        return diff;
                    }
                }
            }

            return 0;
        }

        /// <summary>
        /// Compares the version numbers for a given machine info and a query response.  Returns false for a full match.
        /// </summary>
        public bool NeedsUpdate(QueryMachineInfoResult query)
        {
            // A missing query, or one from firmware that does not support the machine query,
            // always counts as needing an update.
            if (query == null)
            {
                return true;
            }

            if (!query.IsQueryMachineSupported)
            {
                return true;
            }

            // When the query says not to validate against versions, no update is requested,
            // whatever the versions are.
            if (!query.ValidateAgainstVersion)
            {
                return false;
            }

            //
            // In the 10.x release, the firmware query command was updated to always fill in the KDM version
            // and the client code assumes this now. Catch any plotter with firmware < 10.x and mark them
            // as needing an update.
            //
            if (string.IsNullOrEmpty(query.KdmVersion))
            {
                // If both KDM versions are empty, a null on the query is replaced by an empty
                // string. This changes the caller's query object.
                if (!string.IsNullOrEmpty(this.KdmVersion))
                {
                    return true;
                }
                else if (query.KdmVersion == null)
                {
                    query.KdmVersion = "";
                }
            }

            // The System.Version comparison is used only when both this info and the query are
            // Kinematix controllers, and it checks firmware and init but not KDM. Any other
            // combination compares init and KDM with the letter-suffix rules and ignores firmware.
            // A positive result means the expected version is newer than the plotter's.
            if (IsKinematixController && query.IsCallabexController)
            {
                //
                // Check all versions for Kinematix
                //
                if (MachineVersionInfo.CompareVersions(true, FirmwareVersion, query.FirmwareVersion) > 0)
                {
                    return true;
                }

                if (MachineVersionInfo.CompareVersions(true, InitVersion, query.InitVersion) > 0)
                {
                    return true;
                }
            }
            else
            {
                //
                // Check all versions excluding firmware for non-Kinematix
                //
                if (MachineVersionInfo.CompareVersions(false, InitVersion, query.InitVersion) > 0)
                {
                    return true;
                }

                if (MachineVersionInfo.CompareVersions(false, KdmVersion, query.KdmVersion) > 0)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns false for every query, including null.
        /// </summary>
        public bool IsFirmwareOutdated(QueryMachineInfoResult query)
        {
            // No one should be able to prevent firmware updates
            return false;
        }

        /// <summary>
        /// Any deserialization exception is swallowed and returned as null, so malformed XML and a
        /// wrong document look the same to callers. The reader is left for the caller to dispose.
        /// </summary>
        public static MachineVersionInfo LoadXml(XmlReader reader)
        {
            try
            {
                var serializer = new XmlSerializer(typeof(MachineVersionInfo));
                return (MachineVersionInfo)serializer.Deserialize(reader);
            }
            catch (Exception)
            {
            }

            return null;
        }

        /// <summary>
        /// The file is opened for reading and writing with no sharing. This method adds no catch of
        /// its own; only the parse errors handled by the reader overload become null.
        /// </summary>
        public static MachineVersionInfo LoadXml(string path)
        {
            using (var swResult = FileUtilities.CallabexOpenStream(path,
                                                              FileMode.Open,
                                                              FileAccess.ReadWrite,
                                                              FileShare.None,
                                                              3,
                                                              100,
                                                              true))
            {
                return LoadXml(XmlReader.Create(swResult.Stream));
            }
        }

        /// <summary>
        /// Overwrites any existing file, since the writer is created with append set to false.
        /// Serialization errors are ignored, which can leave the file empty or partly written.
        /// </summary>
        public void SaveXml(string path)
        {
            using (var sr = new StreamWriter(path, false))
            {
                try
                {
                    var serializer = new XmlSerializer(typeof(MachineVersionInfo));
                    serializer.Serialize(sr, this);
                    sr.Close();
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
