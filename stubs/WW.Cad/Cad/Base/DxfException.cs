// Stand-in for WW.Cad (no registry serves it): the error the DXF reader and writer raise.
using System;

namespace WW.Cad.Base
{
    /// <summary>
    /// A DXF file could not be read or written.
    /// </summary>
    public class DxfException : Exception
    {
        internal DxfException(string message)
            : base(message)
        {
        }
    }
}
