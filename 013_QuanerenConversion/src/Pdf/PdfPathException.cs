/*
 * Exception whose message inserts the offending command into the PdfErrorPath resource format.
 */
using System;
using Quaneren.Conversion.Properties;

namespace Quaneren.Conversion.Pdf
{
    public class PdfPathException : Exception
    {
        public PdfPathException(string command) : base(
            string.Format(Resources.PdfErrorPath, command))
        {
        }
    }
}
