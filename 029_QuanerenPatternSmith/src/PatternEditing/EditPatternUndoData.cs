/*
 * Immutable snapshot of editor state for undo: the pattern list, the edited pattern, its
 * background photo and two flags, all set once in the constructor.
 */
using Quaneren.Core;
using System.Linq;

namespace Quaneren.PatternSmith.PatternEditing
{
  public class EditPatternUndoData
  {
    #region Constructors

    public EditPatternUndoData()
    {
    }

    public EditPatternUndoData(System.Collections.Generic.IEnumerable<Core.Pattern> patterns, Core.Pattern pattern, Core.Imaging.BackgroundPhoto backgroundPhoto, bool isRecoveryPattern, bool isZoomingAll)
    {
      // ToList copies the sequence, so later changes to the caller's collection do not reach the
      // snapshot. A null input becomes an empty read-only collection, although the parameterless
      // constructor leaves Patterns null.
      var list = patterns != null ? patterns.ToList().AsReadOnly() : null;
      Patterns = list ?? new System.Collections.ObjectModel.ReadOnlyCollection<Core.Pattern>(new System.Collections.Generic.List<Core.Pattern>());

      Pattern = pattern;

      BackgroundPhoto = backgroundPhoto;

      IsRecoveryPattern = isRecoveryPattern;

      IsZoomingAll = isZoomingAll;
    }

    #endregion

    #region Public Properties

    public System.Collections.ObjectModel.ReadOnlyCollection<Core.Pattern> Patterns { get; }

    public Core.Pattern Pattern { get; }

    public Core.Imaging.BackgroundPhoto BackgroundPhoto { get; }

    public bool IsRecoveryPattern { get; }

    public bool IsZoomingAll { get; }

    #endregion
  }
}
