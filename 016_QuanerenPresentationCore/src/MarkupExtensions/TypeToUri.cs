/*
 * Builds a Uri by appending a type's full name to the fixed TypeNameIdentifier prefix; the service
 * provider is not used, and Get gives the same result from code.
 */
using System;
using System.Windows.Markup;

namespace Quaneren.Presentation.Core.MarkupExtensions
{
    [MarkupExtensionReturnType(typeof(Uri))]
    public sealed class TypeToUri : MarkupExtension
    {
        public static readonly string TypeNameIdentifier = "http://www.quaneren.example/TypeToUri/";

        public TypeToUri(Type type)
        {
            Type = type;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // Type must be set, because FullName is read from it here.
            return new Uri(TypeNameIdentifier + Type.FullName);
        }

        public static Uri Get(Type type, IServiceProvider serviceProvider)
        {
            return (Uri)new TypeToUri(type).ProvideValue(serviceProvider);
        }

        [ConstructorArgument("type")]
        public Type Type { get; set; }
    }
}
