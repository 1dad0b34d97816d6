using System;

namespace Quaneren.PatternSmith.DataCollection {
  /// <summary>
  /// Conversions between .NET values and the forms the data collection messages carry: times as
  /// milliseconds since 1970-01-01 UTC, identifiers as the two 64-bit halves of the UUID.
  /// </summary>
  public static class ProtobufExtensions {
    /// <summary>
    /// A time of unspecified kind counts as local time.
    /// </summary>
    public static long ToProtoBuf(this DateTime dateTime) {
      return new DateTimeOffset(dateTime.Kind == DateTimeKind.Utc ? dateTime : dateTime.ToUniversalTime()).ToUnixTimeMilliseconds();
    }

    /// <summary>
    /// The UTC time the milliseconds stand for.
    /// </summary>
    public static DateTime FromProtoBufToDateTime(this long milliseconds) {
      return DateTimeOffset.FromUnixTimeMilliseconds(milliseconds).UtcDateTime;
    }

    /// <summary>
    /// The identifier in network (big-endian) order as it is written out, split in two: index 0
    /// holds the most significant 64 bits, index 1 the least significant.
    /// </summary>
    public static long[] GuidToNetworkOrder(this Guid guid) {
      var hex = guid.ToString("N");
      return new[] { Convert.ToInt64(hex.Substring(0, 16), 16), Convert.ToInt64(hex.Substring(16, 16), 16) };
    }
  }
}
