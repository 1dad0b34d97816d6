namespace Workflow.ProductCreate
{
    /// <summary>
    /// How the patterns or nests of a project file are listed while a product is edited.
    /// </summary>
    public enum FileEntryViewMode
    {
        SmallImage,
        Text
    }
}
