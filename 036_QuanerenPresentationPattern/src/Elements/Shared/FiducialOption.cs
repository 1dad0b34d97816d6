using System.ComponentModel;

// ReSharper disable CheckNamespace

namespace Quaneren.Presentation.Pattern.Elements.Shared
{
    /// <summary>
    /// Enumerates the different fiducial options for a barcode.
    /// </summary>
    public enum FiducialOption
    {
        /// <summary>
        /// The Description text gives the display label "No".
        /// </summary>
        [Description("No")]
        No,

        /// <summary>
        /// The Description text gives the display label "Yes".
        /// </summary>
        [Description("Yes")]
        Yes
    }
}
