/*
 * Defines two message classes, CollectionResult and ReportingQuery, that hold plain scalar, string
 * and map values and convert them to and from the protobuf wire format. In each class,
 * InternalWriteTo and CalculateSize must skip the same default-valued fields, so that the computed
 * length matches the bytes actually written. The public MergeFrom(CodedInputStream) hands a parse
 * context to InternalMergeFrom, which dispatches on raw tag numbers. Each class gets its
 * descriptor from DataCollectionApiReflection by position (0 and 1), so the class-to-descriptor
 * link depends on that order. Tags the parser does not recognize are kept in _unknownFields and
 * are written back, compared and hashed along with the known fields.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Quaneren.Plotting.Data {

#region Messages
/// <summary>
/// A false or zero scalar field is left off the wire, and during a merge it cannot overwrite a
/// value that is already set. Absent and default therefore look the same for every field here.
/// </summary>
[global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
public sealed class CollectionResult : pb::IMessage<CollectionResult>
    , pb::IBufferMessage
{
  /// <summary>
  /// A single shared parser for the class; its factory lambda creates a fresh empty instance for
  /// each parse.
  /// </summary>
  private static readonly pb::MessageParser<CollectionResult> _parser = new pb::MessageParser<CollectionResult>(() => new CollectionResult());
  /// <summary>
  /// Stays null until an unrecognized field is read or merged in, so every use either checks for
  /// null or passes it to an UnknownFieldSet helper that accepts null.
  /// </summary>
  private pb::UnknownFieldSet _unknownFields;

  [global::System.Diagnostics.DebuggerNonUserCode]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public static pb::MessageParser<CollectionResult> Parser { get { return _parser; } }

  [global::System.Diagnostics.DebuggerNonUserCode]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public static pbr::MessageDescriptor Descriptor {
    // Position 0 in the file descriptor's message list is what ties this class to its schema.
    get { return global::Quaneren.Plotting.Data.DataCollectionApiReflection.Descriptor.MessageTypes[0]; }
  }

  [global::System.Diagnostics.DebuggerNonUserCode]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  pbr::MessageDescriptor pb::IMessage.Descriptor {
    get { return Descriptor; }
  }

  [global::System.Diagnostics.DebuggerNonUserCode]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public CollectionResult() {
  }

  /// <summary>
  /// Scalars are copied by value. The map and unknown fields are cloned, so the copy and the source
  /// do not share entries that later edits could change.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCode]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public CollectionResult(CollectionResult other) : this() {
    hasSystemInfo_ = other.hasSystemInfo_;
    collectionType_ = other.collectionType_;
    disableUntil_ = other.disableUntil_;
    whatIsCollected_ = other.whatIsCollected_.Clone();
    clientSnapshotIntervalDays_ = other.clientSnapshotIntervalDays_;
    _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCode]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public CollectionResult Clone() {
    return new CollectionResult(this);
  }

  /// <summary>Field number for the "has_system_info" field.</summary>
  public const int HasSystemInfoFieldNumber = 1;
  private bool hasSystemInfo_;
  [global::System.Diagnostics.DebuggerNonUserCode]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public bool HasSystemInfo {
    get { return hasSystemInfo_; }
    set {
      hasSystemInfo_ = value;
    }
  }

  /// <summary>Field number for the "collection_type" field.</summary>
  public const int CollectionTypeFieldNumber = 2;
  /// <summary>
  /// Held as a plain long rather than an enum, so any 64-bit value is stored and sent without being
  /// checked.
  /// </summary>
  private long collectionType_;
  [global::System.Diagnostics.DebuggerNonUserCode]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public long CollectionType {
    get { return collectionType_; }
    set {
      collectionType_ = value;
    }
  }

  /// <summary>Field number for the "disable_until" field.</summary>
  public const int DisableUntilFieldNumber = 3;
  /// <summary>
  /// Stored and sent as a raw long; nothing in this class gives it a unit or range.
  /// </summary>
  private long disableUntil_;
  [global::System.Diagnostics.DebuggerNonUserCode]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public long DisableUntil {
    get { return disableUntil_; }
    set {
      disableUntil_ = value;
    }
  }

  /// <summary>Field number for the "what_is_collected" field.</summary>
  public const int WhatIsCollectedFieldNumber = 4;
  /// <summary>
  /// The codec's tags follow (field number &lt;&lt; 3) | wire type. Key tag 10 is field 1 with wire
  /// type 2, value tag 18 is field 2 with wire type 2, and entry tag 34 is field 4 with wire type 2
  /// (4*8+2).
  /// </summary>
  private static readonly pbc::MapField<string, string>.Codec _map_whatIsCollected_codec
      = new pbc::MapField<string, string>.Codec(pb::FieldCodec.ForString(10), pb::FieldCodec.ForString(18), 34);
  /// <summary>
  /// Readonly and exposed without a setter, so callers edit the map in place, and merging adds
  /// entries instead of replacing the map.
  /// </summary>
  private readonly pbc::MapField<string, string> whatIsCollected_ = new pbc::MapField<string, string>();
  [global::System.Diagnostics.DebuggerNonUserCode]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public pbc::MapField<string, string> WhatIsCollected {
    get { return whatIsCollected_; }
  }

  /// <summary>Field number for the "client_snapshot_interval_days" field.</summary>
  public const int ClientSnapshotIntervalDaysFieldNumber = 5;
  private int clientSnapshotIntervalDays_;
  [global::System.Diagnostics.DebuggerNonUserCode]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public int ClientSnapshotIntervalDays {
    get { return clientSnapshotIntervalDays_; }
    set {
      clientSnapshotIntervalDays_ = value;
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCode]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public override bool Equals(object other) {
    return Equals(other as CollectionResult);
  }

  /// <summary>
  /// Checks fields in declaration order and stops at the first difference. The map is compared by
  /// contents. object.Equals on the unknown fields treats two nulls as equal and one null as
  /// unequal.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCode]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public bool Equals(CollectionResult other) {
    if (ReferenceEquals(other, null)) {
      return false;
    }
    if (ReferenceEquals(other, this)) {
      return true;
    }
    if (HasSystemInfo != other.HasSystemInfo) return false;
    if (CollectionType != other.CollectionType) return false;
    if (DisableUntil != other.DisableUntil) return false;
    if (!WhatIsCollected.Equals(other.WhatIsCollected)) return false;
    if (ClientSnapshotIntervalDays != other.ClientSnapshotIntervalDays) return false;
    return Equals(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCode]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public override int GetHashCode() {
    // Starts at 1 and XORs in only non-default scalars, matching what gets serialized. The map
    // hash is always included. So an all-default message with no unknown fields hashes to 1 XOR
    // the empty map's hash.
    int hash = 1;
    if (HasSystemInfo != false) hash ^= HasSystemInfo.GetHashCode();
    if (CollectionType != 0L) hash ^= CollectionType.GetHashCode();
    if (DisableUntil != 0L) hash ^= DisableUntil.GetHashCode();
    hash ^= WhatIsCollected.GetHashCode();
    if (ClientSnapshotIntervalDays != 0) hash ^= ClientSnapshotIntervalDays.GetHashCode();
    if (_unknownFields != null) {
      hash ^= _unknownFields.GetHashCode();
    }
    return hash;
  }

  [global::System.Diagnostics.DebuggerNonUserCode]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public override string ToString() {
    // Produces a JSON-style diagnostic string, so field names appear in their JSON form.
    return pb::JsonFormatter.ToDiagnosticString(this);
  }

  [global::System.Diagnostics.DebuggerNonUserCode]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public void WriteTo(pb::CodedOutputStream output) {
    // WriteRawMessage sets up a write context and ends up calling InternalWriteTo below.
    output.WriteRawMessage(this);
  }

  [global::System.Diagnostics.DebuggerNonUserCode]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
    // Each raw tag is one byte. 8 is field 1 varint, 16 is field 2, 24 is field 3 and 40 is field
    // 5, all varints. A default value writes neither tag nor payload.
    if (HasSystemInfo != false) {
      output.WriteRawTag(8);
      output.WriteBool(HasSystemInfo);
    }
    if (CollectionType != 0L) {
      output.WriteRawTag(16);
      output.WriteInt64(CollectionType);
    }
    if (DisableUntil != 0L) {
      output.WriteRawTag(24);
      output.WriteInt64(DisableUntil);
    }
    // Written between fields 3 and 5, which keeps the output in field-number order. An empty map
    // writes nothing, and each entry is written as its own tag-34 record.
    whatIsCollected_.WriteTo(ref output, _map_whatIsCollected_codec);
    if (ClientSnapshotIntervalDays != 0) {
      output.WriteRawTag(40);
      output.WriteInt32(ClientSnapshotIntervalDays);
    }
    // Preserved unknown fields go last, so a message that was parsed and then rewritten keeps data
    // this class does not model.
    if (_unknownFields != null) {
      _unknownFields.WriteTo(ref output);
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCode]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public int CalculateSize() {
    // Must test exactly the same conditions as InternalWriteTo. If one of them changed alone, the
    // size prefixes computed from this value would not match the bytes written.
    int size = 0;
    if (HasSystemInfo != false) {
      // One tag byte plus one byte for the bool varint, since true encodes as 0x01.
      size += 1 + 1;
    }
    if (CollectionType != 0L) {
      // The varint length depends on magnitude. For example, 300 needs 2 bytes, so field 2 holding
      // 300 adds 1 + 2 = 3.
      size += 1 + pb::CodedOutputStream.ComputeInt64Size(CollectionType);
    }
    if (DisableUntil != 0L) {
      size += 1 + pb::CodedOutputStream.ComputeInt64Size(DisableUntil);
    }
    size += whatIsCollected_.CalculateSize(_map_whatIsCollected_codec);
    if (ClientSnapshotIntervalDays != 0) {
      // A negative int32 is sign-extended when written, so -1 takes 10 payload bytes and adds 11
      // in total.
      size += 1 + pb::CodedOutputStream.ComputeInt32Size(ClientSnapshotIntervalDays);
    }
    if (_unknownFields != null) {
      size += _unknownFields.CalculateSize();
    }
    return size;
  }

  [global::System.Diagnostics.DebuggerNonUserCode]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public void MergeFrom(CollectionResult other) {
    // Merging from null does nothing and returns without changing this instance.
    if (other == null) {
      return;
    }
    // Only non-default source values are copied, so a merge can never reset a field back to false
    // or 0. Map entries are added, and a key that already exists takes the other message's value.
    if (other.HasSystemInfo != false) {
      HasSystemInfo = other.HasSystemInfo;
    }
    if (other.CollectionType != 0L) {
      CollectionType = other.CollectionType;
    }
    if (other.DisableUntil != 0L) {
      DisableUntil = other.DisableUntil;
    }
    whatIsCollected_.MergeFrom(other.whatIsCollected_);
    if (other.ClientSnapshotIntervalDays != 0) {
      ClientSnapshotIntervalDays = other.ClientSnapshotIntervalDays;
    }
    _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCode]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public void MergeFrom(pb::CodedInputStream input) {
    // ReadRawMessage creates the parse context and drives InternalMergeFrom.
    input.ReadRawMessage(this);
  }

  [global::System.Diagnostics.DebuggerNonUserCode]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
    uint tag;
    // ReadTag returns 0 at the end of the input, which ends the loop. A tag with wire type 4 (end
    // group) makes the method return early without error.
    while ((tag = input.ReadTag()) != 0) {
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      // The split at 16 only narrows which comparisons run. A known field number with an
      // unexpected wire type, such as tag 17, matches nothing and is stored as unknown.
      if (tag <= 16) {
        if (tag == 8) {
          HasSystemInfo = input.ReadBool();
          continue;
        }
        if (tag == 16) {
          CollectionType = input.ReadInt64();
          continue;
        }
      } else {
        if (tag == 24) {
          DisableUntil = input.ReadInt64();
          continue;
        }
        if (tag == 34) {
          // Each entry arrives as a separate tag-34 record. AddEntriesFrom reads one record per
          // call, so repeated records build up the map.
          whatIsCollected_.AddEntriesFrom(ref input, _map_whatIsCollected_codec);
          continue;
        }
        if (tag == 40) {
          ClientSnapshotIntervalDays = input.ReadInt32();
          continue;
        }
      }
      // Any unmatched tag, together with its payload, is kept here instead of being dropped, so it
      // can be written out again.
      _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
    }
  }
}

/// <summary>
/// Holds a string and four independent long values. Nothing in this class combines the longs or
/// checks them against each other.
/// </summary>
[global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
public sealed class ReportingQuery : pb::IMessage<ReportingQuery>
    , pb::IBufferMessage
{
  private static readonly pb::MessageParser<ReportingQuery> _parser = new pb::MessageParser<ReportingQuery>(() => new ReportingQuery());
  private pb::UnknownFieldSet _unknownFields;

  [global::System.Diagnostics.DebuggerNonUserCode]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public static pb::MessageParser<ReportingQuery> Parser { get { return _parser; } }

  [global::System.Diagnostics.DebuggerNonUserCode]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public static pbr::MessageDescriptor Descriptor {
    // Position 1 in the file descriptor's message list.
    get { return global::Quaneren.Plotting.Data.DataCollectionApiReflection.Descriptor.MessageTypes[1]; }
  }

  [global::System.Diagnostics.DebuggerNonUserCode]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  pbr::MessageDescriptor pb::IMessage.Descriptor {
    get { return Descriptor; }
  }

  [global::System.Diagnostics.DebuggerNonUserCode]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public ReportingQuery() {
  }

  [global::System.Diagnostics.DebuggerNonUserCode]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public ReportingQuery(ReportingQuery other) : this() {
    // The string is copied by reference, which is enough because .NET strings are immutable.
    message_ = other.message_;
    systemIdMostSigBits_ = other.systemIdMostSigBits_;
    systemIdLeastSigBits_ = other.systemIdLeastSigBits_;
    unlockIdMostSigBits_ = other.unlockIdMostSigBits_;
    unlockIdLeastSigBits_ = other.unlockIdLeastSigBits_;
    _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCode]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public ReportingQuery Clone() {
    return new ReportingQuery(this);
  }

  /// <summary>Field number for the "message" field.</summary>
  public const int MessageFieldNumber = 1;
  /// <summary>
  /// Starts as "" so that Message is never null. Length checks elsewhere rely on this, and the
  /// setter keeps it true by throwing ArgumentNullException on null.
  /// </summary>
  private string message_ = "";
  [global::System.Diagnostics.DebuggerNonUserCode]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public string Message {
    get { return message_; }
    set {
      message_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  /// <summary>Field number for the "system_id_most_sig_bits" field.</summary>
  public const int SystemIdMostSigBitsFieldNumber = 2;
  private long systemIdMostSigBits_;
  [global::System.Diagnostics.DebuggerNonUserCode]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public long SystemIdMostSigBits {
    get { return systemIdMostSigBits_; }
    set {
      systemIdMostSigBits_ = value;
    }
  }

  /// <summary>Field number for the "system_id_least_sig_bits" field.</summary>
  public const int SystemIdLeastSigBitsFieldNumber = 3;
  private long systemIdLeastSigBits_;
  [global::System.Diagnostics.DebuggerNonUserCode]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public long SystemIdLeastSigBits {
    get { return systemIdLeastSigBits_; }
    set {
      systemIdLeastSigBits_ = value;
    }
  }

  /// <summary>Field number for the "unlock_id_most_sig_bits" field.</summary>
  public const int UnlockIdMostSigBitsFieldNumber = 4;
  private long unlockIdMostSigBits_;
  [global::System.Diagnostics.DebuggerNonUserCode]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public long UnlockIdMostSigBits {
    get { return unlockIdMostSigBits_; }
    set {
      unlockIdMostSigBits_ = value;
    }
  }

  /// <summary>Field number for the "unlock_id_least_sig_bits" field.</summary>
  public const int UnlockIdLeastSigBitsFieldNumber = 5;
  private long unlockIdLeastSigBits_;
  [global::System.Diagnostics.DebuggerNonUserCode]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public long UnlockIdLeastSigBits {
    get { return unlockIdLeastSigBits_; }
    set {
      unlockIdLeastSigBits_ = value;
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCode]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public override bool Equals(object other) {
    return Equals(other as ReportingQuery);
  }

  [global::System.Diagnostics.DebuggerNonUserCode]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public bool Equals(ReportingQuery other) {
    if (ReferenceEquals(other, null)) {
      return false;
    }
    if (ReferenceEquals(other, this)) {
      return true;
    }
    // String inequality here is an ordinal, case-sensitive comparison.
    if (Message != other.Message) return false;
    if (SystemIdMostSigBits != other.SystemIdMostSigBits) return false;
    if (SystemIdLeastSigBits != other.SystemIdLeastSigBits) return false;
    if (UnlockIdMostSigBits != other.UnlockIdMostSigBits) return false;
    if (UnlockIdLeastSigBits != other.UnlockIdLeastSigBits) return false;
    return Equals(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCode]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public override int GetHashCode() {
    int hash = 1;
    // An empty string is skipped here just as it is on the wire, so an empty Message leaves the
    // hash unchanged.
    if (Message.Length != 0) hash ^= Message.GetHashCode();
    if (SystemIdMostSigBits != 0L) hash ^= SystemIdMostSigBits.GetHashCode();
    if (SystemIdLeastSigBits != 0L) hash ^= SystemIdLeastSigBits.GetHashCode();
    if (UnlockIdMostSigBits != 0L) hash ^= UnlockIdMostSigBits.GetHashCode();
    if (UnlockIdLeastSigBits != 0L) hash ^= UnlockIdLeastSigBits.GetHashCode();
    if (_unknownFields != null) {
      hash ^= _unknownFields.GetHashCode();
    }
    return hash;
  }

  [global::System.Diagnostics.DebuggerNonUserCode]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public override string ToString() {
    return pb::JsonFormatter.ToDiagnosticString(this);
  }

  [global::System.Diagnostics.DebuggerNonUserCode]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public void WriteTo(pb::CodedOutputStream output) {
    output.WriteRawMessage(this);
  }

  [global::System.Diagnostics.DebuggerNonUserCode]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
    // Tag 10 is field 1 with wire type 2 (length-delimited). Tags 16, 24, 32 and 40 are fields 2
    // to 5 as varints.
    if (Message.Length != 0) {
      output.WriteRawTag(10);
      output.WriteString(Message);
    }
    if (SystemIdMostSigBits != 0L) {
      output.WriteRawTag(16);
      output.WriteInt64(SystemIdMostSigBits);
    }
    if (SystemIdLeastSigBits != 0L) {
      output.WriteRawTag(24);
      output.WriteInt64(SystemIdLeastSigBits);
    }
    if (UnlockIdMostSigBits != 0L) {
      output.WriteRawTag(32);
      output.WriteInt64(UnlockIdMostSigBits);
    }
    if (UnlockIdLeastSigBits != 0L) {
      output.WriteRawTag(40);
      output.WriteInt64(UnlockIdLeastSigBits);
    }
    if (_unknownFields != null) {
      _unknownFields.WriteTo(ref output);
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCode]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public int CalculateSize() {
    int size = 0;
    if (Message.Length != 0) {
      // ComputeStringSize counts the length prefix plus the UTF-8 bytes. For example, "abc" adds 1
      // tag + 1 length + 3 bytes = 5.
      size += 1 + pb::CodedOutputStream.ComputeStringSize(Message);
    }
    if (SystemIdMostSigBits != 0L) {
      // A negative long always takes 10 varint bytes, so -1 adds 11, while 1 adds 2.
      size += 1 + pb::CodedOutputStream.ComputeInt64Size(SystemIdMostSigBits);
    }
    if (SystemIdLeastSigBits != 0L) {
      size += 1 + pb::CodedOutputStream.ComputeInt64Size(SystemIdLeastSigBits);
    }
    if (UnlockIdMostSigBits != 0L) {
      size += 1 + pb::CodedOutputStream.ComputeInt64Size(UnlockIdMostSigBits);
    }
    if (UnlockIdLeastSigBits != 0L) {
      size += 1 + pb::CodedOutputStream.ComputeInt64Size(UnlockIdLeastSigBits);
    }
    if (_unknownFields != null) {
      size += _unknownFields.CalculateSize();
    }
    return size;
  }

  [global::System.Diagnostics.DebuggerNonUserCode]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public void MergeFrom(ReportingQuery other) {
    if (other == null) {
      return;
    }
    // An empty Message in the source does not clear this one, so the same no-reset rule applies as
    // for the scalars.
    if (other.Message.Length != 0) {
      Message = other.Message;
    }
    if (other.SystemIdMostSigBits != 0L) {
      SystemIdMostSigBits = other.SystemIdMostSigBits;
    }
    if (other.SystemIdLeastSigBits != 0L) {
      SystemIdLeastSigBits = other.SystemIdLeastSigBits;
    }
    if (other.UnlockIdMostSigBits != 0L) {
      UnlockIdMostSigBits = other.UnlockIdMostSigBits;
    }
    if (other.UnlockIdLeastSigBits != 0L) {
      UnlockIdLeastSigBits = other.UnlockIdLeastSigBits;
    }
    _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCode]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public void MergeFrom(pb::CodedInputStream input) {
    input.ReadRawMessage(this);
  }

  [global::System.Diagnostics.DebuggerNonUserCode]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
    uint tag;
    while ((tag = input.ReadTag()) != 0) {
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      // Tags 10 and 16 are handled in the lower branch. Tags 24, 32 and 40 are handled in the
      // upper one.
      if (tag <= 16) {
        if (tag == 10) {
          Message = input.ReadString();
          continue;
        }
        if (tag == 16) {
          SystemIdMostSigBits = input.ReadInt64();
          continue;
        }
      } else {
        if (tag == 24) {
          SystemIdLeastSigBits = input.ReadInt64();
          continue;
        }
        if (tag == 32) {
          UnlockIdMostSigBits = input.ReadInt64();
          continue;
        }
        if (tag == 40) {
          UnlockIdLeastSigBits = input.ReadInt64();
          continue;
        }
      }
      // Anything unmatched goes to unknown fields, just as in CollectionResult, and is serialized
      // again after the known fields.
      _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
    }
  }
}

#endregion

}

#endregion Designer generated code
