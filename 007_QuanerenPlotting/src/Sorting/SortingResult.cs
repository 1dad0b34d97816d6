/*
 * Carries the outcome of a sort: a result code, an optional error payload and message, and the
 * sorter when one was produced. ToString picks the most specific text available.
 */
namespace Quaneren.Plotting.Sorting
{
    public class SortingResult
    {
        /// <summary>
        /// A shared instance with no payload, no sorter and an empty message.
        /// </summary>
        public static readonly SortingResult Success = new SortingResult(SortingResultCode.Success, null);

        public SortingResultCode _resultCode;
        public object _errorPayload;
        public Core.Plotting.Sorting.Sorter _sorter;

        public SortingResultCode ResultCode => _resultCode;
        public object ErrorPayload => _errorPayload;
        public Core.Plotting.Sorting.Sorter Sorter => _sorter;
        public string ErrorMessage { get; } 

        /// <summary>
        /// Leaves the payload, sorter and ErrorMessage null.
        /// </summary>
        public SortingResult(SortingResultCode resultCode)
        {
            _resultCode = resultCode;
        }

        public SortingResult(SortingResultCode resultCode, object errorPayload, string message = "", Core.Plotting.Sorting.Sorter sorter = null)
            : this(resultCode)
        {
            _errorPayload = errorPayload;
            ErrorMessage = message;
            _sorter = sorter;
        }
        public SortingResult(Core.Plotting.Sorting.Sorter sorter)
        {
            _resultCode = SortingResultCode.Success;
            _errorPayload = null;
            ErrorMessage = string.Empty;
            _sorter = sorter;
        }

        public override string ToString()
        {
            // Prefers a non-blank message, then the code name when there is no payload, and
            // otherwise the payload's own text. IsNullOrWhiteSpace also covers the null message
            // left by the one-argument constructor.
            if (!string.IsNullOrWhiteSpace(ErrorMessage))
            {
                return ErrorMessage;
            }
            if (_errorPayload == null)
            {
                return _resultCode.ToString();
            }

            return _errorPayload.ToString();
        }
    }
}
