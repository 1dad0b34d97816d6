/*
 * Forwards exceptions and non-volatile error messages to the core Logger, always passing null for
 * the logger's other argument, so callers supply only the exception or errors.
 */
using Quaneren.Core.Logging;
using System;

namespace Quaneren.Security
{
    internal static class ApplicationLogger
    {
        public static void LogException(Exception exception)
        {
            Quaneren.Core.Logging.Logger.LogException(exception, null);
        }

        public static void LogNonVolatileErrors(params string[] errors)
        {
            Quaneren.Core.Logging.Logger.LogNonVolatileErrors(null, errors);
        }
    }
}
