/*
 * Defines an exception type that carries only a message, handed to Exception.
 */
using System;

namespace Quaneren.Conversion
{
    public class ImportException : Exception
    {
        //Constructor
        public ImportException(string message) 
            : base(message)
        {
        }
    }
}
