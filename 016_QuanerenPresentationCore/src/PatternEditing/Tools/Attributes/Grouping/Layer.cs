namespace Quaneren.Presentation.Core.PatternEditing.Tools.Attributes.Grouping
{
    /// <summary>
    /// This class adds nothing to Quaneren.Core.Layer and only places the type in this namespace.
    /// </summary>
    public class Layer : Quaneren.Core.Layer
    {
    }
}
