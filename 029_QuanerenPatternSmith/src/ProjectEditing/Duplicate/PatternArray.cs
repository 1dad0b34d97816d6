/*
 * Turns the single selected pattern into a grid of copies. Rows, columns and the line-removal
 * tolerance are read from the saved PatternArraySettings at construction, and every edit writes
 * them back and saves. A change to rows or columns drops the cached DimensionItems and raises
 * NewWidth and NewHeight, so the old-versus-new size table rebuilds on its next read. CanDuplicate
 * gates the command, and Duplicate hands the first selected pattern and the three values to the
 * DuplicatePatternsIntoArray feature.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Quaneren.Core;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Project;
using Quaneren.Presentation.Project.Features;
using Quaneren.PatternSmith.Properties;
using Quaneren.PatternSmith.ProjectEditing.Patterns;

namespace Quaneren.PatternSmith.ProjectEditing.Duplicate
{
	public class PatternArray : Array
	{
		public PatternArray(ProjectDocument document) : base(document)
		{
			var settings = AppSettings.Default.ProjectSettings.GetChildSettings<PatternArraySettings>();
			_columns = settings.Columns;
			_rows = settings.Rows;
			_lineRemovalTolerance = settings.LineRemovalTolerance;
		}

		private int _columns;

		public override int Columns
		{
			get { return _columns; }
			set
			{
				// After storing the value, the setter nulls the dimension cache and re-queries
				// DuplicateCommand, because CanDuplicate reads _columns. The settings are then
				// saved at once, so each change costs one settings save.
				Set(() => Columns, ref _columns, value);
				Set(() => DimensionItems, ref _dimensionItems, null);
				RaisePropertyChanged(() => NewWidth);
				RaisePropertyChanged(() => NewHeight);
				DuplicateCommand.RaiseCanExecuteChanged();

				AppSettings.Default.ProjectSettings.GetChildSettings<PatternArraySettings>().Columns = _columns;
				AppSettings.Default.Save();
			}
		}

		private int _rows;

		public override int Rows
		{
			get { return _rows; }
			set
			{
				Set(() => Rows, ref _rows, value);
				Set(() => DimensionItems, ref _dimensionItems, null);
				RaisePropertyChanged(() => NewWidth);
				RaisePropertyChanged(() => NewHeight);
				DuplicateCommand.RaiseCanExecuteChanged();

				AppSettings.Default.ProjectSettings.GetChildSettings<PatternArraySettings>().Rows = _rows;
				AppSettings.Default.Save();
			}
		}

		public IPresentationSettingsSource SettingsSource => AppSettings.Default;

		private double _lineRemovalTolerance;

		public double LineRemovalTolerance
		{
			get { return _lineRemovalTolerance; }
			set
			{
				// The value goes through MinMax with the PatternArraySettings bounds before it is
				// stored, and the stored value, not the raw input, is the one persisted.
				Set(() => LineRemovalTolerance, ref _lineRemovalTolerance, value.MinMax(MinimumLineRemovalTolerance, MaximumLineRemovalTolerance));
				DuplicateCommand.RaiseCanExecuteChanged();

				AppSettings.Default.ProjectSettings.GetChildSettings<PatternArraySettings>().LineRemovalTolerance = LineRemovalTolerance;
				AppSettings.Default.Save();
			}
		}

		public double MinimumLineRemovalTolerance => PatternArraySettings.MinimumLineRemovalTolerance;

		public double MaximumLineRemovalTolerance => PatternArraySettings.MaximumLineRemovalTolerance;

		/// <summary>
		/// Falls back to 0 when nothing is selected. With several patterns selected, the first
		/// one's bounds are used.
		/// </summary>
		public override double OriginalWidth => GetSelectedPattern()?.GetBounds().Width ?? 0;

		public override double OriginalHeight => GetSelectedPattern()?.GetBounds().Height ?? 0;

		public static readonly object PatternArrayValidationKey = new object();

		private IEnumerable<DimensionItem> GetDimensionItems()
		{
			yield return new DimensionItem(Resources.Old, OriginalWidth, OriginalHeight);
			yield return new DimensionItem(Resources.New, NewWidth, NewHeight);
		}

		private ObservableCollection<DimensionItem> _dimensionItems;

		/// <summary>
		/// Built on first read and reused until a Rows or Columns change resets the field to null.
		/// </summary>
		public ObservableCollection<DimensionItem> DimensionItems =>
			_dimensionItems ?? (_dimensionItems = new ObservableCollection<DimensionItem>(GetDimensionItems()));

		private Pattern GetSelectedPattern()
		{
			return Document.ProjectEditor.Patterns.Selected.FirstOrDefault();
		}

		public bool HasSelectedPattern => Document.ProjectEditor.Patterns.Selected.Count == 1;

		protected override void Duplicate()
		{
			Document.ProjectEditor.GetFeature<DuplicatePatternsIntoArray>().Duplicate(Document.ProjectEditor.Patterns.Selected.FirstOrDefault(), _rows, _columns, _lineRemovalTolerance);
		}

		protected override bool CanDuplicate()
		{
			// Needs exactly one selected pattern and both counts in 1..100, so 0 columns or 101
			// rows disables duplication.
			return HasSelectedPattern && 0 < _columns && _columns <= 100 && 0 < _rows && _rows <= 100;
		}
	}
}
