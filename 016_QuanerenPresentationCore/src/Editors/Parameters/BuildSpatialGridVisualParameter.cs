/*
 * Carries a required SpatialGridBuilder as a parameter object; a null builder throws
 * ArgumentNullException.
 */
using System;
using Quaneren.Presentation.Core.Editors.Nesting;

namespace Quaneren.Presentation.Core.Editors.Parameters
{
	public class BuildSpatialGridVisualParameter
	{
		public BuildSpatialGridVisualParameter(SpatialGridBuilder builder)
		{
			Builder = builder ?? throw new ArgumentNullException(nameof(builder));
		}

		public SpatialGridBuilder Builder { get; }
	}
}
