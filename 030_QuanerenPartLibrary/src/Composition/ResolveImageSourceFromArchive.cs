/*
 * Attached Guid property for WPF Image elements. When the value changes on an Image, the callback
 * looks up an icon through LibraryManager.Default by the Guid's string form and shows it.
 */
using Quaneren.Core.Entities.Parts;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Quaneren.PartLibrary.Composition
{
    public static class ResolveImageSourceFromArchive
    {
        public static string ArchiveFile { get; set; }

        /// <summary>
        /// The default is Guid.Empty, the same value that clears the image. Bindings are two-way by
        /// default and push each change back at once.
        /// </summary>
        public static readonly DependencyProperty GuidProperty = DependencyProperty.RegisterAttached(
            "Guid",
            typeof(Guid),
            typeof(ResolveImageSourceFromArchive), new FrameworkPropertyMetadata(Guid.Empty, new PropertyChangedCallback(OnGuidChanged))
            {
                BindsTwoWayByDefault = true,
                DefaultUpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged

            });

        /// <summary>
        /// This runs on every change of the attached value, and elements that are not an Image are
        /// ignored. An empty Guid clears the Source. A lookup that returns null leaves whatever
        /// Source was shown before.
        /// </summary>
        private static void OnGuidChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            if (obj is Image image)
            {
                Guid guid = GetGuid(obj);
                if (guid == Guid.Empty)
                {
                    image.Source = null;
                    return;
                }

                ImageSource imageSource = LibraryManager.Default.GetIcon(guid.ToString());
                if (!(imageSource is null))
                {
                    image.Source = imageSource;
                }
            }
        }

        public static Guid GetGuid(DependencyObject obj)
        {
            return (Guid)obj.GetValue(GuidProperty);
        }

        public static void SetGuid(DependencyObject obj, Guid value)
        {
            obj.SetValue(GuidProperty, value);
        }
    }
}
