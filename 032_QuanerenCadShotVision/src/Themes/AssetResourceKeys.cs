/*
 * Defines the resource keys that theme XAML and code use to look up shared brushes and cursors.
 * Each key is a ComponentResourceKey built from this type and its own property name. Each is
 * created on first read and cached in a static field, so every later read returns the same
 * instance.
 */
using System.Windows;

namespace Quaneren.CadShotVision.Themes
{
    /// <summary>
    /// Every key pairs typeof(AssetResourceKeys) with its property name through nameof. Renaming a
    /// property therefore changes the resource id, and any resource declared under the old name
    /// stops matching.
    /// </summary>
    public static class AssetResourceKeys
    {
        /// <summary>
        /// The backing fields start null. The ?? in each getter builds the key on first access and
        /// returns the stored one afterwards.
        /// </summary>
        private static ComponentResourceKey _imageEditorBackground;
        public static ResourceKey ImageEditorBackground =>
            _imageEditorBackground ?? (_imageEditorBackground = new ComponentResourceKey(typeof(AssetResourceKeys), nameof(ImageEditorBackground)));
        /// <summary>
        /// Each key follows the same pattern. Whether the field is typed ComponentResourceKey or
        /// ResourceKey, the stored object is always a ComponentResourceKey.
        /// </summary>
        private static ComponentResourceKey _paintToolCursor;
        public static ResourceKey PaintToolCursor =>
            _paintToolCursor ?? (_paintToolCursor = new ComponentResourceKey(typeof(AssetResourceKeys), nameof(PaintToolCursor)));
        /// <summary>
        /// ComponentResourceKey compares by type and id, so a separately built key with the same
        /// type and name resolves to the same resource as this cached one.
        /// </summary>
        private static ResourceKey _colorPickerCursor;
        public static ResourceKey ColorPickerCursor
            => _colorPickerCursor ?? (_colorPickerCursor = new ComponentResourceKey(typeof(AssetResourceKeys), nameof(ColorPickerCursor)));
        private static ResourceKey _colorPickerCursorBorder;
        public static ResourceKey ColorPickerCursorBorder
            => _colorPickerCursorBorder ?? (_colorPickerCursorBorder = new ComponentResourceKey(typeof(AssetResourceKeys), nameof(ColorPickerCursorBorder)));
        /// <summary>
        /// UniformMenuButton keys cover visual states. There is one general foreground key,
        /// background and border keys for normal, hovered and pressed, a
        /// foreground/background/border trio for disabled, and only a border key for focused.
        /// </summary>
        private static ResourceKey _uniformMenuButtonForeground;
        public static ResourceKey UniformMenuButtonForeground
            => _uniformMenuButtonForeground ?? (_uniformMenuButtonForeground = new ComponentResourceKey(typeof(AssetResourceKeys), nameof(UniformMenuButtonForeground)));
        private static ResourceKey _uniformMenuButtonNormalBackground;
        public static ResourceKey UniformMenuButtonNormalBackground
            => _uniformMenuButtonNormalBackground ?? (_uniformMenuButtonNormalBackground = new ComponentResourceKey(typeof(AssetResourceKeys), nameof(UniformMenuButtonNormalBackground)));
        private static ResourceKey _uniformMenuButtonNormalBorderBrush;
        public static ResourceKey UniformMenuButtonNormalBorderBrush
            => _uniformMenuButtonNormalBorderBrush ?? (_uniformMenuButtonNormalBorderBrush = new ComponentResourceKey(typeof(AssetResourceKeys), nameof(UniformMenuButtonNormalBorderBrush)));
        private static ResourceKey _uniformMenuButtonHoveredBackground;
        public static ResourceKey UniformMenuButtonHoveredBackground
            => _uniformMenuButtonHoveredBackground ?? (_uniformMenuButtonHoveredBackground = new ComponentResourceKey(typeof(AssetResourceKeys), nameof(UniformMenuButtonHoveredBackground)));
        private static ResourceKey _uniformMenuButtonHoveredBorderBrush;
        public static ResourceKey UniformMenuButtonHoveredBorderBrush
            => _uniformMenuButtonHoveredBorderBrush ?? (_uniformMenuButtonHoveredBorderBrush = new ComponentResourceKey(typeof(AssetResourceKeys), nameof(UniformMenuButtonHoveredBorderBrush)));
        private static ResourceKey _uniformMenuButtonPressedBackground;
        public static ResourceKey UniformMenuButtonPressedBackground
            => _uniformMenuButtonPressedBackground ?? (_uniformMenuButtonPressedBackground = new ComponentResourceKey(typeof(AssetResourceKeys), nameof(UniformMenuButtonPressedBackground)));
        private static ResourceKey _uniformMenuButtonPressedBorderBrush;
        public static ResourceKey UniformMenuButtonPressedBorderBrush
            => _uniformMenuButtonPressedBorderBrush ?? (_uniformMenuButtonPressedBorderBrush = new ComponentResourceKey(typeof(AssetResourceKeys), nameof(UniformMenuButtonPressedBorderBrush)));
        /// <summary>
        /// Disabled is the only state with a foreground key of its own besides
        /// UniformMenuButtonForeground.
        /// </summary>
        private static ResourceKey _uniformMenuButtonDisabledForeground;
        public static ResourceKey UniformMenuButtonDisabledForeground
            => _uniformMenuButtonDisabledForeground ?? (_uniformMenuButtonDisabledForeground = new ComponentResourceKey(typeof(AssetResourceKeys), nameof(UniformMenuButtonDisabledForeground)));
        private static ResourceKey _uniformMenuButtonDisabledBackground;
        public static ResourceKey UniformMenuButtonDisabledBackground
            => _uniformMenuButtonDisabledBackground ?? (_uniformMenuButtonDisabledBackground = new ComponentResourceKey(typeof(AssetResourceKeys), nameof(UniformMenuButtonDisabledBackground)));
        private static ResourceKey _uniformMenuButtonDisabledBorderBrush;
        public static ResourceKey UniformMenuButtonDisabledBorderBrush
            => _uniformMenuButtonDisabledBorderBrush ?? (_uniformMenuButtonDisabledBorderBrush = new ComponentResourceKey(typeof(AssetResourceKeys), nameof(UniformMenuButtonDisabledBorderBrush)));
        /// <summary>
        /// Focused has just a border brush key, with no background or foreground of its own.
        /// </summary>
        private static ResourceKey _uniformMenuButtonFocusedBorderBrush;
        public static ResourceKey UniformMenuButtonFocusedBorderBrush
            => _uniformMenuButtonFocusedBorderBrush ?? (_uniformMenuButtonFocusedBorderBrush = new ComponentResourceKey(typeof(AssetResourceKeys), nameof(UniformMenuButtonFocusedBorderBrush)));
    }
}
