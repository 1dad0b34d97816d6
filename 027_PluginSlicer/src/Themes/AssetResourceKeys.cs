/*
 * Defines five string keys, each equal to its field name, for slice stroke resources in the plain,
 * selected, locked, locked-and-selected and read-only states.
 */
namespace Plugin.Slicer.Themes
{
    public static class AssetResourceKeys
    {
        public static readonly string SliceStroke = "SliceStroke";
        public static readonly string SliceSelectedStroke = "SliceSelectedStroke";
        public static readonly string SliceLockedStroke = "SliceLockedStroke";
        public static readonly string SliceLockedSelectedStroke = "SliceLockedSelectedStroke";
        public static readonly string SliceReadOnlyStroke = "SliceReadOnlyStroke";
    }
}
