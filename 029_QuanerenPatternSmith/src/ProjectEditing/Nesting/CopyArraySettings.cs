/*
 * Holds the copy-array dialog's persisted choices. Each option has a public default and an
 * AtomicElement that ties the private field name and that default to a version-1 XML entry with
 * its reader and builder. Each option also has a property that raises change notification through
 * Set. CanNestleCopies repeats the rule the dialog uses and is refreshed whenever either of its
 * inputs changes.
 */
using System.Linq.Expressions;
using Quaneren.Core.Serialization;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.Editors;

namespace Quaneren.PatternSmith.ProjectEditing.Nesting
{
  public class CopyArraySettings : SettingsBase
  {
    /// <summary>
    /// The default grid is 2 by 2; the dialog's command accepts 1–100 on each axis.
    /// </summary>
    public static readonly int RowsDefault = 2;
    /// <summary>
    /// Names the backing field _rows; its single version entry reads the XML value as an integer
    /// and builds it unchanged.
    /// </summary>
    public static readonly AtomicElement<int> RowsElement = new AtomicElement<int>("_rows", () => RowsDefault,
      new[] { new AtomicVersion<int>(1, CopyArraySettingsXml.Constants.V0001.Rows, AtomicReader.ReadAsInteger, AtomicBuilder.BuildAsIs<int>) });

    public static readonly int ColumnsDefault = 2;
    public static readonly AtomicElement<int> ColumnsElement = new AtomicElement<int>("_columns", () => ColumnsDefault,
      new[] { new AtomicVersion<int>(1, CopyArraySettingsXml.Constants.V0001.Columns, AtomicReader.ReadAsInteger, AtomicBuilder.BuildAsIs<int>) });

    /// <summary>
    /// On by default, so arrays use the document's own copy spacing until the user turns it off.
    /// </summary>
    public static readonly bool UseInterCopySpacingDefault = true;
    public static readonly AtomicElement<bool> UseInterCopySpacingElement = new AtomicElement<bool>("_useInterCopySpacing", () => UseInterCopySpacingDefault,
      new[] { new AtomicVersion<bool>(1, CopyArraySettingsXml.Constants.V0001.UseInterCopySpacing, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs<bool>) });

    /// <summary>
    /// Same value as the lower bound CopyArray applies to a user-entered spacing when it
    /// duplicates.
    /// </summary>
    public static readonly double CopySpacingDefault = 0.002;
    public static readonly AtomicElement<double> CopySpacingElement = new AtomicElement<double>("_copySpacing", CopySpacingDefault,
      new[] { new AtomicVersion<double>(1, CopyArraySettingsXml.Constants.V0001.CopySpacing, AtomicReader.ReadAsDouble, AtomicBuilder.BuildAsIs<double>) });

    public static readonly bool MirrorRowsDefault = false;
    public static readonly AtomicElement<bool> MirrorRowsElement = new AtomicElement<bool>("_mirrorRows", () => MirrorRowsDefault,
      new[] { new AtomicVersion<bool>(1, CopyArraySettingsXml.Constants.V0001.MirrorRows, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs<bool>) });

    public static readonly bool MirrorColumnsDefault = false;
    public static readonly AtomicElement<bool> MirrorColumnsElement = new AtomicElement<bool>("_mirrorColumns", () => MirrorColumnsDefault,
      new[] { new AtomicVersion<bool>(1, CopyArraySettingsXml.Constants.V0001.MirrorColumns, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs<bool>) });

    /// <summary>
    /// Rows mirror vertically and columns horizontally unless changed, though mirroring itself is
    /// off by default.
    /// </summary>
    public static readonly MirrorDirection RowMirrorDirectionDefault = MirrorDirection.Vertical;
    /// <summary>
    /// The enum is read with ReadAsEnum for MirrorDirection and built unchanged.
    /// </summary>
    public static readonly AtomicElement<MirrorDirection> RowMirrorDirectionElement = new AtomicElement<MirrorDirection>("_rowMirrorDirection", () => RowMirrorDirectionDefault,
      new[] { new AtomicVersion<MirrorDirection>(1, CopyArraySettingsXml.Constants.V0001.RowMirrorDirection, AtomicReader.ReadAsEnum<MirrorDirection>, AtomicBuilder.BuildAsIs<MirrorDirection>) });

