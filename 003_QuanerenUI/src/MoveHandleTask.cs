using System.Collections.Generic;
using System.Linq;

using Quaneren.Core;
using Quaneren.Mathematics;

namespace Quaneren.UI
{
    /// <summary>
    /// Undo step that moves entity handles by an offset. Undo and Redo are the same call: each
    /// moves by the stored offset and then flips its sign.
    /// </summary>
    internal class MoveHandleTask : Quaneren.UI.Task
    {
        private readonly IToolHost _host;
        private readonly Handle[] _handles;
        private Point2d _v;

        public MoveHandleTask(Point2d v, IToolHost host, IEnumerable<Handle> handles)
        {
            _v = v;
            _host = host;
            _handles = handles.ToArray();
        }

        public override string Description
        {
            get { return "Move Handle"; }
        }

        public override bool IsValid
        {
            get { return !_v.IsZero; }
        }

        public override void Undo()
        {
            foreach (Handle h in _handles)
                h.MoveTo(h.Location + _v);
            _v = -_v;
            if (_host != null)
                _host.Invalidate();
        }

        public override void Redo()
        {
            Undo();
        }

        protected override Task MergeCore(Task newTask)
        {
            MoveHandleTask move = newTask as MoveHandleTask;
            if (move != null && move._handles.Length == _handles.Length && !_handles.Where((h, i) => h != move._handles[i]).Any())
            {
                _v += move._v;
                return this;
            }
            return null;
        }
    }
}
