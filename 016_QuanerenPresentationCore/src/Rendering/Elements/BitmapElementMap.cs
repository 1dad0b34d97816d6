/*
 * Maps each bitmap element to its Direct2D bitmap; Dispose disposes every bitmap value but leaves
 * the entries in place.
 */
using SharpDX.Direct2D1;
using System;
using System.Collections.Generic;

namespace Quaneren.Presentation.Core.Rendering.Elements
{
	public class BitmapElementMap : Dictionary<BitmapElement, Bitmap>, IDisposable
	{
		public void Dispose()
		{
			foreach (KeyValuePair<BitmapElement, Bitmap> pair in this)
			{
				pair.Value.Dispose();
			}
		}
	}
}
