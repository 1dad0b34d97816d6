/*
 * Declares a read-only image name together with its integer width and height.
 */
namespace Quaneren.Presentation.Core.MarkupExtensions {
	public interface IContextWithBindImage {
		string ImageName { get; }
		int ImageWidth { get; }
		int ImageHeight { get; }
	}
}
