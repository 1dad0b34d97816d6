namespace Quaneren.Presentation.Core.Rendering
{
    /// <summary>
    /// Represents a bitmap rendering configuration.
    /// </summary>
    public class BitmapRenderingConfiguration
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BitmapRenderingConfiguration" /> class.
        /// </summary>
        /// <param name="option">The option.</param>
        /// <param name="descriptionProvider">The description provider.</param>
        /// <param name="gridConfiguration">The grid configuration.</param>
        /// <exception cref="System.ArgumentNullException">
        /// descriptionProvider
        /// or
        /// gridConfiguration
        /// </exception>
        public BitmapRenderingConfiguration(GenerateBitmapOption option, BitmapDescriptionProvider descriptionProvider, BitmapGridConfiguration gridConfiguration)
        {
            this.Option = option;
            // Both dependencies are required; the option is not validated, so any value may be
            // stored.
            this.DescriptionProvider = descriptionProvider ?? throw new System.ArgumentNullException(nameof(descriptionProvider));
            this.GridConfiguration = gridConfiguration ?? throw new System.ArgumentNullException(nameof(gridConfiguration));
        }

        /// <summary>
        /// Gets the option.
        /// </summary>
        /// <value>The option.</value>
        public GenerateBitmapOption Option { get; }

        /// <summary>
        /// Gets the description provider.
        /// </summary>
        /// <value>The description provider.</value>
        public BitmapDescriptionProvider DescriptionProvider { get; }

        /// <summary>
        /// Gets the grid configuration.
        /// </summary>
        /// <value>The grid configuration.</value>
        public BitmapGridConfiguration GridConfiguration { get; }
    }
}
