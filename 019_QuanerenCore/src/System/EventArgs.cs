/*
 * A generic event argument that carries a single value, set once at construction.
 */
using System;

namespace System
{
    public class EventArgs<T> : EventArgs
    {
        public EventArgs(T value)
        {
            this.Value = value;
        }

        public T Value { get; private set; }
    }
}
