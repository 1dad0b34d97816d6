/*
 * An undo/redo report for clearing fiducials. It fixes a details text naming the replaced entities
 * when it is built, and takes its title and description from resources.
 */
using System.Collections.Generic;
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Pattern.Properties;

namespace Quaneren.Presentation.Pattern.Features
{
	public class ClearEntityAsFiducialReport : OperationReport
	{
		public ClearEntityAsFiducialReport(IEnumerable<Entity> oldEntities, IEnumerable<Entity> newEntities)
			: base(null, null)
		{
			// Details is a string set once here, so the report keeps no reference to the entity
			// sequences.
			Details = EntityReportHelpers.BuildEntityIdentificationList("The following entities were replaced:", oldEntities, newEntities);
		}

		public override string Title => Resources.FiducialElementClearedUndoTitle;

		public override string Description => Resources.FiducialElementClearedUndoDescription;

		public override string ImageName => "FiducialClear";

		public override string Details { get; }
	}
}
