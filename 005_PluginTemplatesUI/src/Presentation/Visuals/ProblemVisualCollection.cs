/*
 * Tracks the problem visuals of an editor and switches between showing problems and enabling the
 * controls. Toggling flips one shared flag and applies it to both sides, in opposite directions.
 */
using System.Collections.Generic;
using System.Linq;
using Plugin.Templates.UI.TemplateEditing;
using Templates.Engine;

namespace Plugin.Templates.UI.Presentation.Visuals
{
    public class ProblemVisualCollection
    {
        private readonly IEditor _editor;
        private readonly List<ProblemVisual> _visuals = new List<ProblemVisual>();
        /// <summary>
        /// Starts false, so the first toggle shows the problems.
        /// </summary>
        private bool _showProblems;
        public ProblemVisualCollection(IEditor editor)
        {
            _editor = editor;
        }
        public void Add(ProblemVisual visual) { _visuals.Add(visual); }
        public void AddRange(IEnumerable<ProblemVisual> visuals) { _visuals.AddRange(visuals); }
        public void Clear() { _visuals.Clear(); }
        public bool Remove(ProblemVisual visual) { return _visuals.Remove(visual); }
        public bool Any() { return _visuals.Any(); }
        public void ToggleProblemVisuals(IEnumerable<TemplatePattern> patterns)
        {
            // While problems are shown, the controls of the given patterns get false, and they get
            // true once the problems are hidden again. Each problem visual receives the new flag.
            // Only visuals in the list at the time of the call are updated.
            _showProblems = !_showProblems;
            _editor.SetControlState(!_showProblems, patterns);
            foreach (ProblemVisual visual in _visuals) visual.ChangeState(_showProblems);
        }
    }
}
