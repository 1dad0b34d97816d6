/*
 * A mutable list of bitmap descriptions whose Dispose disposes each one and then empties the list.
 */
using System;
using System.Collections.Generic;

namespace Quaneren.Presentation.Core.Rendering.Elements
{
	public class BitmapDescriptions : List<BitmapDescription>, IDisposable
	{
		public void Dispose()
		{
			foreach (BitmapDescription description in this)
			{
				description.Dispose();
			}
			Clear();
		}
	}
}
