/*
 * Finds nested copies whose source pattern demands a material that the nest's template doesn't
 * have, and warns the user about them. FindMisplacedCopies walks every template and its nests and
 * copies and keeps the mismatches. ShowMisplacedCopies reduces the results to distinct templates
 * and shows them in one warning.
 */
using Quaneren.Core.Nesting.Materials;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Project.Properties;

using System.Collections.Generic;
using System.Linq;
using System.Text;
using Quaneren.Presentation.Core;

namespace Quaneren.Presentation.Project.Features
{
	public class EnforcePatternMaterialHelper
	{
		public static IEnumerable<EnforcePatternMaterialHelperResult> FindMisplacedCopies(PresentationProject project, IEnumerable<Quaneren.Core.Pattern> patterns)
		{
			// Patterns are materialised once, because Contains runs for every copy in every nest.
			// The returned query is deferred and runs only when enumerated.
			var theList = patterns as IList<Quaneren.Core.Pattern> ?? patterns.ToList();
			return from template in project.Materials.Templates
				let nests = project.GetNests(template)
				from nest in nests
				from copy in nest.Copies
				where theList.Contains(copy.Source)
				let constraint = copy.Source.Constraints.MaterialId
				where !string.IsNullOrWhiteSpace(constraint.MaterialId)
					&& constraint.ConstraintType != MaterialConstraintType.Loose
					&& constraint.MaterialId != template.MaterialId
				select new EnforcePatternMaterialHelperResult(template, copy);
		}

		public static void ShowMisplacedCopies(PresentationProject project, IEnumerable<Quaneren.Core.Pattern> patterns)
		{
			// Several copies can sit in the same template, so templates are made distinct and each
			// is listed once.
			var misplaced = FindMisplacedCopies(project, patterns).Select(r => r.Template).Distinct().ToArray();
			// With no mismatches no message box is shown.
			if (misplaced.Length == 0)
			{
				return;
			}

			var sb = new StringBuilder(Resources.MisplacedCopiesHeader);
			foreach (var template in misplaced)
			{
				sb.Append("\n");
				sb.AppendFormat(Resources.MisplacedCopiesDetail, template.MaterialId, template.FriendlyName);
			}

			UniformMessageBox.ShowWarning(sb.ToString());
		}
	}

	/// <summary>
	/// Pairs a template with one copy found on it; the constructor throws if either argument is
	/// null.
	/// </summary>
	public class EnforcePatternMaterialHelperResult
	{
		public EnforcePatternMaterialHelperResult(MaterialTemplate template, Copy copy)
		{
			if (template == null || copy == null)
			{
				throw new System.NullReferenceException("A required dependency was null.");
			}

			this.Template = template;
			this.Copy = copy;
		}

		public MaterialTemplate Template { get; }

		public Copy Copy { get; }
	}
}
