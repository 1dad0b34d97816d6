/*
 * Immutable carrier of an image name, width and height that implements IContextWithBindImage, so
 * these three values can be passed to code that expects that interface.
 */
using Quaneren.Core;

namespace Quaneren.Presentation.Core.MarkupExtensions
{
    public class BindImagePseudoContext : ObservableObject, Quaneren.Core.IContextWithBindImage
    {
        public BindImagePseudoContext(string name, int width, int height)
        {
            ImageName = name;
            ImageWidth = width;
            ImageHeight = height;
        }

        public string ImageName { get; }

        public int ImageWidth { get; }

        public int ImageHeight { get; }
    }
}
