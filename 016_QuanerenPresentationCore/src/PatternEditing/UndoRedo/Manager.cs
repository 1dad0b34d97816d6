/*
 * Keeps undo and redo stacks of operations for edits made through a tool host. A caller brackets
 * an edit with Record, which snapshots the host's visuals, and Stop, which compares the current
 * visuals with that snapshot and pushes a batch operation if anything changed. Undo and Redo pop
 * an operation, invoke it, and push the operation it returns onto the other stack, so each
 * invocation yields its own inverse.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Core.VisualModel;

namespace Quaneren.Presentation.Core.PatternEditing.UndoRedo
{
    public class Manager
    {
        private readonly Stack<Operation> _undos = new Stack<Operation>();
        private readonly Stack<Operation> _redos = new Stack<Operation>();

        private readonly IToolHost _host;

        /// <summary>
        /// Snapshot taken by Record. It is null when no recording is in progress, and Stop uses
        /// that to do nothing.
        /// </summary>
        private List<EntityVisual> _recordedVisuals;
        /// <summary>
        /// Visuals kept out of both the snapshot and the later comparison. Only the overload that
        /// takes exclusions sets this field.
        /// </summary>
        private List<EntityVisual> _excludedVisuals;

        public Manager(IToolHost host)
        {
            if (host == null)
                throw new InvalidOperationException("A required dependency was null.");
            _host = host;
        }

        public void Record()
        {
            _redos.Clear();
            _recordedVisuals = _host.Visuals.ToList();
            OnStacksChanged();
        }

        public void Record(IEnumerable<EntityVisual> excluded)
        {
            _redos.Clear();
            _excludedVisuals = excluded.ToList();
            _recordedVisuals = _host.Visuals.Except(_excludedVisuals).ToList();
            OnStacksChanged();
        }

        private IEnumerable<EntityVisual> RebuildVisuals(IEnumerable<EntityVisual> visuals)
        {
            // Select is lazy. The rebuild actually runs when the batch operation's constructor
            // copies this sequence into a list.
            return visuals.Select(v => v.IsInteractable
                                           ? _host.AddVisual(_host.PatternManager.AddSynchronously(v.Entity, false), true, true)
                                           : _host.AddRelic(v.Entity));
        }

        private BatchOperation InvokeReplaceOperation(string header, ReadOnlyCollection<EntityVisual> removed, ReadOnlyCollection<EntityVisual> added)
        {
            foreach (var visual in added)
            {
                _host.PatternManager.RemoveSynchronously(visual.Entity);
                // Matches by entity reference or by persistent id, so a visual whose instance was
                // recreated by an earlier rebuild is still found. If nothing matches, it falls
                // back to the stored visual.
                _host.RemoveVisual(_host.Visuals.FirstOrDefault(v => v.Entity == visual.Entity || v.Entity.PersistentId == visual.Entity.PersistentId) ?? visual);
            }
            _host.DeselectAll();

            // Builds the inverse: the visuals just taken out become its removed list and the
            // rebuilt ones become its added list, so invoking it reverses this call.
            var operation = new BatchOperation(header, added, RebuildVisuals(removed), InvokeReplaceOperation);
            
            _host.OnSelectedChanged();
            return operation;
        }

        private void DispatchedStop(string header)
        {
            var visuals = _excludedVisuals != null && _excludedVisuals.Count > 0 
                ? _host.Visuals.Except(_excludedVisuals).ToArray() 
                : _host.Visuals.ToArray();
            // Example: a snapshot of A, B and current visuals B, C give removed A and added C.
            var removed = _recordedVisuals.Except(visuals).ToArray();
            var added = visuals.Except(_recordedVisuals).ToArray();

            _recordedVisuals.Clear();
            _recordedVisuals = null;
            if (_excludedVisuals != null)
            {
                _excludedVisuals.Clear();
                _excludedVisuals = null;
            }

            // Nothing changed, so no operation is pushed and StacksChanged is not raised, although
            // the snapshot was still cleared above.
            if (removed.Length == 0 && added.Length == 0)
                return;

            _undos.Push(new BatchOperation(header, removed, added, InvokeReplaceOperation));
            OnRedid();
            OnStacksChanged();
            _host.RebuildPaths();
        }

        public void Stop(string header)
        {
            // A Stop without a preceding Record, or a second Stop in a row, is ignored.
            if (_recordedVisuals == null)
                return;
            DispatchedStop(header);
        }
      
        /// <summary>
        /// Use if the change is already done, and we just want to save it in the undo stack 
        /// so it gets reverted by undo
        /// </summary>
        public void AddOperation(Operation operation)
        {
            _undos.Push(operation);
            _redos.Clear();
            OnStacksChanged();
        }

        /// <summary>
        /// Use if the change needs to be done, and we want to save it in the undo stack 
        /// </summary>
        public void InvokeAndAdd(Operation operation)
        {
            // The result of Invoke, not the operation itself, goes on the undo stack, so Invoke
            // must return the operation that reverts the change.
            _undos.Push(operation.Invoke());
            _redos.Clear();
            OnStacksChanged();
        }

        public IEnumerable<string> GetUndoHeaders()
        {
            // Stack enumeration runs from the top, so the most recent title comes first.
            return _undos.Select(o => o.Report.Title);
        }

        public IEnumerable<string> GetRedoHeaders()
        {
            return _redos.Select(o => o.Report.Title);
        }

        public Operation Undo()
        {
            if (_undos.Count == 0)
                return null;
            var operation = _undos.Pop().Invoke();
            OnUndid();
            _redos.Push(operation);
            _host.RebuildPaths(); // just in case 
            OnStacksChanged();
            return operation;
        }

        public Operation Redo()
        {
            if (_redos.Count == 0)
                return null;
            var operation = _redos.Pop().Invoke();
            OnRedid();
            _undos.Push(operation);
            _host.RebuildPaths(); // just in case 
            OnStacksChanged();
            return operation;
        }

        public event EventHandler StacksChanged;

        private void OnStacksChanged()
        {
            var handler = StacksChanged;
            if (handler != null)
                handler(this, new EventArgs());
        }

        public event EventHandler Undid;

        private void OnUndid()
        {
            var handler = Undid;
            if (handler != null)
                handler(this, new EventArgs());
            
        }
        public event EventHandler Redid;

        private void OnRedid()
        {
            var handler = Redid;
            if (handler != null)
                handler(this, new EventArgs());
        }

        /// <summary>
        /// Exposes the live stack, and changes made through it raise no StacksChanged event.
        /// </summary>
        public Stack<Operation> Undos
        {
            get { return _undos; }
        }

        public Stack<Operation> Redos
        {
            get { return _redos; }
        }
    }
}
