/*
 * UnthrownException records the stack trace when it is created, so it has one without being
 * thrown; LayerException carries only a message.
 */
using System;
namespace Quaneren.Core.Exceptions
{
    public class UnthrownException : Exception
    {
        public UnthrownException(string message) : base(message) { StackTrace = Environment.StackTrace; }
        public override string StackTrace { get; }
    }
    
}

namespace Quaneren.Core.Exceptions
{
    public class LayerException : Exception
    {
        public LayerException(string message) : base(message) { }
    }
}
