/*
 * A plugin-internal exception whose message RevolverDialog.Show shows as an error.
 */
using System;

namespace Plugin.Revolver
{
    internal class RevolverException : Exception
    {
        public RevolverException(string message) : base(message)
        {
        }
    }
}
