namespace Quaneren.Core.Plotting
{
    /// <summary>
    /// XML namespace of the plotting data contracts (tools, tool maps, tool references).
    /// </summary>
    public static class PlottingXmlConstants
    {
        public const string DataContractNamespace = "http://quaneren.com/xml/plotting";

        public const string XmlNamespace = DataContractNamespace;
    }
}
