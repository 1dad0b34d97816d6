using System.ComponentModel;

namespace Quaneren.Presentation.Project.Features.ModifyText
{
    /// <summary>
    /// Defines the various text types that the topic text has.
    /// </summary>
    public enum TextType
    {
        /// <summary>
        /// Regular text.
        /// </summary>
        [Description("Text")]
        Text,

        /// <summary>
        /// Barcode type of text.
        /// </summary>
        [Description("Barcode")]
        Barcode,

        /// <summary>
        /// Font type of text.
        /// </summary>
        [Description("Font")]
        Font,
    }
}
