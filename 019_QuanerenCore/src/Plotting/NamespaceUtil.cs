namespace Quaneren.Core.Plotting
{
    /// <summary>
    /// XML namespaces of the plot ordering data contracts.
    /// </summary>
    public static class NamespaceUtil
    {
        public const string QuanerenXmlNamespacePlotting = PlottingXmlConstants.DataContractNamespace;
    }
}
