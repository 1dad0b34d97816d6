using System.Collections.ObjectModel;

using Quaneren.UI;

namespace Quaneren.CadShot.UI
{
    /// <summary>
    /// Undo step for the found edges: adds an edge (no old one), removes one (no new one) or puts
    /// one in another's place. Undo and Redo are the same call, each swapping the two.
    /// </summary>
    internal class EdgeTask : Quaneren.UI.Task
    {
        private readonly ObservableCollection<Edge> _edges;
        private Edge _old;
        private Edge _new;
        private int _index = -1;

        public EdgeTask(ObservableCollection<Edge> edges, Edge oldEdge, Edge newEdge)
        {
            _edges = edges;
            _old = oldEdge;
            _new = newEdge;
        }

        public override string Description
        {
            get { return _old == null ? "Add Edge" : _new == null ? "Remove Edge" : "Replace Edge"; }
        }

        public override void Undo()
        {
            if (_old == null)
            {
                if (_index < 0 || _index > _edges.Count)
                    _index = _edges.Count;
                _edges.Insert(_index, _new);
            }
            else if (_new == null)
            {
                _index = _edges.IndexOf(_old);
                _edges.Remove(_old);
            }
            else
            {
                int i = _edges.IndexOf(_old);
                if (i >= 0)
                    _edges[i] = _new;
                else
                    _edges.Add(_new);
            }
            Edge t = _old;
            _old = _new;
            _new = t;
        }

        public override void Redo()
        {
            Undo();
        }
    }
}
