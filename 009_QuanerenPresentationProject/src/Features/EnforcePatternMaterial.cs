/*
 * Switches the material constraint on selected patterns between Strict and Loose and reads back
 * their shared setting. SetConstraint builds the new constraint and a report, then routes both
 * through ConstrainHelper. When it enforces, it warns about copies nested on templates of a
 * different material. GetConstraint gives a tri-state value for the patterns.
 */
using System.Collections.Generic;

using Quaneren.Core.Nesting.Pattern;
using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Project.Properties;

namespace Quaneren.Presentation.Project.Features
{
	public class EnforcePatternMaterial : Feature
	{
		public EnforcePatternMaterial(IEditor editor) : base(editor)
		{
		}

		/// <summary>
		/// Returns true when every pattern is Strict and false when all share another type such as
		/// Loose. Returns null when the types differ or the list is empty.
		/// </summary>
		public bool? GetConstraint(IEnumerable<Quaneren.Core.Pattern> patterns)
		{
			var ch = new ConstrainHelper(this.Editor);
			if (!ch.GetCommonConstraint(patterns, (c, f) => c.MaterialId.ConstraintType == f.MaterialId.ConstraintType, c => c.MaterialId.ConstraintType, out MaterialConstraintType type))
			{
				return null;
			}

			// ReSharper disable once PossibleNullReferenceException
			return type == MaterialConstraintType.Strict;
		}

		/// <summary>
		/// Does nothing while either editor is busy, so a second change can't start during a
		/// commit.
		/// </summary>
		public void SetConstraint(IReadOnlyList<Quaneren.Core.Pattern> patterns, bool enforce, bool checkCopies = true)
		{
			if (this.IsBusy || this.NestEditor.IsBusy)
			{
				return;
			}

			var constraintType = enforce ? MaterialConstraintType.Strict : MaterialConstraintType.Loose;
			var ch = new ConstrainHelper(this.Editor);
			var report = new EnforcePatternMaterialReport(patterns, enforce);
			// Keeps each pattern's existing material id and passes it with the chosen constraint
			// type in the third slot of With.
			ch.ConstrainPatterns(patterns, c => c.With(null, null, new MaterialIdConstraint(c.MaterialId.MaterialId, constraintType), null), report);
			// Misplaced copies matter only when enforcing; checkCopies lets callers skip the
			// warning.
			if (!enforce || !checkCopies)
			{
				return;
			}
			EnforcePatternMaterialHelper.ShowMisplacedCopies(this.ProjectDefinition.Project, patterns);
		}
	}

	/// <summary>
	/// Describes the material change for the report, with singular or plural titles chosen by
	/// GetTitle and a details list naming the affected patterns.
	/// </summary>
	public class EnforcePatternMaterialReport : OperationReport
	{
		public EnforcePatternMaterialReport(IReadOnlyCollection<Quaneren.Core.Pattern> patterns, bool enforce) : base(null, null)
		{
			this.SetItems(patterns);
			this.Title = enforce ? this.GetTitle(Resources.EnforceMaterialOnPattern, Resources.EnforceMaterialOnPatterns) : this.GetTitle(Resources.IgnoreMaterialOnPattern, Resources.IgnoreMaterialOnPatterns);
			this.Description = enforce ? Resources.PatternsEnforcedByMaterial : Resources.PatternsUnenforcedByMaterial;
			this.Details = ReportHelpers.BuildPatternIdentificationList($"State: {enforce}", patterns);
		}

		public override string Title { get; }

		public override string Description { get; }

		public override string ImageName => "MaterialLibrary";

		public override string Details { get; }
	}
}
