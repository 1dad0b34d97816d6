namespace Workflow.Data.Product
{
    /// <summary>
    /// Kind of product: made of patterns placed by the packaging, or of nests copied as they are.
    /// </summary>
    public enum ProductType
    {
        PatternBased,
        NestBased
    }
}
