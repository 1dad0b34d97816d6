using System.Windows.Media;

namespace Quaneren.PatternSmith.Printing
{
    /// <summary>
    /// One rendered print image, handed from the rendering task to the UI thread: the image, the
    /// content type it was drawn with, and its source (the nest for nest images, null for the
    /// patterns image).
    /// </summary>
    public class ImageGenerationResult
    {
        public ImageGenerationResult(ImageSource imageSource, ImageContentType imageType, object source = null)
        {
            ImageSource = imageSource;
            ImageType = imageType;
            Source = source;
        }

        public ImageSource ImageSource { get; }

        public ImageContentType ImageType { get; }

        public object Source { get; }
    }
}
