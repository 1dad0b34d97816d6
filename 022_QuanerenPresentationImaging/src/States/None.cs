using Quaneren.Presentation.Core.Editors;

namespace Quaneren.Presentation.Imaging.States
{
    /// <summary>
    /// Represents the default state of an image editor.
    /// </summary>
    public class None : State
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="None"/> class.
        /// </summary>
        public None()
        {
        }
    }
}
