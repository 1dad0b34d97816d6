namespace Workflow.ProductCreate.Import
{
    /// <summary>
    /// Why a line of a product import file was skipped.
    /// </summary>
    public enum LineErrorType
    {
        LineNotRead,
        NoProductIdEntry,
        NoProductNameEntry,
        NoProductTypeEntry,
        NoColumnConfigNameEntry,
        NoOrderIdColumnNameEntry,
        NoQuantityColumnNameEntry,
        NoFileNameEntry,
        InvalidProductId,
        InvalidProductName,
        InvalidProductType,
        ColumnConfigNotFound,
        ProjectFileNotFound,
        OrderIdColumnNotFound,
        QuantityColumnNotFound
    }
}
