/*
 * Offset preference, Stripe1 or Stripe2. The data contract uses a fixed namespace and writes
 * member names, so renaming a member changes the stored XML.
 */
using System.Reflection;
using System.Runtime.Serialization;

namespace Quaneren.Core.Nesting.Materials.Patterns
{
    [Obfuscation(Exclude = true)]
    [DataContract(Namespace = "http://schemas.example/xml/nesting")]
    public enum StripeOffsetPreference
    {
        [EnumMember]
        Stripe1,
        [EnumMember]
        Stripe2
    }
}
