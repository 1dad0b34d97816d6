/*
 * Gathers hardware and system identifiers for fingerprints and turns stored fingerprint data back
 * into IPalmPrint objects. Each id getter has a slow path that queries WMI classes and a faster
 * path that reads environment values, the machine name or network interface ids. GetIdCombinations
 * builds the cross product that PalmPrint stores. The two InflatePalmPrint overloads pick a target
 * type from a leading signature and fall back through both types. Neither overload throws on
 * unreadable data; both end with an empty PalmPrint.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Text.RegularExpressions;

namespace Quaneren.Security
{
  internal static class PalmUtils
  {
    /// <summary>
    /// Removes every character other than ASCII letters, digits, space, colon and hyphen, so "
    /// AB-12/34 " trimmed and filtered becomes "AB-1234".
    /// </summary>
    private static readonly Regex     Filter    = new Regex(@"[^a-zA-Z0-9 :-]", RegexOptions.Compiled);
    private static readonly byte[]    Palm2Sig  = {64, 10, 80, 97, 108, 109, 80, 114, 105, 110, 116, 50};
    private const           string    Palm2Sig64 = @"QApQYWxtUHJpbnQy";
    private const           string    XmlStart  = @"<?xml version=""1.0"" encoding=""utf-16""?><PalmPrint";

    internal static IPalmPrint InflatePalmPrint(byte[] data)
    {
      // Data with the PalmPrint2 leading bytes is tried as PalmPrint2 first. If that fails, the
      // general attempts below still run.
      if (Serialization.StartsWith(data, Palm2Sig))
      {
        try
        {
          return Serialization.Inflate<PalmPrint2>(data);
        }
        catch { }
      }

      // PalmPrint is tried before PalmPrint2. Failure of both yields an empty PalmPrint, not an
      // exception.
      try
      {
        return Serialization.Inflate<PalmPrint>(data);
      }
      catch
      {
        try
        {
        return Serialization.Inflate<PalmPrint2>(data);
        }
        catch
        {
          return new PalmPrint();
        }
      }
    }

    internal static IPalmPrint InflatePalmPrint(string data)
    {
      try
      {
        if (data.StartsWith(Palm2Sig64)) return Serialization.Inflate<PalmPrint2>(data);
        // After the XML declaration and "<PalmPrint", a following '2' means the root element is
        // PalmPrint2, matching the two classes' data contract names. Any exception here, including
        // a string that ends right after the prefix, falls through to the attempts below.
        if (data.StartsWith(XmlStart, StringComparison.Ordinal))
        {
          if (data[XmlStart.Length] == '2')
            return Serialization.Inflate<PalmPrint2>(data);
          return Serialization.Inflate<PalmPrint>(data);
        }
      }
      catch { }

      try
      {
        return Serialization.Inflate<PalmPrint>(data);
      }
      catch
      {
        try
        {
          return Serialization.Inflate<PalmPrint2>(data);
        }
        catch
        {
          return new PalmPrint();
        }
      }
    }

    internal static IEnumerable<MachineId> GetIdCombinations(List<string> motherboardIds, List<string> cpuIds,
                                                             List<string> macAddresses, List<string> hardDriveSerialNumbers)
    {
      // When at least one kind has ids, each empty kind gets a single "?Unknown?" entry so the
      // cross product is not empty. For example, 1 board, 2 CPUs, no NICs and 3 disks give 1×2×1×3
      // = 6 MachineIds. If all four are empty, the result is empty. Only local references change,
      // not the caller's lists.
      if (motherboardIds.Count + cpuIds.Count + macAddresses.Count + hardDriveSerialNumbers.Count > 0)
      {
        if (!motherboardIds.Any()) motherboardIds = new List<string>
                                                      {"?Unknown?"};
        if (!cpuIds.Any()) cpuIds = new List<string>{"?Unknown?"};
        if (!macAddresses.Any()) macAddresses = new List<string>{"?Unknown?"};
        if (!hardDriveSerialNumbers.Any()) hardDriveSerialNumbers = new List<string>{"?Unknown?"};
      }

      return motherboardIds.SelectMany(motherboardId => cpuIds, (motherboardId, cpuId) => new {motherboardId, cpuId}).
                            SelectMany(@t => macAddresses, (@t, macAddress) => new { @t, macAddress }).
                            SelectMany(@t => hardDriveSerialNumbers,
                                       (@t, hardDriveSerialNumber) =>
                                       new MachineId(@t.@t.motherboardId, @t.@t.cpuId, @t.macAddress, hardDriveSerialNumber));
    }

    internal static List<string> GetIdentifier(string wmiClass, string wmiProperty)
    {
      try
      {
        var instance = new System.Management.ManagementClass(wmiClass);
        // Null properties are skipped, values are trimmed and filtered, empty results are dropped
        // and duplicates removed. Any failure, such as an unknown WMI class, gives an empty list.
        return instance.GetInstances().Cast<System.Management.ManagementObject>().Select(mo => mo[wmiProperty]).Where(property => property != null).
                        Select(property => property.ToString().Trim()).
                        Select(result => Filter.Replace(result, "")).
                        Where(result => !string.IsNullOrEmpty(result)).Distinct().ToList();
      }
      catch
      {
        return new List<string>();
      }
    }

    internal static List<string> GetCpuIds(bool useSlowWay)
    {
      if (useSlowWay)
      {
        List<string> retv = GetIdentifier("Win32_Processor", "ProcessorId");
        // Falls back from ProcessorId to Name to Manufacturer, keeping the first that yields any
        // value.
        if (!retv.Any()) // some virtual machines doesn't provide ProcessorId
        {
          retv = GetIdentifier("Win32_Processor", "Name");
          if (!retv.Any())
          {
            retv = GetIdentifier("Win32_Processor", "Manufacturer");
          }
        }
        return retv;
      }

      var retv0 = new List<string>();
      // The faster path returns at most one id, upper-cased, taken from PROCESSOR_REVISION or else
      // PROCESSOR_IDENTIFIER.
      var pid = Environment.GetEnvironmentVariable("PROCESSOR_REVISION");
      if (string.IsNullOrEmpty(pid))
      {
        pid = Environment.GetEnvironmentVariable("PROCESSOR_IDENTIFIER");
      }
      if (!string.IsNullOrEmpty(pid))
      {
        retv0.Add(pid.ToUpperInvariant());
      }
      return retv0;
    }

    internal static List<string> GetMotherboardIds(bool useSlowWay)
    {
      if (useSlowWay)
      {
        List<string> retv = GetIdentifier("Win32_BaseBoard", "SerialNumber");
        if (!retv.Any())
        {
          retv = GetIdentifier("Win32_BaseBoard", "Manufacturer");
        }
        return retv;
      }

      var retv0 = new List<string>();
      // The faster path uses the machine name, not board data, and returns at most one entry.
      var pid = Environment.MachineName;
      if (!string.IsNullOrEmpty(pid))
      {
        retv0.Add(pid);
      }
      return retv0;
    }

    internal static List<string> GetFasterNicIds()
    {
      // Most all interfaces have a physical address.
      var allInterfaces = new List<NetworkInterface>();
      var devInterfaces = new List<NetworkInterface>();
      var vmInterfaces =  new List<NetworkInterface>();
      SystemInfo.GetNetworkInterface(allInterfaces, devInterfaces, vmInterfaces, true);
      // Interfaces from the first two lists are used together. The third list is used only when
      // both are empty.
      allInterfaces.AddRange(devInterfaces);

      if (!allInterfaces.Any()) allInterfaces.AddRange(vmInterfaces);

      var retv = new List<string>();
      foreach (NetworkInterface nic in allInterfaces)
      {
        retv.Add(nic.Id);
      }
      return retv;
    }

    internal static List<string> GetNicIds(bool useSlowWay)
    {
      if (!useSlowWay) return GetFasterNicIds();

      var allNics = new List<string>();
      try
      {
        var nics = new System.Management.ManagementClass("Win32_NetworkAdapterConfiguration");
        foreach (var o in nics.GetInstances())
        {
          var od = o["MACAddress"];
          if (od != null)
          {
            var mac = od.ToString().Trim();
            if (!string.IsNullOrEmpty(mac))
            {
              mac = Filter.Replace(mac, "");
              if (!string.IsNullOrEmpty(mac))
              {
                var os = o["Description"];
                if (os != null)
                {
                  var str = os.ToString().Trim();
                  if (!string.IsNullOrEmpty(str))
                  {
                    // Adapters whose description contains "virtual" in any letter case are left
                    // out.
                    if (str.IndexOf("virtual", StringComparison.OrdinalIgnoreCase) >=0)
                    continue; // no virtual nics
                  }
                }
                allNics.Add(mac);
              }
            }
          }
        }
      }
      catch (Exception)
      {
        // occasionally, a nic says it has a mac address, but Description is null. Let's ignore that nic.
      }
      // An exception ends the loop early. MACs collected before it are still returned, with
      // duplicates removed.
      return allNics.Distinct().ToList();
    }

    internal static List<string> GetDiskIds()
    {
      var allNics = GetIdentifier("Win32_DiskDrive", "SerialNumber");
      // Disk serial numbers are preferred. The Signature property is read only when no serial
      // number was found.
      if (!allNics.Any())
      {
        allNics = GetIdentifier("Win32_DiskDrive", "Signature");
      }

      return allNics;
    }
  }
}
