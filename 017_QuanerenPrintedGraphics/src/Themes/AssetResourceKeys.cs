using System.Windows;

namespace Quaneren.PrintedGraphics.Themes
{
    /// <summary>
    /// Contains static <see cref="ComponentResourceKey"/> objects that are used to identify WPF resources.
    /// Each key is created on first read and then cached; a theme that defines no resource under a key
    /// leaves the editor's default brush in place.
    /// </summary>
    public static class AssetResourceKeys
    {
        private static ComponentResourceKey _markerBorder;

        /// <summary>
        /// Gets a resource key for the border of a fiducial marker.
        /// </summary>
        public static ResourceKey MarkerBorder =>
            _markerBorder ?? (_markerBorder = new ComponentResourceKey(typeof(AssetResourceKeys), nameof(MarkerBorder)));

        private static ComponentResourceKey _masterMarkerBorder;

        /// <summary>
        /// Gets a resource key for the border of the master fiducial marker.
        /// </summary>
        public static ResourceKey MasterMarkerBorder =>
            _masterMarkerBorder ?? (_masterMarkerBorder = new ComponentResourceKey(typeof(AssetResourceKeys), nameof(MasterMarkerBorder)));

        private static ComponentResourceKey _markerBackground;

        /// <summary>
        /// Gets a resource key for the background of a fiducial marker.
        /// </summary>
        public static ResourceKey MarkerBackground =>
            _markerBackground ?? (_markerBackground = new ComponentResourceKey(typeof(AssetResourceKeys), nameof(MarkerBackground)));

        private static ComponentResourceKey _markerForeground;

        /// <summary>
        /// Gets a resource key for the foreground of a fiducial marker.
        /// </summary>
        public static ResourceKey MarkerForeground =>
            _markerForeground ?? (_markerForeground = new ComponentResourceKey(typeof(AssetResourceKeys), nameof(MarkerForeground)));

        private static ComponentResourceKey _missingMarkerBackground;

        /// <summary>
        /// Gets a resource key for the background of a missing fiducial.
        /// </summary>
        public static ResourceKey MissingMarkerBackground =>
            _missingMarkerBackground ?? (_missingMarkerBackground = new ComponentResourceKey(typeof(AssetResourceKeys), nameof(MissingMarkerBackground)));

        private static ComponentResourceKey _missingMarkerBorder;

        /// <summary>
        /// Gets a resource key for the border of a missing fiducial.
        /// </summary>
        public static ResourceKey MissingMarkerBorder =>
            _missingMarkerBorder ?? (_missingMarkerBorder = new ComponentResourceKey(typeof(AssetResourceKeys), nameof(MissingMarkerBorder)));

        private static ComponentResourceKey _falsePositiveMarkerBackground;

        /// <summary>
        /// Gets a resource key for the background of a false positive fiducial.
        /// </summary>
        public static ResourceKey FalsePositiveMarkerBackground =>
            _falsePositiveMarkerBackground ?? (_falsePositiveMarkerBackground = new ComponentResourceKey(typeof(AssetResourceKeys), nameof(FalsePositiveMarkerBackground)));
    }
}
