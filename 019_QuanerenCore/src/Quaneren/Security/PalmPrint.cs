/*
 * Holds a machine fingerprint as a read-only list of MachineId combinations plus copied system
 * details, and compares it with other fingerprints for a product. GetPalmPrint gathers
 * motherboard, CPU, NIC and disk ids through PalmUtils and returns either this list form or the
 * array-based PalmPrint2. Match routes between the two forms so either one can be compared with
 * the other. The version byte carries a faster-signature flag in its lowest bit, and its whole
 * value drives SupportsSubscriptions. After deserialization, OnDeserializedMethod adjusts version
 * bytes below 6.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;

namespace Quaneren.Security
{
  [DataContract(Name = "PalmPrint", Namespace = "http://quaneren.com/xml/security")]
  public sealed class PalmPrint :
    ReadOnlyCollection<MachineId>,
    IExtensibleDataObject, IPalmPrint
  {
    /// <summary>
    /// Bit 0 of _version. When set, the ids were gathered the faster way, so a version of 6 becomes
    /// 7.
    /// </summary>
    private const byte UseFasterPalmPrintSignature = 1;

    /// <summary>
    /// Copied to and from SystemInfo.SystemSubscriptionValidation and exposed as SystemValidation.
    /// </summary>
    [DataMember(Name = "Validation")] private byte _validation;

    // Named NetworkMachineId so our code matches up with the non-palm print'ish SystemInfo code.
    [DataMember] internal Guid NetworkMachineId;
    [DataMember] internal string UserName;
    [DataMember] internal string DomainName;
    [DataMember] internal string ComputerName;
    [DataMember] internal string UICulture;
    [DataMember] internal int MonitorCount;
    [DataMember] internal uint TotalPhysicalMemory;
    [DataMember(Name = "Version")] private byte _version = 6;

    [DataMember(Name = "ProductId")] private readonly string   _productId;

    public ExtensionDataObject ExtensionData { get; set; }

    [OnDeserialized]
    internal void OnDeserializedMethod(StreamingContext context)
    {
      // A zero version is raised to 2 only when both a network machine id and a user name are
      // present, which makes SupportsSubscriptions report application-based support. Otherwise it
      // stays 0.
      if (_version == 0)
      {
        if (NetworkMachineId != Guid.Empty && !string.IsNullOrEmpty(UserName)) _version = 2;
      }

      if (_version < 6)
      {
        // Previous to Feb 2012, all palmprint keys were essentially using the faster palmprint signature. We've
        // corrected that. But some errors seem to be legacy files that won't generate proper serialzation.
        // So, we're stuck with adjusting the palmprint signatures to match what the device generated. It
        // better matches a faster palmprint that an extra palmprint.
        _version &= unchecked((byte)~UseFasterPalmPrintSignature);
        // The faster NIC path stores NetworkInterface.Id values, which on Windows are
        // brace-wrapped GUID strings. The slow path's Filter strips braces from MAC addresses, so
        // a '{' in the first id's MacAddress marks a fingerprint gathered the faster way.
        if (Any())
        {
          MachineId id0 = this[0];
          if (!string.IsNullOrEmpty(id0.MacAddress))
          {
            if (id0.MacAddress.IndexOf('{') >= 0)
            {
              _version |= UseFasterPalmPrintSignature;
            }
          }
        }
      }
    }

    public PalmPrint()
      : base(new List<MachineId>())
    {
      _productId = "";
    }

    public PalmPrint(string productId, bool bSlowerPalmPrints, IList<MachineId> items)
      : base(items)
    {
      _productId = productId;
      // Non-slower collection sets the flag, giving version 7 instead of 6.
      if (!bSlowerPalmPrints) _version |= UseFasterPalmPrintSignature;
    }

    public PalmPrint(string productId, PalmPrint other)
      : base(other)
    {
      _productId = productId;

      // The clone keeps only the flag from other. Its version starts at 6 instead of copying
      // other's version, so an older version number is not carried over.
      if (PalmPrintTypes.IsUsingFasterPalmPrintSignature(other))
        _version |= UseFasterPalmPrintSignature;
      NetworkMachineId = other.NetworkMachineId;
      UserName = other.UserName;
      DomainName = other.DomainName;
      ComputerName = other.ComputerName;
      UICulture = other.UICulture;
      MonitorCount = other.MonitorCount;
      TotalPhysicalMemory = other.TotalPhysicalMemory;
      _validation = other._validation;
    }

    public void ApplySystemInfo(SystemInfo sysInfo)
    {
      NetworkMachineId = sysInfo.NetworkMachineId;
      UserName = sysInfo.UserName;
      DomainName = sysInfo.DomainName;
      ComputerName = sysInfo.ComputerName;
      UICulture = sysInfo.UICulture;
      MonitorCount = sysInfo.MonitorCount;
      TotalPhysicalMemory = sysInfo.TotalPhysicalMemory;
      _validation = sysInfo.SystemSubscriptionValidation;
    }

    public SystemInfo GetSystemInfo()
    {
      return new SystemInfo(NetworkMachineId, UserName, DomainName, ComputerName, UICulture, MonitorCount,
                            TotalPhysicalMemory, _validation);
    }

    public PalmPrintTypes.SubscriptionSupport SupportsSubscriptions
    {
      get
      {
        // Compares the whole byte, flag included. Versions 2 and 3 give application-based
        // subscriptions, 4 and above (such as 6 or 7) give application and rights based ones, and
        // 0 or 1 give none.
        if (PalmPrintVersion >= 2)
        {
          if (PalmPrintVersion < 4)
            return PalmPrintTypes.SubscriptionSupport.ApplicationBasedSubscriptions;
          return PalmPrintTypes.SubscriptionSupport.AppAndRightsBasedSubscriptions;
        }
        return PalmPrintTypes.SubscriptionSupport.NoSubscriptionSupport;
      }
    }

    public byte PalmPrintVersion
    {
      get { return _version; }
    }

    public byte SystemValidation
    {
      get { return _validation; }
    }

    public string ProductId
    {
      get { return _productId; }
    }

    public IPalmPrint Clone(string productId)
    {
      return new PalmPrint(productId, this);
    }

    public bool Any()
    {
      return Enumerable.Any(this);
    }

    public bool Match(IPalmPrint palm, int minimumSimilarity)
    {
      // Either implementation will do, as both support this code.
      var palm2 = palm as PalmPrint2;
      // A PalmPrint2 argument is handed to PalmPrint2.Match, which expands its own arrays into
      // MachineId combinations and calls the internal Match below on this instance.
      if (palm2 != null) return palm2.Match(this, minimumSimilarity);

      var palm1 = palm as PalmPrint;
      return palm1 != null && Match((ReadOnlyCollection<MachineId>)palm1, minimumSimilarity);
    }

    public static IPalmPrint GetPalmPrint(string productId, bool bSlowerPalmPrints = false,
                                          bool bFasterSerialization = true)
    {
      var motherboardIds = PalmUtils.GetMotherboardIds(bSlowerPalmPrints);
      var cpuIds = PalmUtils.GetCpuIds(bSlowerPalmPrints);
      var nicIds = PalmUtils.GetNicIds(bSlowerPalmPrints);
      // Disk ids are gathered the same way whatever bSlowerPalmPrints says.
      var diskIds = PalmUtils.GetDiskIds();

      IPalmPrint retv;

      // The faster serialization keeps each id kind as its own sorted array. The other form stores
      // the full cross product from GetIdCombinations.
      if (bFasterSerialization)
      {
        retv = new PalmPrint2(productId, bSlowerPalmPrints, motherboardIds, cpuIds, nicIds, diskIds);
      }
      else
      {
        retv = new PalmPrint(productId, bSlowerPalmPrints,
                             PalmUtils.GetIdCombinations(motherboardIds, cpuIds, nicIds, diskIds).ToList());
      }

      return retv;
    }

    internal bool Match(ReadOnlyCollection<MachineId> b, int minimumSimilarity)
    {
      // An empty list on either side never matches, even when the minimum is 0 or less.
      return b.Any() && Any() && !(Similarity(b) < minimumSimilarity);
    }

    internal int Similarity(ReadOnlyCollection<MachineId> b)
    {
      if (b.Any() && Any())
      {
        // Takes the best MachineId.Similarity over every pair, so a single strongly matching
        // combination is enough. For lists of 4 and 6 entries that means 24 comparisons.
        return this.Max(aId => b.Max(bId => aId.Similarity(bId)));
      }
      return 0;
    }
  }
}
