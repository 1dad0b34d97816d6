/*
 * Holds several visuals instead of one; it passes null to VisualSource, so Visual is null and
 * callers read Visuals.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Quaneren.Presentation.Core.VisualModel;

namespace Quaneren.Presentation.Core.PatternEditing.DataSources
{
	public class MultiVisualSource : VisualSource
	{
		private readonly ReadOnlyCollection<EntityVisual> _visuals;

		public MultiVisualSource(IEnumerable<EntityVisual> visuals)
			: base(null)
		{
			// ToList snapshots the sequence once; a null argument throws.
			_visuals = visuals.ToList().AsReadOnly();
		}

		public ReadOnlyCollection<EntityVisual> Visuals
		{
			get { return _visuals; }
		}
	}
}
