/*
 * Wraps a required ProjectDefinition as a read-only parameter object; null throws
 * ArgumentNullException.
 */
using System;

namespace Quaneren.Presentation.Core.Editors.Parameters
{
	public class RebuildBrushesParameter
	{
		public RebuildBrushesParameter(ProjectDefinition projectDefinition)
		{
			ProjectDefinition = projectDefinition ?? throw new ArgumentNullException(nameof(projectDefinition));
		}

		public ProjectDefinition ProjectDefinition { get; }
	}
}
