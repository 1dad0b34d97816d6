namespace Workflow.ProductCreate
{
    /// <summary>
    /// What the products tab is doing: nothing chosen yet, creating a new product, creating one from
    /// an existing product, or editing a product.
    /// </summary>
    public enum Mode
    {
        None,
        NotSelected,
        CreateNew,
        Existing,
        Edit
    }
}
