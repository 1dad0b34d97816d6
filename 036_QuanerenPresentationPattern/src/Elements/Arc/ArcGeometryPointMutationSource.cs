/*
 * Holds the arc entity that the arc geometry-point callbacks cast this source back to and read.
 */
using System;
using Quaneren.Core.Entities;

namespace Quaneren.Presentation.Pattern.Elements.Arc
{
	public class ArcGeometryPointMutationSource : GeometryPointMutationSource
	{
		public ArcGeometryPointMutationSource(ArcEntity entity)
		{
			// Null is rejected here, so callbacks reading Entity need no null check.
			Entity =  entity ?? throw new ArgumentNullException(nameof(entity));
		}

		public ArcEntity Entity { get; }
	}
}
