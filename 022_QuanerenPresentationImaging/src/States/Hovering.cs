using System.Collections.Generic;

namespace Quaneren.Presentation.Imaging.States
{
    /// <summary>
    /// Indicates the editor is hovering.
    /// </summary>
    public sealed class Hovering : ViewerNavigation
    {
        #region Public Constructor(s)
        /// <summary>
        /// Constructs a new <see cref="Hovering" />.
        /// </summary>
        public Hovering(List<ElementVisual> visuals)
        {
            // An empty list is allowed; only null is rejected.
            Visuals = visuals ?? throw new System.ArgumentNullException(nameof(visuals));
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Returns the list of <see cref="ElementVisual"/> objects being hovered. 
        /// </summary>
        public List<ElementVisual> Visuals { get; }
        #endregion
    }
}
