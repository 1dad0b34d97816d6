/*
 * ImportException subtype for PDF opening, content and layer-reading failures.
 */
namespace Quaneren.Conversion.Pdf
{
    public class PdfReadException : ImportException
    {
        public PdfReadException(string message) : base(message)
        {
        }
    }
}
