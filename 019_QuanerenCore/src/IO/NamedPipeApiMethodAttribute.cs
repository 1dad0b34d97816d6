/*
 * Attribute with no data that can be placed once on a method and is not inherited by overrides.
 */
using System;

namespace Quaneren.Core.IO
{
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = false), System.Reflection.Obfuscation(Exclude = true)]
    public class NamedPipeApiMethodAttribute : Attribute
    {
        public NamedPipeApiMethodAttribute()
        {
        }
    }
}
