using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.Editors;

namespace Quaneren.Presentation.Core.Editors
{
    /// <summary>
    /// Alignment manager handler interface that contains logic for aligning and distributing <see cref="AlignmentEntityInformation"/>
    /// </summary>
    public interface IAlignmentManager
    {
        /// <summary>
        /// Gets the current retrieved alignment layer from the <see cref="IPatternEditingSource"/> referencing Editing Tool.
        /// </summary>
        AlignmentLayer CurrentAlignmentLayer { get; }

        /// <summary>
        /// Gets the current alignment direction.
        /// </summary>
        AlignmentDirection AlignmentDirection { get; }
    }
}
