/*
 * Duplicates the selected nest copies at a stored X and Y offset. The deltas come from nest
 * settings at construction, and each edit is written back and saved to application settings at
 * once. The copy command hands the selection and the deltas to the nest editor's DuplicateCopies
 * feature and is enabled whenever any copy is selected.
 */
using Quaneren.Core.Geometry;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Nesting.Features;
using Quaneren.Presentation.Project;
using Quaneren.PatternSmith.ProjectEditing.Duplicate;

namespace Quaneren.PatternSmith.ProjectEditing.Nesting
{
  public sealed class CopyDuplicateDelta : DuplicateDelta
  {
    private double _deltaX;
    private double _deltaY;

    private static CopyDuplicateDeltaSettings Settings => AppSettings.Default.ProjectSettings.GetChildSettings<NestSettings>().GetChildSettings<CopyDuplicateDeltaSettings>();

    public CopyDuplicateDelta(ProjectDocument document)
      : base(document)
    {
      var settings = Settings;
      _deltaX = settings.DeltaX;
      _deltaY = settings.DeltaY;
    }

    public override double DeltaX
    {
      get => _deltaX;
      set
      {
        Set(() => DeltaX, ref _deltaX, value);
        CopyCommand.RaiseCanExecuteChanged();
        Settings.DeltaX = _deltaX;
        // Saves on every edit, so each keystroke that changes the delta is persisted immediately.
        AppSettings.Default.Save();
      }
    }

    public override double DeltaY
    {
      get => _deltaY;
      set
      {
        Set(() => DeltaY, ref _deltaY, value);
        CopyCommand.RaiseCanExecuteChanged();
        Settings.DeltaY = _deltaY;
        AppSettings.Default.Save();
      }
    }

    protected override void DoCopy()
    {
      // A new default Transform2d and false are passed alongside the deltas, and the report is
      // built from the same selection, deltas and flag.
      var report = new DuplicateCopiesReport(Document.SelectedCopies, _deltaX, _deltaY, false);
      Document.NestEditor.GetFeature<DuplicateCopies>().Duplicate(Document.SelectedCopies, _deltaX, _deltaY, new Transform2d(), false, report);
    }

    protected override bool CanCopy()
    {
      return Document.AnyCopiesSelected;
    }
  }
}
