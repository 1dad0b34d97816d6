/*
 * Bundles an Anchor with a ContinuousEntity on top of the visual and tool host kept by HostSource;
 * both are fixed at construction through get-only properties.
 */
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Anchors;
using Quaneren.Presentation.Core.VisualModel;

namespace Quaneren.Presentation.Core.PatternEditing.DataSources
{
	public class AnchorSource : HostSource
	{
		public AnchorSource(EntityVisual visual, IToolHost host, ContinuousEntity entity, Anchor anchor)
			: base(visual, host)
		{
			Entity = entity;
			Anchor = anchor;
		}


		public ContinuousEntity Entity { get; }

		public Anchor Anchor { get; }
	}
}
