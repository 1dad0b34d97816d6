using System.IO;

// ReSharper disable once CheckNamespace
namespace Quaneren.Core
{
    public static class StreamExtensions
    {
        /// <summary>
        ///     Convert another stream type to a memory stream.
        /// </summary>
        public static MemoryStream ToMemoryStream(this Stream source)
        {
            var mem = new MemoryStream();
            // A memory stream is rewound so its whole content is copied, not just the part after
            // its current position; other streams are copied from wherever they are.
            if (source is MemoryStream sourceMemStream)
            {
                sourceMemStream.Seek(0, SeekOrigin.Begin);
            }

            source.CopyTo(mem);
            // Rewound so callers can read the copy from the start.
            mem.Seek(0, SeekOrigin.Begin);

            return mem;
        }
    }
}
