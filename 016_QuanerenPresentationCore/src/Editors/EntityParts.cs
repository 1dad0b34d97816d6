using System;

namespace Quaneren.Presentation.Core.Editors
{
    /// <summary>
    /// Defines the rendering visibility and event handling of entity parts. Used when updating entities, altering
    /// rendering and event handling of specific second entities.
    /// </summary>
    [Flags]
    public enum EntityParts
    {
        None = 0,
        Path = 1, // Affects rendering and events of the path entity parts only
        Perimeter = 2, // Affects rendering and events of the perimeter entity parts only
        DynamicEntity = 4, // Affects rendering and event sof the dynamic entity parts only
        /// <summary>
        /// All is Path | Perimeter | DynamicEntity (1 + 2 + 4 = 7); update it when adding a part.
        /// </summary>
        All = 7
    }
}
