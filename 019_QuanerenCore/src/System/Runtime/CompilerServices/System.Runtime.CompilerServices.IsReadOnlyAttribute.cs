/*
 * Declares an empty internal IsReadOnlyAttribute in the System.Runtime.CompilerServices namespace.
 */
namespace System.Runtime.CompilerServices
{
    internal sealed class IsReadOnlyAttribute : Attribute
    {
    }
}
