using System;

namespace Quaneren.MaterialLibrary.Editor
{
    /// <summary>
    /// What may be edited on a material item.
    /// </summary>
    [Flags]
    public enum TemplateItemFlags
    {
        None = 0,
        AllowChangingId = 1
    }
}
