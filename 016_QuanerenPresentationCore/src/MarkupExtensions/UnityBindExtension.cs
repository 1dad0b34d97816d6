using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using Unity;

namespace Quaneren.Presentation.Core.MarkupExtensions
{
    /// <summary>
    /// Markup extension class which provides bindings for target services through binding proxies.
    /// </summary>
    [MarkupExtensionReturnType(typeof(object))]
    public class UnityBindExtension : MarkupExtension
    {
        /// <summary>
        /// Creates a new instance of the <see cref="UnityBindExtension">markup extension</see> class.
        /// </summary>
        public UnityBindExtension()
        {
        }

        /// <summary>
        /// Creates a new instance of the <see cref="UnityBindExtension">markup extension</see> class.
        /// </summary>
        public UnityBindExtension(UnityContainer container, Type sourceType)
            : this(container, "", sourceType)
        {
        }

        /// <summary>
        /// Creates a new instance of the <see cref="UnityBindExtension">markup extension</see> class.
        /// </summary>
        public UnityBindExtension(UnityContainer container, string propertyPath, Type sourceType)
        {
            Container = container;
            PropertyPath = propertyPath;
            SourceType = sourceType;
        }

        /// <summary>
        /// Creates a new instance of the <see cref="UnityBindExtension">markup extension</see> class.
        /// </summary>
        public UnityBindExtension(UnityContainer container, string propertyPath, Type sourceType, object fallbackValue) : this(container, propertyPath, sourceType)
        {
            FallbackValue = fallbackValue;
        }

        /// <summary>
        /// Creates a new instance of the <see cref="UnityBindExtension">markup extension</see> class.
        /// </summary>
        public UnityBindExtension(UnityContainer container, string propertyPath, Type sourceType, IValueConverter converter,
            object converterParameter) : this(container, propertyPath, sourceType)
        {
            Converter = converter;
            ConverterParameter = converterParameter;
        }

        /// <summary>
        /// Returns object that is set as value of the target property for this markup extension.
        /// Since the string value comes from XAML file, the <paramref name="serviceProvider"/>
        /// argument defines the context of the XAML file.
        /// From the serviceProvider you could inspect if the string came from resources, style etc.
        /// This in combination wuth binding allows us to do very nice things indeed.
        /// Output value could be instance of the <see cref="MarkupExtension">markup extension</see>.
        /// </summary>
        /// <param name="serviceProvider">Object which can provide services for the markup extension.</param>
        /// <returns>The object value to set on the property where the extension is applied.</returns>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // At design time the container is not available, so nothing is resolved and no value
            // is provided.
            if (DesignerProperties.GetIsInDesignMode(new DependencyObject()))
            {
                return null;
            }

            // Container must be set, or this throws. Resolve creates or returns an instance
            // according to the container's registrations.
            var source = Container.Resolve(SourceType);
            if (source == null)
            {
                return null;
            }

            // An empty path binds to the resolved object itself.
            return new Binding(PropertyPath)
            {
                Source = source,
                Converter = Converter,
                ConverterParameter = ConverterParameter,
                FallbackValue = FallbackValue
            }.ProvideValue(serviceProvider);
        }

        /// <summary>
        /// Container to be of the property.
        /// </summary>
        [ConstructorArgument("container")]
        public UnityContainer Container { get; set; }

        /// <summary>
        /// Path to be of the property.
        /// </summary>
        [ConstructorArgument("propertyPath")]
        public string PropertyPath { get; set; }

        /// <summary>
        /// Source type to be of the property.
        /// </summary>
        [ConstructorArgument("sourceType")]
        public Type SourceType { get; set; }

        /// <summary>
        /// Converter to be of the property.
        /// </summary>
        [ConstructorArgument("converter")]
        public IValueConverter Converter { get; set; }

        /// <summary>
        /// Converter param to be of the property.
        /// </summary>
        [ConstructorArgument("converterParameter")]
        public object ConverterParameter { get; set; }

        /// <summary>
        /// Fallback value when the binding fails
        /// </summary>
        [ConstructorArgument("fallbackValue")]
        public object FallbackValue { get; set; } = DependencyProperty.UnsetValue;
    }
}
