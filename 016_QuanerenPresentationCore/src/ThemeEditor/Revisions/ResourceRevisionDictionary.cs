namespace Quaneren.Presentation.Core.ThemeEditor.Revisions
{
    using System.Collections.Generic;

    /// <summary>The resource revision dictionary.</summary>
    public class ResourceRevisionDictionary : Dictionary<UniformTheme, ResourceRevisionCollection>
    {
    }
}
