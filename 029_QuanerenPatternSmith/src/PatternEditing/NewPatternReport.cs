/*
 * Describes a new-pattern operation for the undo/redo history, taking its text from
 * NewPatternUndoData.
 */
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Pattern;
using Resources = Quaneren.PatternSmith.Properties.Resources;

namespace Quaneren.PatternSmith.PatternEditing
{
	public class NewPatternReport :
		OperationReport
	{
		#region NewPatternReport(NewPatternUndoData data)

		/// <summary>
		/// Both base arguments are null; Title, Description, Details and ImageName are supplied by
		/// the overrides below.
		/// </summary>
		public NewPatternReport(NewPatternUndoData data) : base(null, null)
		{
			Description = string.Format(Resources.AddPatternToProjectAfterEditorClose, data.Pattern.Name);

			// The header block lists the persistent id, quoted name and placement on separate
			// lines, and the helper appends the entities to remove after it.
			string description1 = $"PID: {data.Pattern.PersistentId}\n" +
				"Name: \"" + data.Pattern.Name + "\"\n" +
				$"Placement: {data.Placement}";

			Details = EntityReportHelpers.BuildEntityIdentificationList(
				description1,
				data.EntitiesToRemove);
		}

		#endregion

		#region Title

		public override string Title
		{
			get
			{
				return Resources.NewPattern;
			}
		}

		#endregion
		#region Description

		public override string Description
		{
			get; 
		}

		#endregion
		#region ImageName

		public override string ImageName
		{
			get
			{
				return "Extraction";
			}
		}

		#endregion
		#region Details

		public override string Details
		{
			get;
		}

		#endregion

	}
}
