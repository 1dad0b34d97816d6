/*
 * Defines one key for each kind of change to a print shot: adding, removing or moving markers and
 * separators, and adding or removing a margin. Keys hold no data and compare only by reference.
 */
namespace Quaneren.PrintedGraphics.Editor
{
    public static class PrintShotChanges
    {
        public static readonly object AddMasterMarker = new object();
        public static readonly object AddMarkers = new object();
        public static readonly object AddApproximateMarkers = new object();
        public static readonly object AddSeparators = new object();
        public static readonly object RemoveMarkers = new object();
        public static readonly object RemoveSeparators = new object();
        public static readonly object MoveMarkers = new object();
        public static readonly object MoveSeparators = new object();
        public static readonly object AddMargin = new object();
        public static readonly object RemoveMargin = new object();
        /// <summary>
        /// Unlike the other keys, InitialElements names no add, remove or move action.
        /// </summary>
        public static readonly object InitialElements = new object();
    }
}
