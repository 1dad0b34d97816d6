/*
 * Backs the copy-array dialog for nest copies. It loads its row, column, spacing, mirror, fill and
 * nestle choices from the stored nest settings and writes each change straight back to them. When
 * the duplicate command runs, it hands the current selection and these choices to the nest
 * editor's DuplicateCopiesIntoArray feature. Changing rows or columns drops the cached old/new
 * dimension table and re-raises the new size and the command's can-execute state, so both follow
 * the grid size. CanNestleCopies allows nestling only while document spacing is on and fill-table
 * is off.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Quaneren.Core.Geometry;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Nesting.Features;
using Quaneren.PatternSmith.Properties;
using Quaneren.Presentation.Core.Data;
using Quaneren.PatternSmith.ProjectEditing.Duplicate;
using Quaneren.PatternSmith.ProjectEditing.Patterns;

namespace Quaneren.PatternSmith.ProjectEditing.Nesting
{
  public sealed class CopyArray : ProjectEditing.Duplicate.Array
  {
    private int _columns;
    private int _rows;
    private bool _useInterCopySpacing;
    private double _copySpacing;
    private ObservableCollection<DimensionItem> _dimensionItems;
    private MirrorDirection _rowMirrorDirection;
    private MirrorDirection _columnMirrorDirection;
    private bool _mirrorRows;
    private bool _mirrorColumns;
    private bool _fillTable;
    private bool _nestleCopies;

    public static readonly object CopyArrayValidationKey = new object();
    public IPresentationSettingsSource SettingsSource => Settings.SettingsSource;

    /// <summary>
    /// Evaluated afresh on every access by walking from project settings to the nest child and then
    /// to its copy-array child, so each setter below goes through this lookup again.
    /// </summary>
    private static CopyArraySettings Settings =>
      AppSettings.Default.ProjectSettings.GetChildSettings<NestSettings>().GetChildSettings<CopyArraySettings>();

    /// <summary>
    /// Seeds every field from the stored settings, so the dialog opens with the last used choices.
    /// </summary>
    public CopyArray(ProjectDocument document)
      : base(document)
    {
      var settings = Settings;  // Get the settings here so SettingsSource doesnt create a new one
      _columns = settings.Columns;
      _rows = settings.Rows;
      _useInterCopySpacing = settings.UseInterCopySpacing;
      _copySpacing = settings.CopySpacing;
      _rowMirrorDirection = settings.RowMirrorDirection;
      _mirrorRows = settings.MirrorRows;
      _columnMirrorDirection = settings.ColumnMirrorDirection;
      _mirrorColumns = settings.MirrorColumns;
      _fillTable = settings.FillTable;
      _nestleCopies = settings.NestleCopies;
    }

    public override int Columns
    {
      get
      {
        return _columns;
      }
      set
      {
        Set(() => Columns, ref _columns, value);

        // Setting the cache to null through Set drops the dimension table, and the next
        // DimensionItems read rebuilds it at the new size. NewWidth and NewHeight are raised
        // because they depend on the count. The command is re-queried because CanDuplicate limits
        // columns to 1–100.
        Set(() => DimensionItems, ref _dimensionItems, null);
        RaisePropertyChanged(() => NewWidth);
        RaisePropertyChanged(() => NewHeight);

        DuplicateCommand.RaiseCanExecuteChanged();
        Settings.Columns = _columns;
      }
    }

    public override int Rows
    {
      get
      {
        return _rows;
      }
      set
      {
        Set(() => Rows, ref _rows, value);
        // Same invalidation as Columns: the cached table, the derived size and the command state
        // all follow the row count.
        Set(() => DimensionItems, ref _dimensionItems, null);

        RaisePropertyChanged(() => NewWidth);
        RaisePropertyChanged(() => NewHeight);

        DuplicateCommand.RaiseCanExecuteChanged();
        Settings.Rows = _rows;
      }
    }

    public bool UseInterCopySpacing
    {
      get
      {
        return _useInterCopySpacing;
      }
      set
      {
        Set(() => UseInterCopySpacing, ref _useInterCopySpacing, value);
        // CanNestleCopies reads this flag, so its binding is refreshed here.
        RaisePropertyChanged(() => CanNestleCopies);
        Settings.UseInterCopySpacing = _useInterCopySpacing;
      }
    }

    public double CopySpacing
    {
      get
      {
        return _copySpacing;
      }
      set
      {
        Set(() => CopySpacing, ref _copySpacing, value);
        Settings.CopySpacing = _copySpacing;
      }
    }

    /// <summary>
    /// Measures only the first selected copy; with nothing selected, both sizes read as 0.
    /// </summary>
    public override double OriginalWidth => GetSelectedCopy()?.GetBounds().Width ?? 0;

    public override double OriginalHeight => GetSelectedCopy()?.GetBounds().Height ?? 0;

    /// <summary>
    /// Yields two rows: the current size of the selected copy and the size the array would have.
    /// </summary>
    private IEnumerable<DimensionItem> GetDimensionItems()
    {
      yield return new DimensionItem(Resources.Old, OriginalWidth, OriginalHeight);
      yield return new DimensionItem(Resources.New, NewWidth, NewHeight);
    }

    public ObservableCollection<DimensionItem> DimensionItems
    {
      // Built lazily and kept until a row or column change sets the field back to null.
      get => _dimensionItems ?? (_dimensionItems = new ObservableCollection<DimensionItem>(GetDimensionItems()));
    }

    private Copy GetSelectedCopy()
    {
      return Document.SelectedCopies.FirstOrDefault();
    }

    private bool HasSelectedCopies => Document.SelectedCopies.Count > 0;

    protected override void Duplicate()
    {
      // Document spacing wins when UseInterCopySpacing is on; otherwise the user's value is
      // floored at 0.002, so 0 becomes 0.002 and 0.5 stays 0.5.
      double copySpacing = _useInterCopySpacing ? Document.GetCopySpacing() : Math.Max(0.002, _copySpacing);
      bool nestArray = false;
      int rows = _rows;
      int columns = _columns;
      // Nestling is requested only when the current combination allows it, even if NestleCopies
      // was left on.
      bool nestCopies = CanNestleCopies && _nestleCopies;
      // Fill table ignores the chosen grid: both counts become int.MaxValue and nestArray is set.
      if (_fillTable)
      {
        nestArray = true;
        rows = int.MaxValue;
        columns = int.MaxValue;
      }
      Document.NestEditor.GetFeature<DuplicateCopiesIntoArray>().Duplicate(Document.SelectedCopies, rows, columns, copySpacing, _mirrorRows, _rowMirrorDirection, _mirrorColumns, _columnMirrorDirection, nestArray, nestCopies);
    }

    protected override bool CanDuplicate()
    {
      // Requires a selection and 1–100 rows and columns, so 3 by 101 disables the command. It does
      // not look at FillTable, so the counts must stay in range even when Duplicate will override
      // them.
      return HasSelectedCopies && _columns > 0 && _columns <= 100 && _rows > 0 && _rows <= 100;
    }

    public MirrorDirection RowMirrorDirection
    {
      get { return _rowMirrorDirection; }
      set
      {
        Set(() => RowMirrorDirection, ref _rowMirrorDirection, value);
        Settings.RowMirrorDirection = _rowMirrorDirection;
      }
    }

    public MirrorDirection ColumnMirrorDirection
    {
      get { return _columnMirrorDirection; }
      set
      {
        Set(() => ColumnMirrorDirection, ref _columnMirrorDirection, value);
        Settings.ColumnMirrorDirection = _columnMirrorDirection;
      }
    }

    public bool MirrorRows
    {
      get { return _mirrorRows; }
      set
      {
        Set(() => MirrorRows, ref _mirrorRows, value);
        Settings.MirrorRows = _mirrorRows;
      }
    }

    public bool MirrorColumns
    {
      get { return _mirrorColumns; }
      set
      {
        Set(() => MirrorColumns, ref _mirrorColumns, value);
        Settings.MirrorColumns = _mirrorColumns;
      }
    }

    public bool FillTable
    {
      get { return _fillTable; }
      set
      {
        Set(() => FillTable, ref _fillTable, value);
        RaisePropertyChanged(() => CanNestleCopies);
        Settings.FillTable = _fillTable;
      }
    }

    public bool NestleCopies
    {
      get { return _nestleCopies; }
      set
      {
        Set(() => NestleCopies, ref _nestleCopies, value);
        Settings.NestleCopies = _nestleCopies;
      }
    }

    /// <summary>
    /// Needs document spacing and no fill-table; the setters of both inputs raise change for this
    /// property.
    /// </summary>
    public bool CanNestleCopies => _useInterCopySpacing && !_fillTable;
  }
}
