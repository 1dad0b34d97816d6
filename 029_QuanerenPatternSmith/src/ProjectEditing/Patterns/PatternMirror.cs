/*
 * Mirrors the selected patterns by handing them and the requested direction to the project
 * editor's DuplicatePatterns feature. Mirroring is offered only while at least one pattern is
 * selected.
 */
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Project.Features;
using Quaneren.PatternSmith.ProjectEditing.Duplicate;
using System.Linq;

namespace Quaneren.PatternSmith.ProjectEditing.Patterns
{
  public sealed class PatternMirror : Mirror
  {
    public PatternMirror(ProjectDocument document) : base(document)
    {
    }

    protected override void DoMirror(MirrorDirection direction)
    {
      Document.ProjectEditor.GetFeature<DuplicatePatterns>().Mirror(Document.ProjectEditor.Patterns.Selected, direction);
    }

    protected override bool CanMirror(MirrorDirection direction)
    {
      return Document.ProjectEditor.Patterns.Selected.Any();
    }
  }
}
