/*
 * Event data holding two material references, set only by the constructor since both setters are
 * private.
 */
using System;

namespace Quaneren.Core
{
    /// <summary>The current material before and after a change.</summary>
    public class MaterialChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Stores both references as given, with no null check or copy.
        /// </summary>
        public MaterialChangedEventArgs(Material oldMaterial, Material newMaterial)
        {
            Old = oldMaterial;
            New = newMaterial;
        }

        public Material Old { get; private set; }

        public Material New { get; private set; }
    }
}
