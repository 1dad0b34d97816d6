using System.Collections.Generic;
using System.Linq;
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Pattern.Properties;

namespace Quaneren.Presentation.Pattern.Tools.Editing.ExtendTrimLegacy
{
	public class ExtendTrimToolReport : OperationReport
	{
		/// <summary>
		/// An empty results list satisfies the first All check, so it gets the Extend title and
		/// description.
		/// </summary>
		public ExtendTrimToolReport(List<ExtendTrimToolIntersectionResult> results, IEnumerable<Entity> oldEntities, IEnumerable<Entity> newEntities)
			: base(null, null)   // don't perform actions
		{
			// If all intersections extended, store Extend report...
			if (results.All(r => r.Behavior == ExtendTrimToolBehavior.Extend))
			{
				Title = Resources.Extend;
				Description = Resources.ExtendElementsUndoDescription;
			}
			// ...else, if all intersections trimmed, store Trim report...
			else if (results.All(r => r.Behavior == ExtendTrimToolBehavior.Trim))
			{
				Title = Resources.Trim;
				Description = Resources.TrimElementsUndoDescription;
			}
			// ...otherwise, if some entities extended and some trimmed, store Extend-Trim report.
			else
			{
				Title = Resources.ExtendTrimElementsUndoTitle;
				Description = Resources.ExtendTrimElementsUndoDescription;
			}

			// Details list the entities before and after the operation, with an empty prefix.
			Details = EntityReportHelpers.BuildEntityIdentificationList("", oldEntities, newEntities);
		}

		public override string Title { get; }

		public override string Description { get; }

		public override string ImageName => "Extend";

		public override string Details { get; }
	}
}
