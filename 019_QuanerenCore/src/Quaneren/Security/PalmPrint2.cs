/*
 * Holds a machine fingerprint as four separate sorted arrays of motherboard, CPU, NIC and disk
 * ids, plus the same system details and version byte as PalmPrint. The main constructor sorts the
 * incoming lists so Contains can binary-search them, and clones share the arrays. Match compares
 * against a PalmPrint by expanding these arrays into MachineId combinations. Against another
 * PalmPrint2, it walks the four id kinds in turn while Similarity, FindEach and ArrayEquals draw
 * down a shared count of matched ids. A match needs enough kinds to share at least one id before
 * that count runs out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Quaneren.Security
{
  [DataContract(Name = "PalmPrint2", Namespace = "http://quaneren.com/xml/security")]
  public sealed class PalmPrint2 :
    IExtensibleDataObject, IPalmPrint
  {
    private const byte UseFasterPalmPrintSignature = 1;

    [DataMember(Name = "Validation")] private byte _validation;

    // Named NetworkMachineId so our code matches up with the non-palm print'ish SystemInfo code.
    [DataMember] internal Guid NetworkMachineId;
    [DataMember] internal string UserName;
    [DataMember] internal string DomainName;
    [DataMember] internal string ComputerName;
    [DataMember] internal string UICulture;
    [DataMember] internal int MonitorCount;
    [DataMember] internal uint TotalPhysicalMemory;
    /// <summary>
    /// Bit 0 is the faster-signature flag, so 6 and 7 are the values new fingerprints start with.
    /// </summary>
    [DataMember(Name = "Version")] private byte _version = 6;

    [DataMember(Name = "ProductId")] private readonly string   _productId;
    [DataMember] internal                            string[] MotherboardIds;
    [DataMember] internal                            string[] CpuIds;
    [DataMember] internal                            string[] MacAddresses;
    [DataMember] internal                            string[] HardDriveSerialNumbers;

    public ExtensionDataObject ExtensionData { get; set; }

    [OnDeserialized]
    internal void OnDeserializedMethod(StreamingContext context)
    {
      if (_version == 0)
      {
        // A zero version becomes 2 only when a network machine id and a user name are both
        // present.
        if (NetworkMachineId != Guid.Empty && !string.IsNullOrEmpty(UserName)) _version = 2;
      }

      if (_version < 6)
      {
        // Previous to Feb 2012, all palmprint keys were essentially using the faster palmprint signature. We've
        // corrected that. But some errors seem to be legacy files that won't generate proper serialzation.
        // So, we're stuck with adjusting the palmprint signatures to match what the device generated. It
        // better matches a faster palmprint that an extra palmprint.
        _version &= unchecked((byte)~UseFasterPalmPrintSignature);
        // A '{' in the first stored NIC id marks ids from the faster path, whose
        // NetworkInterface.Id values keep braces that the slow path's MAC filter removes.
        if (MacAddresses != null && MacAddresses.Length > 0)
        {
          if (MacAddresses[0].IndexOf('{') >= 0)
          {
            _version |= UseFasterPalmPrintSignature;
          }
        }
      }
    }

    public PalmPrint2(string productId, PalmPrint2 other)
    {
      _productId = productId;

      // The clone's version restarts at 6 plus the flag instead of copying other's version. The id
      // arrays below are shared by reference.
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
      MotherboardIds = other.MotherboardIds;
      CpuIds = other.CpuIds;
      MacAddresses = other.MacAddresses;
      HardDriveSerialNumbers = other.HardDriveSerialNumbers;
    }

    public PalmPrint2(string productId, bool bSlowerPalmPrints,
                      List<string> motherboardIds, List<string> cpuIds,
                      List<string> macAddresses, List<string> hardDriveSerialNumbers)
    {
      _productId = productId;
      if (!bSlowerPalmPrints) _version |= UseFasterPalmPrintSignature;

      // Sorting here is what lets Contains use Array.BinarySearch on arrays longer than three. It
      // also reorders the caller's lists in place.
      motherboardIds.Sort();
      cpuIds.Sort();
      macAddresses.Sort();
      hardDriveSerialNumbers.Sort();

      MotherboardIds = motherboardIds.ToArray();
      CpuIds = cpuIds.ToArray();
      MacAddresses = macAddresses.ToArray();
      HardDriveSerialNumbers = hardDriveSerialNumbers.ToArray();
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
      return new PalmPrint2(productId, this);
    }

    public bool Any()
    {
      return ItemCount > 0;
    }

    private int ItemCount
    {
      // Counts ids across all four kinds, so an instance holding only one disk serial still counts
      // as non-empty.
      get { return MotherboardIds.Length + CpuIds.Length + MacAddresses.Length + HardDriveSerialNumbers.Length; }
    }

    public bool Match(IPalmPrint palm, int minimumSimilarity)
    {
      var palm1 = palm as PalmPrint;
      if (palm1 != null)
      {
        // The PalmPrint side compares MachineId combinations, so this instance is expanded into
        // its cross product first. Any empty kind contributes a single "?Unknown?" entry.
        var b = PalmUtils.GetIdCombinations(
          new List<string>(MotherboardIds), new List<string>(CpuIds), new List<string>(MacAddresses),
          new List<string>(HardDriveSerialNumbers)).ToList().AsReadOnly();
        return palm1.Match(b, minimumSimilarity);
      }

      var palm2 = palm as PalmPrint2;
      if (palm2 == null) return false;

      // We try to be as efficient as possible without requiring any particular palmprint signature version.
      var max = Math.Min(ItemCount, palm2.ItemCount);
      // Here minimumSimilarity is the number of id kinds that must share at least one id. If the
      // smaller side holds fewer ids than that, no match is possible.
      if (max < minimumSimilarity) return false;
      // send is a budget of matched ids shared by all four kinds. It is at least
      // minimumSimilarity, or else three quarters of the smaller count: ItemCount 5 with minimum 3
      // gives max(3, 15/4=3) = 3.
      var send = Math.Max(minimumSimilarity, (max* 3)/4);

      // Each kind that consumed any of the budget lowers the required count by one. Trace both
      // sides as one board, one CPU, two identical NICs and one disk with minimum 3: the board
      // takes send 3→2, the CPU 2→1, the NICs via ArrayEquals 1→-1. The disk is then skipped
      // because the budget is spent, leaving the required count at 0, so Match returns true.
      if (Similarity(MotherboardIds, palm2.MotherboardIds, ref send)) --minimumSimilarity;
      if (Similarity(CpuIds, palm2.CpuIds, ref send)) --minimumSimilarity;
      if (Similarity(MacAddresses, palm2.MacAddresses, ref send)) --minimumSimilarity;
      if (Similarity(HardDriveSerialNumbers, palm2.HardDriveSerialNumbers, ref send)) --minimumSimilarity;

      return minimumSimilarity <= 0;
    }

    private static bool Similarity(string[] a1, string[] a2, ref int minimumSimilarity)
    {
      // Once the shared budget is spent, later kinds count as not matching.
      if (minimumSimilarity <= 0) return false;

      int originalMinimumSimilarity = minimumSimilarity;

      var aLen = a1.Length;
      var bLen = a2.Length;

      if (aLen == 0 || bLen == 0)
      {
        // Two empty arrays count as one matched id, while one empty array against a non-empty one
        // counts as none.
        if (aLen == 0 && bLen == 0) --minimumSimilarity;
      }
      else if (aLen == 1)
      {
        if (Contains(a2, a1[0])) --minimumSimilarity;
      }
      else if (bLen == 1)
      {
        if (Contains(a1, a2[0])) --minimumSimilarity;
      }
      else if (aLen == bLen)
      {
        // Equal-length arrays first try an ordered element-by-element comparison. If that fails,
        // each element is searched for individually.
        if (!ArrayEquals(a1, a2, ref minimumSimilarity)) FindEach(a1, a2, ref minimumSimilarity);
      }
      else if (aLen > bLen)
      {
        // The shorter array is iterated and the longer one searched.
        FindEach(a2, a1, ref minimumSimilarity);
      }
      else FindEach(a1, a2, ref minimumSimilarity);
      return originalMinimumSimilarity != minimumSimilarity;
    }

    private static void FindEach(string[] a1, string[] a2, ref int minimumSimilarity)
    {
      foreach (var a in a1)
      {
        if (Contains(a2, a))
        {
          --minimumSimilarity;
          // Stops once the budget reaches zero, so further common ids are not counted.
          if (minimumSimilarity <= 0) break;
        }
      }
    }

    private static bool ArrayEquals(string[] a, string[] b, ref int minimumSimilarity)
    {
      var aLength = a.Length;
      if (aLength != b.Length) return false;

      for (var i = 0; i < aLength; ++i)
      {
        if (!a[i].Equals(b[i])) return false;
        // Comparison stops once i+1 reaches the remaining budget, but the whole length is still
        // subtracted. For length 2 and budget 1, only index 0 is compared and the budget becomes
        // -1.
        if (i + 1 >= minimumSimilarity) break;
      }
      minimumSimilarity -= aLength;
      return true;
    }

    /// <summary>
    /// See if the an element matching "search" is contained in the specified array.
    /// </summary>
    /// <param name="a">array to test.</param>
    /// <param name="search">element to find.</param>
    /// <returns>True if it was found.</returns>
    private static bool Contains(string[] a, string search)
    {
      // The binary search used for four or more entries relies on the sort done in the main
      // constructor.
      if (a.Length == 1)
      {
        return a[0].Equals(search);
      }
      if (a.Length <= 3)
      {
        return a.Contains(search);
      }
      return Array.BinarySearch(a, search) >= 0;
    }
  }
}
