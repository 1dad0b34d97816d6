namespace Quaneren.Presentation.Core.Rendering
{
    using System;

    /// <summary>
    /// Represents a bitmap grid configuration.
    /// </summary>
    public class BitmapGridConfiguration
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BitmapGridConfiguration" /> class.
        /// </summary>
        /// <param name="backgroundRows">The background rows.</param>
        /// <param name="backgroundColumns">The background columns.</param>
        /// <param name="foregroundRows">The foreground rows.</param>
        /// <param name="foregroundColumns">The foreground columns.</param>
        /// <param name="isGridAtOrigin">The is grid at origin.</param>
        /// <exception cref="System.ArgumentException">Rows must be greater then 1 and an odd number.</exception>
        public BitmapGridConfiguration(int backgroundRows, int backgroundColumns, int foregroundRows, int foregroundColumns, bool isGridAtOrigin = false)
        {
            // Zero or negative counts pass and turn off the grid, while positive counts must be
            // odd; for example 3 passes, 4 throws, 1 passes but is below the 2 needed to build a
            // grid.
            if (backgroundRows > 0 && backgroundRows % 2 == 0)
            {
                throw new ArgumentException("Rows must be greater then 1 and an odd number.");
            }

            if (backgroundColumns > 0 && backgroundColumns % 2 == 0)
            {
                throw new ArgumentException("Columns must be greater then 1 and an odd number.");
            }

            if (foregroundRows > 0 && foregroundRows % 2 == 0)
            {
                throw new ArgumentException("Rows must be greater then 1 and an odd number.");
            }

            if (foregroundColumns > 0 && foregroundColumns % 2 == 0)
            {
                throw new ArgumentException("Columns must be greater then 1 and an odd number.");
            }

            this.BackgroundRows = backgroundRows;
            this.BackgroundColumns = backgroundColumns;
            this.ForegroundRows = foregroundRows;
            this.ForegroundColumns = foregroundColumns;
            this.IsGridAtOrigin = isGridAtOrigin;
        }

        /// <summary>
        /// Gets the background rows.
        /// </summary>
        /// <value>The background rows.</value>
        public int BackgroundRows { get; }

        /// <summary>
        /// Gets the background columns.
        /// </summary>
        /// <value>The background columns.</value>
        public int BackgroundColumns { get; }

        /// <summary>
        /// Gets a value indicating whether [should build background grid].
        /// </summary>
        /// <value><c>true</c> if [should build background grid]; otherwise, <c>false</c>.</value>
        public bool IsBuildingBackgroundGrid => this.BackgroundRows >= 2 && this.BackgroundColumns >= 2;

        /// <summary>
        /// Gets the foreground rows.
        /// </summary>
        /// <value>The foreground rows.</value>
        public int ForegroundRows { get; }

        /// <summary>
        /// Gets the foreground columns.
        /// </summary>
        /// <value>The foreground columns.</value>
        public int ForegroundColumns { get; }

        /// <summary>
        /// Gets a value indicating whether [should build foreground grid].
        /// </summary>
        /// <value><c>true</c> if [should build foreground grid]; otherwise, <c>false</c>.</value>
        public bool IsBuildingForegroundGrid => this.ForegroundRows >= 2 && this.ForegroundColumns >= 2;

        /// <summary>
        /// Gets a value indicating whether [is grid at origin].
        /// </summary>
        /// <value><c>true</c> if [is grid at origin]; otherwise, <c>false</c>.</value>
        public bool IsGridAtOrigin { get; }

        /// <summary>
        /// Gets the default BitmapGridConfiguration.
        /// </summary>
        public static BitmapGridConfiguration Default => new BitmapGridConfiguration(0, 0, 0, 0);

        /// <summary>
        /// Gets the default background grid.
        /// </summary>
        public static BitmapGridConfiguration Background3 => new BitmapGridConfiguration(3, 3, 0, 0);

        /// <summary>
        /// Gets the default foreground grid.
        /// </summary>
        public static BitmapGridConfiguration Foreground3 => new BitmapGridConfiguration(0, 0, 3, 3);

        /// <summary>
        /// Gets the default background and foreground grid.
        /// </summary>
        public static BitmapGridConfiguration Both3 => new BitmapGridConfiguration(3, 3, 3, 3);
    }
}
