/*
 * Plain data holders: a numbered ClearCore entry with a list of version, serial-number and MAC
 * records, where each record also gives its serial number and MAC (empty when null) as strings.
 */
using System;
using System.Collections.Generic;

namespace Quaneren.Core.CallabexDiscovery
{

    public class ClearCoreInfo
    {
        public int ClearCoreNumber;
        public List<VersionAndSerialNumberRecord> VersionAndSerialNumberInfo = new List<VersionAndSerialNumberRecord>();
    }

    public struct VersionAndSerialNumberRecord
    {
        public Version Version;
        public UInt32 SerialNumber;
        public byte[] MacAddress;

        public string SerialNumberStr => SerialNumber.ToString();
        public string MacAddressStr => MacAddress != null ? CallabexDiscoveryConstants.MacAddressToString(MacAddress) : "";
    }
}
