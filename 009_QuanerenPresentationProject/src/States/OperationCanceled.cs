using System.Windows;
using Quaneren.Presentation.Core.Editors;

namespace Quaneren.Presentation.Project.States
{
    /// <summary>
    /// Represents a <see cref="ProjectEditor"/> state where a user presses the 'Escape' key.
    /// </summary>
    public sealed class OperationCanceled : State
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OperationCanceled"/> class.
        /// </summary>
        public OperationCanceled()
        {
        }
    }
}
