using System;
using System.Windows.Markup;

namespace Quaneren.Presentation.Core.MarkupExtensions
{
    /// <summary>
    /// MarkupExtension used to create an instance of the type provided as an initialization parameter.
    /// The object returned must have a default constructor.
    /// Example; <ProviderType="{New TypeInstantiator}" />
    /// </summary>
    [MarkupExtensionReturnType(typeof(object))]
    public sealed class New : MarkupExtension
    {
        public New(Type type)
        {
            Type = type;
        }

        [ConstructorArgument("type")]
        public Type Type { get; set; }

        /// <summary>
        /// Only a public parameterless constructor is found. Each call builds a new instance, so
        /// every use in markup gets its own object. Type must be set before this runs.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            var information = Type.GetConstructor(Type.EmptyTypes);
            if (information == null)
                throw new InvalidOperationException("Can't instantiate a type without a default constructor.");

            return information.Invoke(null);
        }
    }
}
