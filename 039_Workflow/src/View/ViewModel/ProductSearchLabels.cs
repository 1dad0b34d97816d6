namespace Workflow.View.ViewModel
{
    /// <summary>
    /// Which text of a product the search of the product list looks in.
    /// </summary>
    public enum ProductSearchLabels
    {
        Either,
        ProductName,
        ProductId
    }
}
