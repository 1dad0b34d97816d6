using System.ComponentModel;

namespace Quaneren.Presentation.Core.Data
{
    /// <summary>
    /// Specifies the size of a guide point.
    /// </summary>
    public enum PointSize
    {
        /// <summary>
        /// Small.
        /// </summary>
        [Description("Small")]
        Small,

        /// <summary>
        /// Medium.
        /// </summary>
        [Description("Medium")]
        Medium,

        /// <summary>
        /// Large.
        /// </summary>
        [Description("Large")]
        Large
    }
}
