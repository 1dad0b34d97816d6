namespace Quaneren.Core.Plotting.Printing
{
    /// <summary>
    /// Defines the image code data variables.
    /// </summary>
    public class ImageCodeData
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ImageCodeData"/> class.
        /// </summary>
        /// <param name="width">
        /// The width.
        /// </param>
        /// <param name="height">
        /// The height.
        /// </param>
        /// <param name="code">
        /// The code.
        /// </param>
        public ImageCodeData(int width, int height, string code)
        {
            Width = width;
            Code = code;

            // Height is rounded up to a whole number of 8-dot bytes so each column packs evenly:
            // 20 becomes 24, which is 3 bytes, while 16 stays 16.
            var actualHeight = height;
            var skipDots = actualHeight % 8;
            if (skipDots != 0)
            {
                actualHeight += 8 - skipDots;
            }

            Height = actualHeight;
            HeightInBytes = actualHeight / 8;
        }

        /// <summary>
        /// Gets the width.
        /// </summary>
        public int Width { get; private set; }

        /// <summary>
        /// Gets the height.
        /// </summary>
        public int Height { get; private set; }

        /// <summary>
        /// Gets the height in number of bytes.
        /// </summary>
        public int HeightInBytes { get; private set; }

        /// <summary>
        /// Gets the byte count.
        /// </summary>
        public int ByteCount
        {
            get
            {
                // One byte column per dot of width, so a 100-wide, 24-high image takes 3 × 100 =
                // 300 bytes.
                return HeightInBytes * Width;
            }
        }

        /// <summary>
        /// Gets the code.
        /// </summary>
        public string Code { get; private set; }
    }
}
