/*
 * Pipe handlers. T in the generic form is contravariant, so a handler for object can serve where a
 * handler for string is expected.
 */
namespace Quaneren.Core.IO
{
    public delegate void NamedPipeApiProcessingMethod(NamedPipeBase pipe);

    public delegate void NamedPipeApiProcessingMethod<in T>(NamedPipeBase pipe, T data) where T : class;
}
