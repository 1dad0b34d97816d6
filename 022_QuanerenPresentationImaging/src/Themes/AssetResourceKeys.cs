using System.Windows;

namespace Quaneren.Presentation.Imaging.Themes
{
    /// <summary>
    /// Contains static <see cref="ComponentResourceKey"/> objects that are used to identify WPF resources.
    /// </summary>
    public static class AssetResourceKeys
    {
        /// <summary>
        /// Created lazily on first read and then cached, so every caller gets the same key object;
        /// the type and the property name together identify the resource.
        /// </summary>
        private static ComponentResourceKey _imageEditorBackground;

        /// <summary>
        /// Gets a resource key for the background of the image editor.
        /// </summary>
        public static ResourceKey ImageEditorBackground =>
            _imageEditorBackground ?? (_imageEditorBackground = new ComponentResourceKey(typeof(AssetResourceKeys), nameof(ImageEditorBackground)));
    }
}
