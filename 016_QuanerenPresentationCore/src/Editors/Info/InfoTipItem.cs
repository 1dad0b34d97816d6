/*
 * Gathers display data about one pattern for an info tooltip: its name, its cut count against its
 * quota, whether templates data exists, its group and its grade. All values are computed once in
 * the constructor and exposed read-only, so a new item must be built to show later project
 * changes.
 */
using System;
using Quaneren.Core;
using Quaneren.Core.Nesting.Grades;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.Properties;

namespace Quaneren.Presentation.Core.Editors.Info
{
	public class InfoTipItem : ObservableObject
	{
		private readonly IPresentationSettingsSource _settingsSource;
		private readonly ProjectDefinition _projectDefinition;

		public InfoTipItem(ProjectDefinition projectDefinition, Pattern pattern, IPresentationSettingsSource settingsSource)
		{
			// settingsSource must also be non-null, because GetCopiesString reads it during
			// construction.
			if ((projectDefinition == null) || (pattern == null))
			{
				throw new NullReferenceException("A required dependency was null.");
			}

			_projectDefinition = projectDefinition;
			Pattern = pattern;
			_settingsSource = settingsSource;
			// The getters read the fields set above, so these assignments must stay after them.
			Name = GetNameString();
			Copies = GetCopiesString();
			HasTemplatesData = _projectDefinition.TemplatesDataSource.PatternHasAnyTemplatesData(
				_projectDefinition.FileSource, Pattern);
			Group = GetGroup();
			Grade = GetGrade();
		}

		public Pattern Pattern { get; }

		private string GetNameString()
		{
			return !string.IsNullOrWhiteSpace(Pattern.Name) ? Pattern.Name : Resources.NoNameInBrackets;
		}

		public string Name { get; }

		private string GetCopiesString()
		{
			// Counts cut and nested copies under the nest settings' restriction condition, then
			// formats that count with the total quota; for example, 3 and 10 are passed to
			// Resources.NumberOfCopies.
			var cutCopies = _projectDefinition.Project.GetCutAndNestedCopyCount(
				Pattern, _settingsSource.ProjectSettings.GetChildSettings<INestSettings>().CutCopyRestrictionCondition);
			var totalQuota = Pattern.Constraints.Quota.TotalQuota;

			return string.Format(Resources.NumberOfCopies, cutCopies, totalQuota);
		}

		public string Copies { get; }

		public bool HasTemplatesData { get; }

		private Group GetGroup()
		{
			// An empty Guid, or an id not found in PatternGroups, gives null.
			return Pattern.Group == Guid.Empty || !_projectDefinition.Project.PatternGroups.TryGetValue(
				Pattern.Group, out var @group)
				? null
				: @group;
		}

		public Group Group { get; }

		private Grade GetGrade()
		{
			return Pattern.ExtendedPatternProperties.GetProperty<PatternGradeProperty>()?.Grade;
		}

		public Grade Grade { get; }
	}
}
