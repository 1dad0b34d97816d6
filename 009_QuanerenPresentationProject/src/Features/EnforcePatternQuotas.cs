/*
 * Turns quota enforcement on or off for selected patterns and reads back their shared setting.
 * SetConstraint copies each pattern's quota with the new flag and applies it through
 * ConstrainHelper along with a report. GetConstraint gives a tri-state value.
 */
using System.Collections.Generic;

using Quaneren.Core.Nesting.Pattern;
using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Project.Properties;

namespace Quaneren.Presentation.Project.Features
{
	public class EnforcePatternQuotas : Feature
	{
		public EnforcePatternQuotas(IEditor editor) : base(editor)
		{
		}

		/// <summary>
		/// Returns the shared Enforce flag when all patterns agree, and null when they differ or
		/// the list is empty.
		/// </summary>
		public bool? GetConstraint(IEnumerable<Quaneren.Core.Pattern> patterns)
		{
			var ch = new ConstrainHelper(this.Editor);
			if (!ch.GetCommonConstraint(patterns, (c, f) => c.Quota.Enforce == f.Quota.Enforce, c => c.Quota.Enforce, out var result))
			{
				return null;
			}

			return result;
		}

		public void SetConstraint(IReadOnlyList<Quaneren.Core.Pattern> patterns, bool enforce)
		{
			// Returns without changes while either editor is busy.
			if (this.IsBusy || this.NestEditor.IsBusy)
			{
				return;
			}

			var ch = new ConstrainHelper(this.Editor);
			var report = new EnforcePatternQuotasReport(patterns, enforce);
			// Only the Enforce flag of the existing quota changes; the copy from Quota.With goes
			// in the first slot of the container's With.
			ch.ConstrainPatterns(patterns, c => c.With(c.Quota.With(enforce: enforce), null, null, null), report);
		}
	}

	/// <summary>
	/// Describes the quota change for the report; the details list starts with the chosen state
	/// followed by the pattern identifications.
	/// </summary>
	public class EnforcePatternQuotasReport : OperationReport
	{
		public EnforcePatternQuotasReport(IReadOnlyCollection<Quaneren.Core.Pattern> patterns, bool enforce) : base(null, null)
		{
			this.SetItems(patterns);
			this.Title = enforce ? this.GetTitle(Resources.EnforceQuotasOnPattern, Resources.EnforceQuotasOnPatterns) : this.GetTitle(Resources.IgnoreQuotasOnPattern, Resources.IgnoreQuotasOnPatterns);
			this.Description = enforce ? Resources.PatternsEnforcedByQuota : Resources.PatternsUnenforcedByQuota;
			this.Details = ReportHelpers.BuildPatternIdentificationList($"State: {enforce}", patterns);
		}

		public override string Title { get; }

		public override string Description { get; }

		public override string ImageName => "EnforceCopyQuota";

		public override string Details { get; }
	}
}
