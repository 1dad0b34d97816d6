/*
 * Keeps an undo/redo history of Task objects and raises TaskChanged after changes to it. Adding a
 * task clears the redo side, and while the last task is still open the new one may be merged into
 * it through Merge. PushContext and PopContext save the current history in a TaskContext and swap
 * in another, so a nested session gets its own history. Both of them finish the current task
 * first. Dispose clears the current history and every saved one.
 */
using System;
using System.Collections.Generic;

namespace Quaneren.UI
{
    /// <summary>
    /// Wraps one history so it can be saved or handed back, and disposing the wrapper clears that
    /// history.
    /// </summary>
    public class TaskContext: IDisposable
    {
        public TaskContext(UndoRedoStack<Task> stack)
        {
            _stack = stack;
        }

        public UndoRedoStack<Task> Stack
        {
            get { return _stack; }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                _stack.Clear();
            }
        }

        private UndoRedoStack<Task> _stack;
    }

    public class TaskManager: IDisposable
    {

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only the true path does work. _savedContext stays null until the first PushContext, and
        /// each saved context is popped and disposed.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {

            if (disposing)
            {
                _stack.Clear();
                if (_savedContext != null)
                {
                    while (_savedContext.Count > 0)
                    {
                        TaskContext context = _savedContext.Pop();
                        context.Dispose();
                    }

                }
            }

        }

        /// <summary>
        /// FinishTask runs first, so this raises TaskChanged twice, once for FinishTask and once
        /// for PushContext.
        /// </summary>
        public void PushContext()
        {
            FinishTask();
            if (_savedContext == null)
                _savedContext = new Stack<TaskContext>();
            _savedContext.Push(new TaskContext(_stack));
            _stack = new UndoRedoStack<Task>();
            OnTaskChanged(TaskChangedCause.PushContext);
        }

        /// <summary>
        /// Returns null if no context was ever pushed. The result wraps the history being left, and
        /// disposing it clears that history.
        /// </summary>
        public TaskContext PopContext()
        {
            FinishTask();
            if (_savedContext == null)
                return null;
            TaskContext stack = _savedContext.Pop();
            TaskContext result = new TaskContext(_stack);
            _stack = stack.Stack;
            OnTaskChanged(TaskChangedCause.PopContext);
            return result;
        }

        public event EventHandler<TaskChangedEventArgs> TaskChanged;

        protected virtual void OnTaskChanged(TaskChangedCause cause)
        {
            EventHandler<TaskChangedEventArgs> handler = TaskChanged;
            if (handler != null)
                handler(this, new TaskChangedEventArgs(cause));
        }

        public void Clear()
        {
            ClearRedo();
            ClearUndo();
        }

        public void ClearRedo()
        {
            bool bChanged = _stack.CanRedo;
            _stack.ClearRedo();
            if (bChanged)
                OnTaskChanged(TaskChangedCause.ClearRedo);
        }

        private void ClearUndo()
        {
            bool bChanged = _stack.CanUndo;
            _stack.ClearUndo();
            if (bChanged)
                OnTaskChanged(TaskChangedCause.ClearUndo);
        }

        /// <summary>
        /// Clearing redo first means that adding after an Undo drops every redoable entry. If Merge
        /// returns a task, it replaces the top entry and AddTask is not raised. If the merged task
        /// is not IsValid, the popped top stays removed.
        /// </summary>
        public void AddTask(Task t) 
        {
            ClearRedo();
            bool bMerged = false;
            if (!_bTaskFinished && this.CanUndo)
            {
                Task lastUndo = _stack.PeekUndo();
                Task merge = lastUndo.Merge(t);
                if (merge != null)
                {
                    _stack.PopUndo();
                    t = merge;
                    bMerged = true;
                }
            }
            if (t.IsValid)
            {
                _stack.PushUndo(t);
                // Leaves the new top open, so the next AddTask may merge into it.
                _bTaskFinished = false;
                if (!bMerged)
                    OnTaskChanged(TaskChangedCause.AddTask);
            }
        }

        /// <summary>
        /// Closes the top entry, so the next AddTask pushes a separate entry instead of merging.
        /// </summary>
        public void FinishTask() 
        {
            _bTaskFinished = true;
            OnTaskChanged(TaskChangedCause.FinishTask);
        }

        /// <summary>
        /// Like Undo, but it also drops the redo side, so the cancelled task cannot be redone.
        /// </summary>
        public void CancelTask() 
        {
            if (!CanUndo) 
                return;
            _bTaskFinished = true;
            Task t = _stack.Undo();
            t.Undo();
            _stack.ClearRedo();
            OnTaskChanged(TaskChangedCause.Cancel);
        }

        public void Undo() 
        {
            if (!this.CanUndo) 
                return;
            // Closes the history, so a later AddTask will not merge into the entry now on top.
            _bTaskFinished = true;
            Task t = _stack.Undo();
            t.Undo();
            OnTaskChanged(TaskChangedCause.Undo);
        }

        public bool CanUndo 
        {
            get { return _stack.CanUndo; }
        }

        public string UndoDescription 
        {
            get { return Description(_stack.PeekUndo()); }
        }

        /// <summary>
        /// A null task gives an empty string.
        /// </summary>
        private static string Description(Task t) 
        {
            return t == null ? "" : t.Description;
        }

        public void Redo() 
        {
            if (!this.CanRedo) 
                return;
            _stack.Redo().Redo();
            OnTaskChanged(TaskChangedCause.Redo);
        }

        public bool CanRedo 
        {
            get { return _stack.CanRedo; }
        }

        public string RedoDescription 
        {
            get { return Description(_stack.PeekRedo()); }
        }

        private UndoRedoStack<Task> _stack = new UndoRedoStack<Task>();
        /// <summary>
        /// When false, the top undo entry is still open for merging.
        /// </summary>
        private bool _bTaskFinished = false;
        private Stack<TaskContext> _savedContext;

    }
}
