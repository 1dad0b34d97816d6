/*
 * Seven image output formats, numbered zero to six, with Png first.
 */
namespace Quaneren.Presentation.Core.Rendering
{
    public enum ImageRendererFormat
    {
        Png = 0,
        Gif = 1,
        Ico = 2,
        Jpeg = 3,
        Wmp = 4,
        Tiff = 5,
        Bmp = 6
    }
}
