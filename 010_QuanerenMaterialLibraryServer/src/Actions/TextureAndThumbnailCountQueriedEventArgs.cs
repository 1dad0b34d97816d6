/*
 * Event data that holds a texture count and a thumbnail count, both set once in the constructor;
 * neither count is range-checked, so negative values pass.
 */
using System;

namespace Quaneren.MaterialLibrary.Server.Actions
{
    public class TextureAndThumbnailCountQueriedEventArgs : EventArgs
    {
        public TextureAndThumbnailCountQueriedEventArgs(int textureCount, int thumbnailCount)
        {
            TextureCount = textureCount;
            ThumbnailCount = thumbnailCount;
        }

        public int TextureCount { get; }

        public int ThumbnailCount { get; }
    }
}
