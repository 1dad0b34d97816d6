/*
 * Supplies WPF resource keys for the plug-in's cursors and marker colours so theme dictionaries
 * can declare matching keys. Each key is a ComponentResourceKey built from this type and the
 * property's own name. It is created on first access and cached in its backing field, so repeated
 * reads return the same key object.
 */
using System.Windows;

namespace Plugin.HideShot.Themes
{
    public static class AssetResourceKeys
    {
        /// <summary>
        /// The first field is typed ComponentResourceKey and the rest ResourceKey, but every one
        /// holds a ComponentResourceKey.
        /// </summary>
        private static ComponentResourceKey _paintToolCursor;
        private static ResourceKey _colorPickerCursor;
        private static ResourceKey _colorPickerCursorBorder;
        private static ResourceKey _hideMarkerColor;
        private static ResourceKey _backgroundMarkerColor;

        public static ResourceKey PaintToolCursor => _paintToolCursor ?? (_paintToolCursor = new ComponentResourceKey(typeof(AssetResourceKeys), nameof(PaintToolCursor)));
        public static ResourceKey ColorPickerCursor => _colorPickerCursor ?? (_colorPickerCursor = new ComponentResourceKey(typeof(AssetResourceKeys), nameof(ColorPickerCursor)));
        public static ResourceKey ColorPickerCursorBorder => _colorPickerCursorBorder ?? (_colorPickerCursorBorder = new ComponentResourceKey(typeof(AssetResourceKeys), nameof(ColorPickerCursorBorder)));
        public static ResourceKey HideMarkerColor => _hideMarkerColor ?? (_hideMarkerColor = new ComponentResourceKey(typeof(AssetResourceKeys), nameof(HideMarkerColor)));
        public static ResourceKey BackgroundMarkerColor => _backgroundMarkerColor ?? (_backgroundMarkerColor = new ComponentResourceKey(typeof(AssetResourceKeys), nameof(BackgroundMarkerColor)));
    }
}
