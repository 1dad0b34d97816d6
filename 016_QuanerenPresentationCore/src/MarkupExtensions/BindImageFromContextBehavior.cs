/*
 * Watches the attached element's DataContext. When that context implements IContextWithBindImage,
 * it fetches an image through BindImageExtension.Get using the context's ImageName, ImageWidth and
 * ImageHeight, and puts it on the element. The result is either an ImageSource assigned directly
 * or a Binding set on the element's image property. Image, Window and three Uniform controls have
 * their own setters, and other elements fall back to a public static ImageSourceProperty field
 * found by reflection. The image is applied on attach, on each DataContext change, and when an
 * ObservableObject context reports an ImageName change. The behavior passes itself as the service
 * provider, and GetService hands back the associated element.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using Quaneren.Core;
using Quaneren.Presentation.Core.Controls;

namespace Quaneren.Presentation.Core.MarkupExtensions
{
    public class BindImageFromContextBehavior : System.Windows.Interactivity.Behavior<FrameworkElement>, IServiceProvider
    {
        /// <summary>
        /// In each setter, a result that is neither an ImageSource nor a Binding, such as null when
        /// no cache entry matches, leaves the property unchanged.
        /// </summary>
        private void SetOnImage(object result)
        {
            if (AssociatedObject is Image img)
            {
                if (result is ImageSource imgSrc)
                {
                    img.Source = imgSrc;
                }
                if (result is Binding imgBinding)
                {
                    img.SetBinding(Image.SourceProperty, imgBinding);
                }
            }
        }

        private void SetOnWindow(object result)
        {
            if (AssociatedObject is Window window)
            {
                if (result is ImageSource imgSrc)
                {
                    window.Icon = imgSrc;
                }
                if (result is Binding imgBinding)
                {
                    AssociatedObject.SetBinding(Window.IconProperty, imgBinding);
                }
            }
        }

        private void SetOnMenuButton(object result)
        {
            if (AssociatedObject is UniformRibbonMenuButton menuButton)
            {
                if (result is ImageSource imgSrc)
                {
                    menuButton.Icon = imgSrc;
                }
                if (result is Binding imgBinding)
                {
                    AssociatedObject.SetBinding(UniformRibbonMenuButton.IconProperty, imgBinding);
                }
            }
        }

        private void SetOnIconButton(object result)
        {
            if (AssociatedObject is UniformButton button)
            {
                if (result is ImageSource imgSrc)
                {
                    button.Icon = imgSrc;
                }
                if (result is Binding imgBinding)
                {
                    AssociatedObject.SetBinding(UniformButton.IconProperty, imgBinding);
                }
            }
        }

        private void SetOnHeading(object result)
        {
            if (AssociatedObject is UniformHeading heading)
            {
                if (result is ImageSource imgSrc)
                {
                    heading.Icon = imgSrc;
                }
                if (result is Binding imgBinding)
                {
                    AssociatedObject.SetBinding(UniformHeading.IconProperty, imgBinding);
                }
            }
        }

        private static DependencyProperty GetDependencyPropertyByName(Type type, string name)
        {
            // FlattenHierarchy together with Static and Public also finds a field declared on a
            // base class; the result is null if no field exists or it does not hold a
            // DependencyProperty.
            var field = type.GetField(name, System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.FlattenHierarchy);
            return field?.GetValue(null) as DependencyProperty;
        }

        private void TrySetImageOnElement(Quaneren.Core.IContextWithBindImage context)
        {
            var result = BindImageExtension.Get(context.ImageName, context.ImageWidth, context.ImageHeight, this);
            // The first matching case wins, so an element that matches several patterns is handled
            // by the earlier case.
            switch (AssociatedObject)
            {
                case Image _:
                    SetOnImage(result);
                    return;
                case Window _:
                    SetOnWindow(result);
                    return;
                case UniformButton _:
                    SetOnIconButton(result);
                    return;
                case UniformRibbonMenuButton _:
                    SetOnMenuButton(result);
                    return;
                case UniformHeading _:
                    SetOnHeading(result);
                    return;
            }
            // Element types without a dedicated case use a public static ImageSourceProperty field
            // if they have one, and are otherwise skipped.
            var property = GetDependencyPropertyByName(AssociatedObject.GetType(), "ImageSourceProperty");
            if (property == null)
            {
                return;
            }
            if (result is ImageSource imgSrc)
            {
                AssociatedObject.SetValue(property, imgSrc);
            }
            if (result is Binding keyBinding)
            {
                AssociatedObject.SetBinding(property, keyBinding);
            }
        }

        private void DataContext_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only ImageName triggers a refresh; a change to ImageWidth or ImageHeight alone does
            // not re-apply the image.
            if (e.PropertyName == "ImageName")
            {
                if (sender is Quaneren.Core.IContextWithBindImage context)
                {
                    TrySetImageOnElement(context);
                }
            }
        }

        private void TryRegisterPropertyChangeEvent(Quaneren.Core.IContextWithBindImage context, bool register)
        {
            // A context that implements the interface but is not an ObservableObject gets the
            // image once and no later updates.
            if (!(context is ObservableObject observable))
            {
                return;
            }
            if (register)
            {
                observable.PropertyChanged += DataContext_PropertyChanged;
            }
            else
            {
                observable.PropertyChanged -= DataContext_PropertyChanged;
            }
        }

        private void AssociatedObject_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The handler is removed from the old context before it is added to the new one, so
            // replacing the DataContext leaves no subscription behind.
            if (e.OldValue is Quaneren.Core.IContextWithBindImage oldContext)
            {
                TryRegisterPropertyChangeEvent(oldContext, false);
            }

            if (!(e.NewValue is Quaneren.Core.IContextWithBindImage newContext))
            {
                return;
            }
            TryRegisterPropertyChangeEvent(newContext, true);
            // With a blank name the new context is still subscribed, but nothing is set, so the
            // previous image stays on the element.
            if (string.IsNullOrWhiteSpace(newContext.ImageName))
            {
                return;
            }
            TrySetImageOnElement(newContext);
        }

        protected override void OnAttached()
        {
            base.OnAttached();

            // The handler is hooked before the current context is read, so contexts set after
            // attaching are also handled.
            AssociatedObject.DataContextChanged += AssociatedObject_DataContextChanged;
            if (!(AssociatedObject.DataContext is Quaneren.Core.IContextWithBindImage context))
            {
                return;
            }
            TryRegisterPropertyChangeEvent(context, true);
            if (string.IsNullOrWhiteSpace(context.ImageName))
            {
                return;
            }
            TrySetImageOnElement(context);
        }

        protected override void OnDetaching()
        {
            // Only the current DataContext is unsubscribed; earlier ones were already released in
            // AssociatedObject_DataContextChanged.
            if (AssociatedObject.DataContext is Quaneren.Core.IContextWithBindImage context)
            {
                TryRegisterPropertyChangeEvent(context, false);
            }

            AssociatedObject.DataContextChanged -= AssociatedObject_DataContextChanged;

            base.OnDetaching();
        }

        /// <summary>
        /// The requested serviceType is ignored, and the associated element is returned for every
        /// request.
        /// </summary>
        public object GetService(Type serviceType)
        {
            return AssociatedObject;
        }
    }
}
