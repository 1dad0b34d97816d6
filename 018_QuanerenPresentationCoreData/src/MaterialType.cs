using System.ComponentModel;

namespace Quaneren.Presentation.Core.Data
{
    /// <summary>
    /// Specifies the type of material.
    /// </summary>
    public enum MaterialType
    {
        /// <summary>
        /// Flexible material.
        /// </summary>
        [Description("MaterialTypeFlexible")]
        Flexible,

        /// <summary>
        /// Rigid material.
        /// </summary>
        [Description("MaterialTypeRigid")]
        Rigid,

        /// <summary>
        /// Strictly rigid material.
        /// </summary>
        [Description("MaterialTypeStrict")]
        Strict
    }
}
