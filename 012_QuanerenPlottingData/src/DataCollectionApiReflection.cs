#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Quaneren.Plotting.Data {

  /// <summary>Holder for reflection information generated from data_collection_api.proto</summary>
  public static partial class DataCollectionApiReflection {
    #region Descriptor
    /// <summary>File descriptor for data_collection_api.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      // No null check or lazy build is needed here, because the static constructor has already
      // assigned the field before any static member of this class can be reached.
      get { return descriptor; }
    }
    /// <summary>
    /// Assigned only in the static constructor below and never reassigned afterwards, so every
    /// caller shares the same descriptor instance for the life of the AppDomain.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// The CLR runs this once per AppDomain and blocks other threads until it finishes, so
    /// concurrent first callers of Descriptor wait rather than see a half-built value. If any step
    /// throws, such as bad base64 or a failed FromGeneratedCode, later accesses to the class raise
    /// TypeInitializationException and the class stays unusable for the rest of the process.
    /// </summary>
    static DataCollectionApiReflection() {
      // The serialized FileDescriptorProto is split into many short literals and joined with
      // string.Concat before decoding. Convert.FromBase64String throws FormatException on a
      // malformed string, and that exception would surface as the type-initialization failure
      // described above. A change to any message means replacing the whole string, never editing
      // single chunks, and the property-name table below must then agree with the new bytes.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "ChlkYXRhX2NvbGxlY3Rpb25fYXBpLnByb3RvEiRjb20uYXV0b21ldHJpeC5w",
            "bG90dGluZ2RhdGEucHJvdG9idWYaF3Bsb3R0aW5nX2RhdGFfYXBpLnByb3Rv",
            "IpkCChBDb2xsZWN0aW9uUmVzdWx0EhUKDUhhc1N5c3RlbUluZm8YASABKAgS",
            "FgoOQ29sbGVjdGlvblR5cGUYAiABKAMSFAoMRGlzYWJsZVVudGlsGAMgASgD",
            "EmQKD1doYXRJc0NvbGxlY3RlZBgEIAMoCzJLLmNvbS5hdXRvbWV0cml4LnBs",
            "b3R0aW5nZGF0YS5wcm90b2J1Zi5Db2xsZWN0aW9uUmVzdWx0LldoYXRJc0Nv",
            "bGxlY3RlZEVudHJ5EiIKGkNsaWVudFNuYXBzaG90SW50ZXJ2YWxEYXlzGAUg",
            "ASgFGjYKFFdoYXRJc0NvbGxlY3RlZEVudHJ5EgsKA2tleRgBIAEoCRINCgV2",
            "YWx1ZRgCIAEoCToCOAEimwEKDlJlcG9ydGluZ1F1ZXJ5Eg8KB21lc3NhZ2UY",
            "ASABKAkSHAoUU3lzdGVtSWRfbW9zdFNpZ0JpdHMYAiABKAMSHQoVU3lzdGVt",
            "SWRfbGVhc3RTaWdCaXRzGAMgASgDEhwKFFVubG9ja0lkX21vc3RTaWdCaXRz",
            "GAQgASgDEh0KFVVubG9ja0lkX2xlYXN0U2lnQml0cxgFIAEoAyI+CgpNb3Vu",
            "dFBvaW50EgwKBE5hbWUYASABKAkSDAoEVHlwZRgCIAEoCRIJCgFYGAMgASgC",
            "EgkKAVkYBCABKAIi+wYKC01hY2hpbmVJbmZvEhYKDkNvbnRyb2xsZXJOYW1l",
            "GAYgASgJEhsKE0NvbnRyb2xsZXJJcEFkZHJlc3MYByABKAkSGwoTTWFjaGlu",
            "ZVNlcmlhbE51bWJlchgIIAEoCRITCgtBY3RpdmVIb3VycxgjIAEoAxIaChJD",
            "b252ZXlBZHZhbmNlQ291bnQYJCABKAMSHAoUVG90YWxBZHZhbmNlRGlzdGFu",
            "Y2UYJSABKAISHgoWQXZnVmFjdXVtRHVyaW5nQWR2YW5jZRgmIAEoAhITCgtU",
            "YWJsZUxlbmd0aBgJIAEoAhISCgpUYWJsZVdpZHRoGAogASgCEhcKD0Z1bGxU",
            "YWJsZUxlbmd0aBgLIAEoAhIWCg5GdWxsVGFibGVXaWR0aBgMIAEoAhIaChJU",
            "YWtlT2ZmVGFibGVMZW5ndGgYDSABKAISFAoMTWF4RnJlZVNwZWVkGA4gASgC",
            "EhAKCE1heEFjY2VsGA8gASgCEhIKCklzQ29udmV5b3IYECABKAgSFwoPRG90",
            "TWFya1VubG9ja2VkGBEgASgIEh4KFlN1cHBvcnRzUGF0dGVybk1hcmtpbmcY",
            "EiABKAgSFwoPSXNNdWx0aVRocmVhZGVkGBMgASgIEhgKEEhhc0Z1c2lvbkdy",
            "aXBwZXIYFCABKAgSGAoQUHJvamVjdG9yRW5hYmxlZBgVIAEoCBIYChBTdGVl",
            "cmVkSGVhZENvdW50GBYgASgFEhgKEE1hcmtpbmdIZWFkQ291bnQYFyABKAUS",
            "GQoRRHJpbGxpbmdIZWFkQ291bnQYGCABKAUSGgoSVWx0cmFzb25pY0hlYWRU",
            "eXBlGBkgASgFEhcKD0Zpcm13YXJlVmVyc2lvbhgaIAEoCRITCgtJbml0VmVy",
            "c2lvbhgbIAEoCRISCgpLZG1WZXJzaW9uGBwgASgJEhMKC1Byb2R1Y3ROYW1l",
            "GB0gASgJEhQKDEludGVybmFsTmFtZRgeIAEoCRIRCglNb3RvclR5cGUYHyAB",
            "KAkSDwoHSG1pVHlwZRggIAEoCRIUCgxUaWpJcEFkZHJlc3MYISABKAkSGgoS",
            "UHJvamVjdG9ySXBBZGRyZXNzGCIgASgJEkUKC01vdW50UG9pbnRzGAEgAygL",
            "MjAuY29tLmF1dG9tZXRyaXgucGxvdHRpbmdkYXRhLnByb3RvYnVmLk1vdW50",
            "UG9pbnQiUwoJUGF1c2VJbmZvEhYKDlBhdXNlU3RhcnRUaW1lGAEgASgDEhoK",
            "ElBhdXNlQWN0aXZlU2Vjb25kcxgCIAEoDRISCgpQYXVzZUNhdXNlGAMgASgM",
            "IsQECglFc3RvcEluZm8SHAoUU3lzdGVtSWRfbW9zdFNpZ0JpdHMYASABKAMS",
            "HQoVU3lzdGVtSWRfbGVhc3RTaWdCaXRzGAIgASgDEhwKFFVubG9ja0lkX21v",
            "c3RTaWdCaXRzGAMgASgDEh0KFVVubG9ja0lkX2xlYXN0U2lnQml0cxgEIAEo",
            "AxIUCgxKb2JTdGFydFRpbWUYBSABKAMSEQoJRXN0b3BUaW1lGAYgASgDEhIK",
            "CkVzdG9wQ2F1c2UYByABKAwSRgoLTWFjaGluZUluZm8YCCABKAsyMS5jb20u",
            "YXV0b21ldHJpeC5wbG90dGluZ2RhdGEucHJvdG9idWYuTWFjaGluZUluZm8S",
            "FQoNTWFjaGluZVBhcmFtcxgKIAEoDBIZChFEaWFnbm9zdGljWmlwRmlsZRgL",
            "IAEoDBIXCg9Qcm9qZWN0RmlsZU5hbWUYFCABKAkSEQoJVGFibGVOYW1lGBUg",
            "ASgJEhIKClRhYmxlSW5kZXgYFiABKA0SFAoMTWF0ZXJpYWxOYW1lGBcgASgJ",
            "EhIKCk1hdGVyaWFsSWQYGCABKAkSFQoNTWF0ZXJpYWxXaWR0aBgZIAEoARIS",
            "CgpQYXVzZUNvdW50GBogASgNEhQKDFNvZnR3YXJlTmFtZRgbIAEoCRIXCg9T",
            "b2Z0d2FyZVZlcnNpb24YHCABKAkSQgoJUGF1c2VEYXRhGAkgAygLMi8uY29t",
            "LmF1dG9tZXRyaXgucGxvdHRpbmdkYXRhLnByb3RvYnVmLlBhdXNlSW5mbyKS",
            "AgoRU29mdHdhcmVFeGNlcHRpb24SHAoUU3lzdGVtSWRfbW9zdFNpZ0JpdHMY",
            "ASABKAMSHQoVU3lzdGVtSWRfbGVhc3RTaWdCaXRzGAIgASgDEhwKFFVubG9j",
            "a0lkX21vc3RTaWdCaXRzGAMgASgDEh0KFVVubG9ja0lkX2xlYXN0U2lnQml0",
            "cxgEIAEoAxITCgtQcm9kdWN0TmFtZRgFIAEoCRIWCg5Qcm9kdWN0VmVyc2lv",
            "bhgGIAEoCRILCgN4NjQYByABKAgSFQoNRXhjZXB0aW9uVGltZRgIIAEoAxIZ",
            "ChFEaWFnbm9zdGljWmlwRmlsZRgJIAEoDBIXCg9Qcm9qZWN0RmlsZU5hbWUY",
            "CiABKAki9gIKB0pvYkluZm8SFwoPUHJvamVjdEZpbGVOYW1lGAIgASgJEhEK",
            "CVRhYmxlTmFtZRgDIAEoCRIUCgxKb2JTdGFydFRpbWUYBSABKAMSGAoQSm9i",
            "QWN0aXZlU2Vjb25kcxgGIAEoDRIaChJQYXVzZUFjdGl2ZVNlY29uZHMYByAB",
            "KA0SFAoMSm9iQ2FuY2VsbGVkGAggASgIEhQKDE1hdGVyaWFsTmFtZRgJIAEo",
            "CRISCgpNYXRlcmlhbElkGAogASgJEhQKDE5lc3RlZExlbmd0aBgLIAEoARIT",
            "CgtOZXN0ZWRXaWR0aBgMIAEoARIVCg1NYXRlcmlhbFdpZHRoGA0gASgBEhkK",
            "EU5lc3RpbmdFZmZpY2llbmN5GA4gASgCEhIKClBhdXNlQ291bnQYDyABKA0S",
            "QgoJUGF1c2VEYXRhGAEgAygLMi8uY29tLmF1dG9tZXRyaXgucGxvdHRpbmdk",
            "YXRhLnByb3RvYnVmLlBhdXNlSW5mbyLBAgoOSm9iU3VtbWFyeURhdGESHAoU",
            "U3lzdGVtSWRfbW9zdFNpZ0JpdHMYASABKAMSHQoVU3lzdGVtSWRfbGVhc3RT",
            "aWdCaXRzGAIgASgDEhwKFFVubG9ja0lkX21vc3RTaWdCaXRzGAMgASgDEh0K",
            "FVVubG9ja0lkX2xlYXN0U2lnQml0cxgEIAEoAxJGCgtNYWNoaW5lSW5mbxgF",
            "IAEoCzIxLmNvbS5hdXRvbWV0cml4LnBsb3R0aW5nZGF0YS5wcm90b2J1Zi5N",
            "YWNoaW5lSW5mbxI+CgdKb2JJbmZvGAYgAygLMi0uY29tLmF1dG9tZXRyaXgu",
            "cGxvdHRpbmdkYXRhLnByb3RvYnVmLkpvYkluZm8SFAoMU29mdHdhcmVOYW1l",
            "GAcgASgJEhcKD1NvZnR3YXJlVmVyc2lvbhgIIAEoCSLpAgoMTWFjaGluZVVz",
            "YWdlEhAKCEpvYkNvdW50GAEgASgNEhMKC0hvdXJzQWN0aXZlGAIgASgCEhMK",
            "C1lhcmRzTmVzdGVkGAMgASgCEhQKDEFjdGl2aXR5RGF0ZRgEIAEoAxIcChRT",
            "eXN0ZW1JZF9tb3N0U2lnQml0cxgFIAEoAxIdChVTeXN0ZW1JZF9sZWFzdFNp",
            "Z0JpdHMYBiABKAMSHAoUVW5sb2NrSWRfbW9zdFNpZ0JpdHMYByABKAMSHQoV",
            "VW5sb2NrSWRfbGVhc3RTaWdCaXRzGAggASgDEhYKDkNvbnRyb2xsZXJOYW1l",
            "GAkgASgJEhQKDFNvZnR3YXJlTmFtZRgKIAEoCRIXCg9Tb2Z0d2FyZVZlcnNp",
            "b24YCyABKAkSRgoLTWFjaGluZUluZm8YDCABKAsyMS5jb20uYXV0b21ldHJp",
            "eC5wbG90dGluZ2RhdGEucHJvdG9idWYuTWFjaGluZUluZm8i9QEKIk9ic29s",
            "ZXRlQ2hhbmdlSW5FbmFibGVEaXNhYmxlU3RhdGUSHAoUU3lzdGVtSWRfbW9z",
            "dFNpZ0JpdHMYASABKAMSHQoVU3lzdGVtSWRfbGVhc3RTaWdCaXRzGAIgASgD",
            "EhwKFFVubG9ja0lkX21vc3RTaWdCaXRzGAMgASgDEh0KFVVubG9ja0lkX2xl",
            "YXN0U2lnQml0cxgEIAEoAxIRCglFdmVudFRpbWUYBSABKAMSEQoJSXNFbmFi",
            "bGVkGAYgASgIEhUKDVNvZnR3YXJlX25hbWUYByABKAkSGAoQU29mdHdhcmVf",
            "dmVyc2lvbhgIIAEoCSLtAQoMU29mdHdhcmVJbmZvEhwKFFN5c3RlbUlkX21v",
            "c3RTaWdCaXRzGAEgASgDEh0KFVN5c3RlbUlkX2xlYXN0U2lnQml0cxgCIAEo",
            "AxIcChRVbmxvY2tJZF9tb3N0U2lnQml0cxgDIAEoAxIdChVVbmxvY2tJZF9s",
            "ZWFzdFNpZ0JpdHMYBCABKAMSEQoJRXZlbnRUaW1lGAUgASgDEh8KF0lzRGF0",
            "YUNvbGxlY3Rpb25FbmFibGVkGAYgASgIEhUKDVNvZnR3YXJlX25hbWUYByAB",
            "KAkSGAoQU29mdHdhcmVfdmVyc2lvbhgIIAEoCSL3AgoOQ2xpZW50U25hcHNo",
            "b3QSHAoUU3lzdGVtSWRfbW9zdFNpZ0JpdHMYASABKAMSHQoVU3lzdGVtSWRf",
            "bGVhc3RTaWdCaXRzGAIgASgDEhwKFFVubG9ja0lkX21vc3RTaWdCaXRzGAMg",
            "ASgDEh0KFVVubG9ja0lkX2xlYXN0U2lnQml0cxgEIAEoAxIRCglFdmVudFRp",
            "bWUYBSABKAMSRAoKU3lzdGVtSW5mbxgGIAEoCzIwLmNvbS5hdXRvbWV0cml4",
            "LnBsb3R0aW5nZGF0YS5wcm90b2J1Zi5TeXN0ZW1JbmZvEkgKDFNvZnR3YXJl",
            "SW5mbxgHIAEoCzIyLmNvbS5hdXRvbWV0cml4LnBsb3R0aW5nZGF0YS5wcm90",
            "b2J1Zi5Tb2Z0d2FyZUluZm8SGQoRRGlhZ25vc3RpY1ppcEZpbGUYCCABKAwS",
            "FAoMU29mdHdhcmVOYW1lGAkgASgJEhcKD1NvZnR3YXJlVmVyc2lvbhgKIAEo",
            "CUI5QhFBbXhEYXRhQ29sbGVjdGlvbkgDgAEAiAEAkAEAqgIYQXV0b21ldHJp",
            "eC5QbG90dGluZy5EYXRhYgZwcm90bzM="));
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::Quaneren.Plotting.Data.PlottingDataApiReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(null, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::Quaneren.Plotting.Data.CollectionResult), global::Quaneren.Plotting.Data.CollectionResult.Parser, new[]{ "HasSystemInfo", "CollectionType", "DisableUntil", "WhatIsCollected", "ClientSnapshotIntervalDays" }, null, null, null, new pbr::GeneratedClrTypeInfo[] { null, }),
            new pbr::GeneratedClrTypeInfo(typeof(global::Quaneren.Plotting.Data.ReportingQuery), global::Quaneren.Plotting.Data.ReportingQuery.Parser, new[]{ "Message", "SystemIdMostSigBits", "SystemIdLeastSigBits", "UnlockIdMostSigBits", "UnlockIdLeastSigBits" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Quaneren.Plotting.Data.MountPoint), global::Quaneren.Plotting.Data.MountPoint.Parser, new[]{ "Name", "Type", "X", "Y" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Quaneren.Plotting.Data.MachineInfo), global::Quaneren.Plotting.Data.MachineInfo.Parser, new[]{ "ControllerName", "ControllerIpAddress", "MachineSerialNumber", "ActiveHours", "ConveyAdvanceCount", "TotalAdvanceDistance", "AvgVacuumDuringAdvance", "TableLength", "TableWidth", "FullTableLength", "FullTableWidth", "TakeOffTableLength", "MaxFreeSpeed", "MaxAccel", "IsConveyor", "DotMarkUnlocked", "SupportsPatternMarking", "IsMultiThreaded", "HasFusionGripper", "ProjectorEnabled", "SteeredHeadCount", "MarkingHeadCount", "DrillingHeadCount", "UltrasonicHeadType", "FirmwareVersion", "InitVersion", "KdmVersion", "ProductName", "InternalName", "MotorType", "HmiType", "TijIpAddress", "ProjectorIpAddress", "MountPoints" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Quaneren.Plotting.Data.PauseInfo), global::Quaneren.Plotting.Data.PauseInfo.Parser, new[]{ "PauseStartTime", "PauseActiveSeconds", "PauseCause" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Quaneren.Plotting.Data.EstopInfo), global::Quaneren.Plotting.Data.EstopInfo.Parser, new[]{ "SystemIdMostSigBits", "SystemIdLeastSigBits", "UnlockIdMostSigBits", "UnlockIdLeastSigBits", "JobStartTime", "EstopTime", "EstopCause", "MachineInfo", "MachineParams", "DiagnosticZipFile", "ProjectFileName", "TableName", "TableIndex", "MaterialName", "MaterialId", "MaterialWidth", "PauseCount", "SoftwareName", "SoftwareVersion", "PauseData" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Quaneren.Plotting.Data.SoftwareException), global::Quaneren.Plotting.Data.SoftwareException.Parser, new[]{ "SystemIdMostSigBits", "SystemIdLeastSigBits", "UnlockIdMostSigBits", "UnlockIdLeastSigBits", "ProductName", "ProductVersion", "X64", "ExceptionTime", "DiagnosticZipFile", "ProjectFileName" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Quaneren.Plotting.Data.JobInfo), global::Quaneren.Plotting.Data.JobInfo.Parser, new[]{ "ProjectFileName", "TableName", "JobStartTime", "JobActiveSeconds", "PauseActiveSeconds", "JobCancelled", "MaterialName", "MaterialId", "NestedLength", "NestedWidth", "MaterialWidth", "NestingEfficiency", "PauseCount", "PauseData" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Quaneren.Plotting.Data.JobSummaryData), global::Quaneren.Plotting.Data.JobSummaryData.Parser, new[]{ "SystemIdMostSigBits", "SystemIdLeastSigBits", "UnlockIdMostSigBits", "UnlockIdLeastSigBits", "MachineInfo", "JobInfo", "SoftwareName", "SoftwareVersion" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Quaneren.Plotting.Data.MachineUsage), global::Quaneren.Plotting.Data.MachineUsage.Parser, new[]{ "JobCount", "HoursActive", "YardsNested", "ActivityDate", "SystemIdMostSigBits", "SystemIdLeastSigBits", "UnlockIdMostSigBits", "UnlockIdLeastSigBits", "ControllerName", "SoftwareName", "SoftwareVersion", "MachineInfo" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Quaneren.Plotting.Data.ObsoleteChangeInEnableDisableState), global::Quaneren.Plotting.Data.ObsoleteChangeInEnableDisableState.Parser, new[]{ "SystemIdMostSigBits", "SystemIdLeastSigBits", "UnlockIdMostSigBits", "UnlockIdLeastSigBits", "EventTime", "IsEnabled", "SoftwareName", "SoftwareVersion" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Quaneren.Plotting.Data.SoftwareInfo), global::Quaneren.Plotting.Data.SoftwareInfo.Parser, new[]{ "SystemIdMostSigBits", "SystemIdLeastSigBits", "UnlockIdMostSigBits", "UnlockIdLeastSigBits", "EventTime", "IsDataCollectionEnabled", "SoftwareName", "SoftwareVersion" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Quaneren.Plotting.Data.ClientSnapshot), global::Quaneren.Plotting.Data.ClientSnapshot.Parser, new[]{ "SystemIdMostSigBits", "SystemIdLeastSigBits", "UnlockIdMostSigBits", "UnlockIdLeastSigBits", "EventTime", "SystemInfo", "SoftwareInfo", "DiagnosticZipFile", "SoftwareName", "SoftwareVersion" }, null, null, null, null)
          }));
    }
    #endregion

  }
}

#endregion Designer generated code
