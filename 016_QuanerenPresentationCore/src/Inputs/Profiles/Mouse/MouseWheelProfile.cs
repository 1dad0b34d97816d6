/*
 * An immutable profile for a wheel turn in one direction. It compares and hashes by id and
 * direction, can always execute, and WithId copies it under another id.
 */
using System;
using System.Reflection;

namespace Quaneren.Presentation.Core.Inputs.Profiles.Mouse
{
    [Obfuscation (Exclude = true)]
    public class MouseWheelProfile : Profile, IEquatable<MouseWheelProfile>
    {
        public MouseWheelProfile (string id, WheelDirection direction) : base (id)
        {
            this.Direction = direction;
        }

        public WheelDirection Direction { get; }

        public override bool Equals (object obj)
        {
            if (obj == null)
                return false;

            if (ReferenceEquals (this, obj))
                return true;

            if (obj is MouseWheelProfile mouseWheelProfile)
                return this.Equals (mouseWheelProfile);

            return false;
        }

        public bool Equals (MouseWheelProfile other)
        {
            if (other == null)
                return false;

            if (ReferenceEquals (this, other))
                return true;

            return other.ID == this.ID && other.Direction == this.Direction;
        }

        public override int GetHashCode ()
        {
            // Same 19/31 scheme as MouseProfile over the two members Equals compares. ID must be
            // non-null.
            return (19 * 31 + this.ID.GetHashCode ()) * 31 + this.Direction.GetHashCode ();
        }

        public override bool CanExecute ()
        {
            // Unlike MouseProfile there is no keyboard check, so the wheel profile fires whatever
            // modifiers are held.
            return true;
        }

        public override Profile WithId (string id)
        {
            return new MouseWheelProfile (id, Direction);
        }
    }
}
