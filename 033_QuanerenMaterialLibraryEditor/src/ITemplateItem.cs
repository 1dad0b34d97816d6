namespace Quaneren.MaterialLibrary.Editor
{
    /// <summary>
    /// A material in the editor, or the consolidation of several selected ones; the parent of a
    /// pattern context.
    /// </summary>
    public interface ITemplateItem
    {
    }
}
