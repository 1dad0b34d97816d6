/*
 * Mirrors the selected nest copies in the requested direction through the DuplicateCopies feature.
 * The command is enabled whenever any copy is selected, whatever the direction.
 */
using Quaneren.Core.Geometry;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Nesting.Features;
using Quaneren.PatternSmith.ProjectEditing.Duplicate;

namespace Quaneren.PatternSmith.ProjectEditing.Nesting
{
  public sealed class CopyMirror : Mirror
  {
    public CopyMirror(ProjectDocument document)
      : base(document)
    {
    }

    protected override void DoMirror(MirrorDirection direction)
    {
      Document.NestEditor.GetFeature<DuplicateCopies>().Mirror(Document.SelectedCopies, direction);
    }

    protected override bool CanMirror(MirrorDirection direction)
    {
      return Document.AnyCopiesSelected;
    }
  }
}
