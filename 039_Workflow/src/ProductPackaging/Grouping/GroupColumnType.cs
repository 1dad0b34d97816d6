namespace Workflow.ProductPackaging.Grouping
{
    /// <summary>
    /// Which value of the material trees decides the pattern groups of a packaged file.
    /// </summary>
    public enum GroupColumnType
    {
        Default,
        BinId,
        OrderId,
        Quantity,
        ProductId
    }
}