    public static readonly MirrorDirection ColumnMirrorDirectionDefault = MirrorDirection.Horizontal;
    public static readonly AtomicElement<MirrorDirection> ColumnMirrorDirectionElement = new AtomicElement<MirrorDirection>("_columnMirrorDirection", () => ColumnMirrorDirectionDefault,
      new[] { new AtomicVersion<MirrorDirection>(1, CopyArraySettingsXml.Constants.V0001.ColumnMirrorDirection, AtomicReader.ReadAsEnum<MirrorDirection>, AtomicBuilder.BuildAsIs<MirrorDirection>) });

    /// <summary>
    /// Off by default; with document spacing also on, CanNestleCopies starts out true.
    /// </summary>
    public static readonly bool FillTableDefault = false;
    public static readonly AtomicElement<bool> FillTableElement = new AtomicElement<bool>("_fillTable", () => FillTableDefault,
      new[] { new AtomicVersion<bool>(1, CopyArraySettingsXml.Constants.V0001.FillTable, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs<bool>) });

    /// <summary>
    /// Nestling is requested by default, but CopyArray passes it on only while CanNestleCopies
    /// holds.
    /// </summary>
    public static readonly bool NestleCopiesDefault = true;
    public static readonly AtomicElement<bool> NestleCopiesElement = new AtomicElement<bool>("_nestleCopies", NestleCopiesDefault,
      new[] { new AtomicVersion<bool>(1, CopyArraySettingsXml.Constants.V0001.NestleCopies, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs<bool>) });

    /// <summary>
    /// Initialisers use the defaults above, so the empty constructor yields default settings.
    /// </summary>
    private int _rows = RowsDefault;
    private int _columns = ColumnsDefault;
    private bool _useInterCopySpacing = UseInterCopySpacingDefault;
    private double _copySpacing = CopySpacingDefault;
    private bool _mirrorRows = MirrorRowsDefault;
    private bool _mirrorColumns = MirrorColumnsDefault;
    private MirrorDirection _rowMirrorDirection = RowMirrorDirectionDefault;
    private MirrorDirection _columnMirrorDirection = ColumnMirrorDirectionDefault;
    private bool _fillTable = FillTableDefault;
    private bool _nestleCopies = NestleCopiesDefault;

    public CopyArraySettings()
    {
    }

    public int Rows
    {
      get => _rows;
      set => Set(() => Rows, ref _rows, value);
    }

    public int Columns
    {
      get => _columns;
      set => Set(() => Columns, ref _columns, value);
    }

    public bool UseInterCopySpacing
    {
      get => _useInterCopySpacing;
      set
      {
        Set(() => UseInterCopySpacing, ref _useInterCopySpacing, value);
        // CanNestleCopies reads this flag, so listeners are told it may have changed.
        RaisePropertyChanged(() => CanNestleCopies);
      }
    }

    public double CopySpacing
    {
      get => _copySpacing;
      set => Set(() => CopySpacing, ref _copySpacing, value);
    }

    public bool MirrorRows
    {
      get => _mirrorRows;
      set => Set(() => MirrorRows, ref _mirrorRows, value);
    }

    public bool MirrorColumns
    {
      get => _mirrorColumns;
      set => Set(() => MirrorColumns, ref _mirrorColumns, value);
    }

    public MirrorDirection RowMirrorDirection
    {
      get => _rowMirrorDirection;
      set => Set(() => RowMirrorDirection, ref _rowMirrorDirection, value);
    }

    public MirrorDirection ColumnMirrorDirection
    {
      get => _columnMirrorDirection;
      set => Set(() => ColumnMirrorDirection, ref _columnMirrorDirection, value);
    }

    public bool FillTable
    {
      get => _fillTable;
      set
      {
        Set(() => FillTable, ref _fillTable, value);
        RaisePropertyChanged(() => CanNestleCopies);
      }
    }

    public bool NestleCopies
    {
      get => _nestleCopies;
      set => Set(() => NestleCopies, ref _nestleCopies, value);
    }

    /// <summary>
    /// True only with document spacing on and fill table off; enabling FillTable turns it false
    /// whatever the spacing choice.
    /// </summary>
    public bool CanNestleCopies => _useInterCopySpacing && !_fillTable;
  }
}
