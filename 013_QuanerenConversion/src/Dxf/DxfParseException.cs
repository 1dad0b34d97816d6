/*
 * Turns DXF reading failures into import errors, copying the message and, when built from a
 * DxfException, keeping that exception.
 */
using WW.Cad.Base;

namespace Quaneren.Conversion.Dxf
{
    /// <summary>
    /// Represents errors that occur during Dxf parsing.
    /// </summary>
    public class DxfParseException : ImportException
    {
        /// <summary>
        /// Null when built from a message alone.
        /// </summary>
        public DxfException RootException;

        public DxfParseException(string message)
            : base(message)
        {
        }

        public DxfParseException(DxfException exception)
            : base(exception.Message)
        {
            RootException = exception;
        }
    }
}
