/*
 * Declares an empty, sealed attribute, internal to this assembly and carrying no data.
 */
using System;

namespace Microsoft.CodeAnalysis
{
    internal sealed class EmbeddedAttribute : Attribute
    {
    }
}
