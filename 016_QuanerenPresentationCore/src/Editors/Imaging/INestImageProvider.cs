using System;
using Quaneren.Core.Nesting;

namespace Quaneren.Presentation.Core.Editors.Imaging
{
	/// <summary>
	/// Keeps the background image of each nest, as a container it owns until the image is removed.
	/// </summary>
	public interface INestImageProvider : IDisposable
	{
		/// <summary>
		/// Null when the nest has no image.
		/// </summary>
		NestImageContainer GetNestImage(Nest nest);

		void AddImageFromFile(Nest nest, string fileName);

		void AddImageFromSource(Nest nest, NestImageContainer container);

		/// <summary>
		/// Hands the container back to the caller, who then owns it.
		/// </summary>
		NestImageContainer RemoveImage(Nest nest);

		bool HasImage(Guid nestId);
	}
}
