namespace Quaneren.Core.Plotting
{
    /// <summary>
    /// Constants shared by the plotting model.
    /// </summary>
    public static class PlottingConstants
    {
        /// <summary>
        /// XML namespace of the plotting data contracts; the same one as <see cref="PlottingXmlConstants.DataContractNamespace"/>.
        /// </summary>
        public const string PlottingNamespace = PlottingXmlConstants.DataContractNamespace;
    }
}
