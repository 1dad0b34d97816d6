/*
 * Data-contract settings for one PDF layer: its name, the tool it maps to, and whether it is a
 * fiducial and should be imported.
 */
using Quaneren.Core;
using System.Runtime.Serialization;

namespace Quaneren.Conversion.Pdf
{
    [DataContract(Namespace = "http://vendor.example/conversion/Pdf")]
    [System.Reflection.Obfuscation(Exclude = true)]
    [System.Diagnostics.DebuggerDisplay("{DebuggerDisplay,nq}")]
    public class PdfLayerOptions : ObservableObject
    {
        /// <summary>
        /// Defaults use empty strings, not null, and mark the layer as neither fiducial nor
        /// imported.
        /// </summary>
        public static PdfLayerOptions DefaultLayerOptions()
        {
            return new PdfLayerOptions
                {
                LayerName = "",
                ToolName = "",
                IsFiducial = false,
                ShouldImport = false,
                };

        }
        [DataMember]
        public string LayerName { get; set; }

        [DataMember]
        public string ToolName { get; set; }

        [DataMember]
        public bool IsFiducial { get; set; }

        [DataMember]
        public bool ShouldImport { get; set; }
    }
}
