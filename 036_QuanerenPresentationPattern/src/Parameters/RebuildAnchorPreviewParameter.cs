/*
 * Bundles what rebuilding the anchor preview needs: continuous entities, the anchor, the tool map,
 * unit settings and label visibility. The parameterless constructor gives an empty entity list and
 * leaves the other properties at their defaults.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Anchors;
using Quaneren.Core.Plotting;
using Quaneren.Presentation.Core.Data;

namespace Quaneren.Presentation.Pattern.Parameters
{
	public class RebuildAnchorPreviewParameter
	{
		public RebuildAnchorPreviewParameter()
		{
			// Entities is never null, even without any input.
			Entities = new ReadOnlyCollection<ContinuousEntity>(new List<ContinuousEntity>());
		}

		public RebuildAnchorPreviewParameter(IEnumerable<ContinuousEntity> entities, Anchor anchor, ToolMap toolMap, IPresentationSettingsSource unitSettings, bool isLabelsVisible)
		{
			// The entities are listed once at construction; a null sequence makes ToList throw
			// ArgumentNullException. The other arguments are stored unchecked.
			Entities = entities.ToList().AsReadOnly();
			Anchor = anchor;
			ToolMap = toolMap;
			UnitSettings = unitSettings;
			IsLabelsVisible = isLabelsVisible;
		}

		public ReadOnlyCollection<ContinuousEntity> Entities { get; }

		public Anchor Anchor { get; }

		public ToolMap ToolMap { get; }
		public IPresentationUnitSettings UnitSettings { get; }

		public bool IsLabelsVisible { get; }
	}
}
