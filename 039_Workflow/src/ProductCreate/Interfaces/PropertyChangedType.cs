namespace Workflow.ProductCreate.Interfaces
{
    /// <summary>
    /// What happened to a product property.
    /// </summary>
    public enum PropertyChangedType
    {
        Added,
        Removed,
        Updated
    }
}
