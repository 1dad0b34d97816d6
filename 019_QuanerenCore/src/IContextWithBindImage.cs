/*
 * Describes a context that exposes a bound image's name, width and height.
 */
namespace Quaneren.Core
{
  public interface IContextWithBindImage
  {
    string ImageName { get; }
    int ImageWidth { get; }
    int ImageHeight { get; }
  }
}
