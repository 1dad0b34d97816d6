/*
 * Pairs an image source with a 2D transform; disposing the container disposes the source but not
 * the transform.
 */
using System;
using Quaneren.Core.Geometry;

namespace Quaneren.Presentation.Core.Editors.Imaging
{
	public class NestImageContainer : IDisposable
	{
		public NestImageContainer(INestImageSource source, ITransform2d transform)
		{
			Source = source;
			Transform = transform;
		}

		public INestImageSource Source { get; }

		public ITransform2d Transform { get; }

		public void Dispose()
		{
			Source?.Dispose();
		}
	}
}
