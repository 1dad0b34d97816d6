using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Markup;
using Unity;

namespace Quaneren.Presentation.Core.MarkupExtensions
{
    /// <summary>
    /// Markup extension class which provides bindings for target services through binding proxies.
    /// </summary>
    [MarkupExtensionReturnType(typeof(object))]
    public class UnityResolveExtension : MarkupExtension
    {
        /// <summary>
        /// Creates a new instance of the <see cref="UnityResolveExtension">markup extension</see> class.
        /// </summary>
        public UnityResolveExtension()
        {
        }

        /// <summary>
        /// Creates a new instance of the <see cref="UnityResolveExtension">markup extension</see> class.
        /// </summary>
        public UnityResolveExtension(object container, Type targetType)
        {
            Container = container;
            TargetType = targetType;
        }

        /// <summary>
        /// Creates a new instance of the <see cref="UnityResolveExtension">markup extension</see> class.
        /// </summary>
        public UnityResolveExtension(object container, Type targetType, string targetName)
        {
            Container = container;
            TargetType = targetType;
            TargetName = targetName;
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
            // Container is typed as object so XAML can pass any value. Anything that is not a
            // UnityContainer, or a missing TargetType, gives null instead of an exception.
            if (!(Container is UnityContainer container) || TargetType == null ||
                DesignerProperties.GetIsInDesignMode(new DependencyObject()))
            {
                return null;
            }

            // A blank name is treated as unnamed, resolving the default registration.
            return !string.IsNullOrWhiteSpace(TargetName)
                ? ((IUnityContainer)container).Resolve(TargetType, TargetName)
                : container.Resolve(TargetType);
        }

        /// <summary>
        /// Container.
        /// </summary>
        [ConstructorArgument("container")]
        public object Container { get; set; }

        /// <summary>
        /// Target type.
        /// </summary>
        [ConstructorArgument("targetType")]
        public Type TargetType { get; set; }

        /// <summary>
        /// Target name.
        /// </summary>
        [ConstructorArgument("targetName")]
        public string TargetName { get; set; }
    }
}
