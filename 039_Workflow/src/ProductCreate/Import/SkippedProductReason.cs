/*
 * Pairs a CSV line number with a user-facing message chosen from the resource strings for a
 * LineErrorType. The text is resolved once at construction, so only LineNumber and Reason are kept
 * and the error type itself is not stored. ProductImport creates one of these per rejected or
 * unread row.
 */
using System;
using Workflow.Properties;

namespace Workflow.ProductCreate.Import
{
    using Resources = global::Workflow.Properties.Resources;

    public class SkippedProductReason
    {
        public SkippedProductReason(int lineNumber, LineErrorType type)
        {
            LineNumber = lineNumber;
            // Resolved here so later reads are plain property gets; an error type with no case
            // throws, and inside ProductImport's loop that lands in its catch and fails the whole
            // import.
            Reason = GetReason(type);
        }

        public int LineNumber { get; }
        public string Reason { get; }

        /// <summary>
        /// Maps each error type to exactly one resource string. A new LineErrorType needs its own
        /// case here, otherwise building a reason for it throws ArgumentOutOfRangeException.
        /// </summary>
        private static string GetReason(LineErrorType type)
        {
            switch (type)
            {
                case LineErrorType.LineNotRead:
                    return Resources.LineErrorNotRead;
                case LineErrorType.NoProductIdEntry:
                    return Resources.LineErrorNoProductId;
                case LineErrorType.NoProductNameEntry:
                    return Resources.LineErrorNoProductName;
                case LineErrorType.NoProductTypeEntry:
                    return Resources.LineErrorNoProductType;
                case LineErrorType.NoColumnConfigNameEntry:
                    return Resources.LineErrorNoColumnConfigName;
                case LineErrorType.NoOrderIdColumnNameEntry:
                    return Resources.LineErrorNoOrderId;
                case LineErrorType.NoQuantityColumnNameEntry:
                    return Resources.LineErrorNoQuantity;
                case LineErrorType.NoFileNameEntry:
                    return Resources.LineErrorNoFileName;
                case LineErrorType.InvalidProductId:
                    return Resources.LineErrorInvalidProductId;
                case LineErrorType.InvalidProductName:
                    return Resources.LineErrorInvalidProductName;
                case LineErrorType.InvalidProductType:
                    return Resources.LineErrorInvalidProductType;
                case LineErrorType.ColumnConfigNotFound:
                    return Resources.LineErrorCouldNotFindColumnConfig;
                case LineErrorType.ProjectFileNotFound:
                    return Resources.LineErrorCouldNotFindFile;
                case LineErrorType.OrderIdColumnNotFound:
                    return Resources.LineErrorCouldNotFindOrderId;
                case LineErrorType.QuantityColumnNotFound:
                    return Resources.LineErrorCouldNotFindQuantity;
                default:
                    throw new ArgumentOutOfRangeException(nameof(type), type, null);
            }
        }
    }
}
