using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using InputKeyboard = System.Windows.Input.Keyboard;

namespace Quaneren.Presentation.Core.Inputs.Profiles.Keyboard
{
    /// <summary>
    /// The profile matches a single key. It can execute only while no Ctrl, Alt or Shift key is
    /// held, unless that key is itself a modifier.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    public class KeyProfile : Profile, IEquatable<KeyProfile>
    {
        /// <summary>
        /// The Windows keys are not in this list, so holding them does not block a plain
        /// KeyProfile.
        /// </summary>
        private static readonly List<Key> ModifierKeys = new List<Key>{Key.LeftCtrl, Key.RightCtrl, Key.LeftAlt, Key.RightAlt, Key.LeftShift, Key.RightShift};

        /// <summary>
        ///     Creates a new <see cref="KeyProfile" /> object using the specified
        ///     values.
        /// </summary>
        /// <param name="id">A <see cref="string" /></param>
        /// <param name="key">The <see cref="Key" />.</param>
        /// <param name="state">The <see cref="KeyState" />.</param>
        /// <param name="repeat">The repeat <see cref="bool" />.</param>
        public KeyProfile(string id, Key key, KeyState state, bool repeat = false) : base(id)
        {
            Key = key;
            State = state;
            Repeat = repeat;
        }

        /// <summary>
        ///     Gets the <see cref="Key" /> object to compare input with.
        /// </summary>
        public Key Key { get; }

        /// <summary>
        ///     Gets the <see cref="KeyState" /> value to compare input with.
        /// </summary>
        public KeyState State { get; }

        /// <summary>
        ///     Gets the <see cref="Boolean" /> value to compare input with.
        /// </summary>
        public bool Repeat { get; }

        /// <summary>
        ///     Compares this <see cref="KeyProfile" /> to the specified <see cref="object" />
        ///     to determine of they are logically equivalent.
        /// </summary>
        /// <param name="obj">
        ///     The <see cref="Object" /> to compare to in order to determine
        ///     if they are logically equivalent to this <see cref="KeyProfile" /> object.
        /// </param>
        /// <returns>
        ///     True if the passed <see cref="Object" /> is an instance of the
        ///     <see cref="KeyProfile" /> type and equivalency was determined, or
        ///     False.
        /// </returns>
        public override bool Equals(object obj)
        {
            // If parameter is null, return false.
            if (obj == null)
            {
                return false;
            }

            // If parameter is same as this reference, return true.
            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // If Object cannot be cast to KeyProfile return false.
            return obj is KeyProfile kp && Equals(kp);
        }

        /// <summary>
        ///     Compares this <see cref="KeyProfile" /> to the specified <see cref="KeyProfile" />
        ///     to determine of they are logically equivalent.
        /// </summary>
        /// <param name="other">
        ///     The <see cref="KeyProfile" /> to compare to in order to determine
        ///     if they are logically equivalent to this <see cref="KeyProfile" /> object.
        /// </param>
        /// <returns>
        ///     True if the passed <see cref="KeyProfile" /> is logically equivalent
        ///     to this <see cref="KeyProfile" /> object, or False.
        /// </returns>
        public bool Equals(KeyProfile other)
        {
            // If parameter is null, return false.
            if (other == null)
            {
                return false;
            }

            // If parameter is same as this reference, return true.
            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // ID takes part in equality, so two profiles with the same key and different IDs are
            // not equal. ID must not be null.
            return Key == other.Key && State == other.State && Repeat.Equals(other.Repeat) && ID.Equals(other.ID);
        }

        /// <summary>
        ///     Serves as a hash function for this <see cref="KeyProfile" />.
        /// </summary>
        /// <returns>
        ///     A hash code for the current <see cref="KeyProfile" />.
        /// </returns>
        public override int GetHashCode()
        {
            unchecked
            {
                // ID is left out of the hash. Profiles that differ only by ID have the same hash,
                // which is allowed.
                int result = (int) Key;
                result = (result * 397) ^ (int) State;
                result = (result * 397) ^ Repeat.GetHashCode();

                return result;
            }
        }

        /// <summary>
        /// Implements the <see cref="Profile.CanExecute"/> method.
        /// </summary>
        /// <returns></returns>
        public override bool CanExecute()
        {
            // A profile bound to Ctrl, Alt or Shift itself must still fire while that key is down.
            if (ModifierKeys.Any(k => k == Key))
            {
                return true;
            }

            return !ModifierKeys.Any(InputKeyboard.IsKeyDown);
        }

        /// <summary>
        /// Procreates a new profile that is identical except the specified ID
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public override Profile WithId(string id)
        {
            // Returns a new object with the same key, state and repeat settings. Under KeyProfile
            // equality it is not equal to the original unless the IDs match.
            return new KeyProfile(id, Key, State, Repeat);
        }
    }
}
