using System;
using System.Diagnostics;

namespace Quaneren.Core.States
{
    /// <summary>
    /// Defines a state node in a <see cref="StateGraph"/> A single node in the state graph, identifies a condition.
    /// Every constructed state is unique: two states are only equal when they are the same instance id,
    /// even if they share the same name.
    /// </summary>
    [DebuggerDisplay("{Name}-{_id}")]
    public struct State
    {
        /// <summary>
        /// default(State) has an empty Guid, so NullState equals every other unconstructed State.
        /// </summary>
        private Guid _id;
        public static readonly State NullState;

        private readonly string _name;
        public string Name
        {
            get { return _name; }
        }

        /// <summary>
        /// Each construction draws a new Guid, so two states built with the same name are still
        /// different.
        /// </summary>
        public State(string name)
        {
            _name = name;
            _id = Guid.NewGuid();
        }

        /// <summary>
        /// Overridden Equals.  Compares the unique ids.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is State))
                return false;

            return _id.Equals(((State)obj)._id);
        }

        /// <summary>
        /// Overridden GetHashCode.  Based on the unique id.
        /// </summary>
        public override int GetHashCode()
        {
            return _id.GetHashCode();
        }

        public static bool operator ==(State a, State b)
        {
            // Equals boxes both values and calls the overridden Equals, comparing ids.
            return Equals(a, b);
        }

        public static bool operator !=(State a, State b)
        {
            return !Equals(a, b);
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
