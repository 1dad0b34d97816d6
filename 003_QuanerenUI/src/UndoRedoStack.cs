/*
 * Keeps two stacks of operations so that undo moves an item from the undo stack to the redo stack
 * and redo moves it back. Since items are class instances, Undo, Redo and the Peek methods return
 * null on an empty stack instead of throwing, but PopUndo does not. Clearing a stack disposes each
 * popped item that implements IDisposable, optionally running a callback first. Remove filters
 * both stacks while keeping the order of the remaining items. History enumeration is lazy and
 * reflects the stacks at iteration time.
 */
namespace Quaneren.UI
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class UndoRedoStack<T> where T : class
    {
        Stack<T> _stackUndo = new Stack<T>();
        Stack<T> _stackRedo = new Stack<T>();

        static void DisposeOfStack(Stack<T> stack)
        {
            DisposeOfStack(stack, null);
        }

        /// <summary>
        /// Pops until empty, skipping nulls; each remaining item gets the optional action before
        /// Dispose, so the callback sees it undisposed.
        /// </summary>
        static void DisposeOfStack(Stack<T> stack, Action<T> action)
        {
            if (stack == null) return;

            while (stack.Count > 0)
            {
                var item = stack.Pop();
                if (item == null) continue;
                if (action != null) action(item);
                var disposable = item as IDisposable;
                if (disposable != null) disposable.Dispose();
            }
        }

        public void Remove(Func<T, bool> predicate)
        {
            // Each filtering pass reverses the order, and copying back reverses it again: A,B,C
            // with B removed ends as A,C with C on top. Removed items are not disposed.
            Transfer(Transfer(_stackRedo, new Stack<T>(), (t) => !predicate(t)), _stackRedo, t => true);
            Transfer(Transfer(_stackUndo, new Stack<T>(), (t) => !predicate(t)), _stackUndo, t => true);
        }

        static Stack<U> Transfer<U>(Stack<U> from, Stack<U> to, Func<U, bool> predicate)
        {

            while (from.Count > 0)
            {
                var t = from.Pop();
                if (predicate(t))
                    to.Push(t);
            }

            return to;
        }

        public void Clear()
        {
            ClearRedo();
            ClearUndo();
        }
        public void ClearRedo()
        {
            UndoRedoStack<T>.DisposeOfStack(_stackRedo);
        }
        public void ClearRedo(Action<T> action)
        {
            UndoRedoStack<T>.DisposeOfStack(_stackRedo, action);
        }
        public void ClearUndo()
        {
            UndoRedoStack<T>.DisposeOfStack(_stackUndo);
        }
        public void ClearUndo(Action<T> action)
        {
            UndoRedoStack<T>.DisposeOfStack(_stackUndo, action);
        }

        /// <summary>
        /// Moves the top item between stacks; Undo and Redo check that the source stack is
        /// non-empty before calling this.
        /// </summary>
        static T Do(Stack<T> stackUndo, Stack<T> stackRedo)
        {
            var item = stackUndo.Pop();
            stackRedo.Push(item);
            return item;
        }

        /// <summary>
        /// detaches operation from undo stack and puts it to redo stack
        /// </summary>
        public T Undo()
        {
            if (!CanUndo) return null;
            return UndoRedoStack<T>.Do(_stackUndo, _stackRedo);
        }
        public bool CanUndo
        {
            get
            {
                return _stackUndo.Count > 0;
            }
        }

        public T PopUndo()
        {
            // Throws InvalidOperationException when the stack is empty, unlike Undo, and does not
            // touch the redo stack.
            return _stackUndo.Pop();
        }
        public void PushUndo(T item)
        {
            // Leaves the redo stack as it is.
            _stackUndo.Push(item);
        }
        public T PeekUndo()
        {
            if (CanUndo) return _stackUndo.Peek();
            return null;
        }

        // detaches operation from redo stack and puts it to undo stack
        public T Redo()
        {
            if (!CanRedo) return null;
            return UndoRedoStack<T>.Do(_stackRedo, _stackUndo);
        }
        public bool CanRedo
        {
            get
            {
                return _stackRedo.Count > 0;
            }
        }

        public T PeekRedo()
        {
            if (CanRedo) return _stackRedo.Peek();
            return null;
        }

        public IEnumerable<U> GetUndoHistory<U>(Func<T, U> selector)
        {
            // A Stack enumerates top first, so Reverse yields the oldest operation first.
            foreach (var x in _stackUndo.Reverse())
                yield return selector(x);
        }

        public IEnumerable<U> GetRedoHistory<U>(Func<T, U> selector)
        {
            // Yields the next operation to redo first.
            foreach (var x in this._stackRedo)
                yield return selector(x);
        }
    }
}
