using System;
using System.Drawing;

namespace Quaneren.Presentation.Core.Editors.Imaging
{
	/// <summary>
	/// Supplies the photo taken of a nest; null while there is none.
	/// </summary>
	public interface INestImageSource : IDisposable
	{
		Bitmap ProvideImage();
	}
}
