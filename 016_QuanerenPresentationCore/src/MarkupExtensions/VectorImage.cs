/*
 * Used on ImageSource-typed dependency properties of FrameworkElements. It looks up ResourceKey
 * from the target element and, when that resource is a Brush, wraps it in a DrawingImage of a
 * rectangle filled with the brush. Every other case returns null: no target information, a wrong
 * target, a blank ResourceKey, a missing resource, or a resource that is not a brush. The lookup
 * happens once, when ProvideValue runs.
 */
using System;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;

namespace Quaneren.Presentation.Core.MarkupExtensions
{
    [MarkupExtensionReturnType(typeof(ImageSource))]
    public class VectorImage : MarkupExtension
    {
        public VectorImage()
        {
        }

        public VectorImage(Uri uriSource)
        {
            UriSource = uriSource;
        }

        public VectorImage(string resourceKey)
        {
            ResourceKey = resourceKey;
        }

        [ConstructorArgument("uriSource")]
        public Uri UriSource { get; set; }

        [ConstructorArgument("ResourceKey")]
        public string ResourceKey { get; set; }

        /// <summary>
        /// The rectangle starts at the origin with the given size and has a null pen, so it has no
        /// outline; at 1x1 the consumer's stretch decides the displayed size.
        /// </summary>
        private static DrawingImage MakeDrawingImage(Brush brush, double width, double height)
        {
            return new DrawingImage(
                new GeometryDrawing(
                    brush,
                    null,
                    new RectangleGeometry(new Rect(0, 0, width, height))
                    )
                );
        }

        private ImageSource MakeImageSourceFromResource(FrameworkElement targetObject)
        {
            // TryFindResource returns null when the key is not found, so the Brush test covers
            // both a missing resource and a resource of another type.
            if (targetObject.TryFindResource(ResourceKey) is Brush brush)
            {
                return MakeDrawingImage(brush, 1, 1);
            }
            return null;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            if (!(serviceProvider.GetService(typeof(System.Windows.Markup.IProvideValueTarget)) is System.Windows.Markup.IProvideValueTarget targetProvider))
            {
                return null;
            }
            if (!(targetProvider.TargetObject is FrameworkElement element))
            {
                return null;
            }

            // The property type must be exactly ImageSource; a property declared with a subclass
            // type gets null.
            if (!(targetProvider.TargetProperty is DependencyProperty dependencyProperty) ||
                dependencyProperty.PropertyType != typeof(ImageSource))
            {
                return null;
            }

            // A null, empty or whitespace ResourceKey yields null.
            if (!string.IsNullOrWhiteSpace(ResourceKey))
            {
                return MakeImageSourceFromResource(element);
            }
            return null;
        }
    }
}
