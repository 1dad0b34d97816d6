/*
 * Pairs an anchor with a tool map for revising an anchor position; neither is null-checked.
 */
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Anchors;
using Quaneren.Core.Plotting;

namespace Quaneren.Presentation.Pattern.Parameters
{
	public class ReviseAnchorPositionParameter
	{
		public ReviseAnchorPositionParameter(Anchor anchor, ToolMap toolMap)
		{
			Anchor = anchor;
			ToolMap = toolMap;
		}

		public Anchor Anchor { get; }

		public ToolMap ToolMap { get; }
	}
}
