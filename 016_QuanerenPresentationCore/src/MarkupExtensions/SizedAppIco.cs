using System;
using System.Linq;
using System.Windows.Markup;
using System.Windows.Media.Imaging;

namespace Quaneren.Presentation.Core.MarkupExtensions
{
    /// <summary>
    /// Picks one frame from a multi-frame image, such as an .ico file, for display at a given size.
    /// </summary>
    public class SizedAppIco : MarkupExtension
    {
        private string _source;

        public SizedAppIco(string source, int size)
        {
            Source = source;
            Size = size;
        }

        public SizedAppIco()
        {
        }

        public string Source
        {
            get => _source;
            // The setter adds the pack prefix to whatever is assigned, so pass a path relative to
            // the application, for example "Asm;component/app.ico".
            set => _source = "pack://application:,,,/" + value;
        }

        public int Size { set; get; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            var iconImage = BitmapDecoder.Create(new Uri(Source), BitmapCreateOptions.DelayCreation, BitmapCacheOption.Default);
            // Only an exact width match is used; otherwise the smallest frame is chosen.
            // If several frames share the requested width, the first of them is used.
            var frame = iconImage.Frames.FirstOrDefault(f => (int)f.Width == Size) ??
                        iconImage.Frames.OrderBy(f => f.Width).First();
            return frame;
        }
    }
}
