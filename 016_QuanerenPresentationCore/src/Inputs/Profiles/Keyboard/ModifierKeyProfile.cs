using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

namespace Quaneren.Presentation.Core.Inputs.Profiles.Keyboard
{
    /// <summary>
    ///     Represents a specific profile that declares a specific modifier state in
    ///     addition to the keyboard profile declaration.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    public class ModifierKeyProfile : KeyProfile, IEquatable<ModifierKeyProfile>
    {
        /// <summary>
        ///     Creates a new instance of the <see cref="ModifierKeyProfile" /> type using the
        ///     specified values.
        /// </summary>
        /// <param name="id">The unique ID of this <see cref="ModifierKeyProfile" />.</param>
        /// <param name="key">A <see cref="Key" /> .</param>
        /// <param name="state">
        ///     A <see cref="KeyState" /> representing the state of this instance's <see cref="Key" />.
        /// </param>
        /// <param name="repeat">
        ///     True if this instance should or should not repeat.
        /// </param>
        /// <param name="modifiers">
        ///     A collection of <see cref="Key" /> objects to be used as modifiers for this instance.
        /// </param>
        /// <param name="modifierState">
        ///     The desired <see cref="ModifierKeyState" /> of this instance.
        /// </param>
        public ModifierKeyProfile(string id, Key key, KeyState state, bool repeat, IEnumerable<Key> modifiers, ModifierKeyState modifierState) : base(id, key, state, repeat)
        {
            // The modifiers are sorted so that the ordered Zip in Equals matches the same set
            // given in any order.
            Modifiers = new ReadOnlyCollection<Key>(modifiers.OrderBy(k => k).ToList());
            ModifierState = modifierState;
        }

        /// <summary>
        ///     Gets the collection of <see cref="Key" /> objects that are being used as
        ///     modifier keys for this instance.
        /// </summary>
        public ReadOnlyCollection<Key> Modifiers { get; }

        /// <summary>
        ///     Gets the <see cref="ModifierKeyState" /> value indicating the specified
        ///     state of this <see cref="ModifierKeyProfile" /> object, expressed as a
        ///     value of the <see cref="ModifierKeyState" /> enumerator.
        /// </summary>
        public ModifierKeyState ModifierState { get; }

        /// <summary>
        ///     Compares this <see cref="ModifierKeyProfile" /> object to the passed
        ///     object to determine if they are equivalent.
        /// </summary>
        /// <param name="obj">
        ///     An <see cref="Object" /> to which this
        ///     <see cref="ModifierKeyProfile" /> is to be compared.
        /// </param>
        /// <returns>
        ///     True if the two object are equivalent, as determined by this object's
        ///     <see cref="Key" />, <see cref="KeyState" />, <see cref="Repeat" /> and
        ///     <see cref="ModifierState" />.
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

            // If Object cannot be cast to ModifierKeyProfile return false.
            return obj is ModifierKeyProfile p && Equals(p);
        }

        /// <summary>
        ///     Compares this <see cref="ModifierKeyProfile" /> object to the passed
        ///     object to determine if they are equivalent.
        /// </summary>
        /// <param name="other">
        ///     An <see cref="ModifierKeyProfile" /> object to which this
        ///     <see cref="ModifierKeyProfile" /> is to be compared.
        /// </param>
        /// <returns>
        ///     True if the two object are equivalent, as determined by this object's
        ///     <see cref="Key" />, <see cref="KeyState" />, <see cref="Repeat" /> and
        ///     <see cref="ModifierState" />.
        /// </returns>
        public bool Equals(ModifierKeyProfile other)
        {
            // If parameter is null, return false.
            if (other == null)
            {
                return false;
            }

            // If parameter is same as this reference, return true.
            if (ReferenceEquals(other, this))
            {
                return true;
            }

            // Return false if the modifiers do not match
            if (Modifiers.Count != other.Modifiers.Count)
            {
                return false;
            }

            if (Modifiers.Count > 0)
            {
                // Check every modifier is the same
                if (!Modifiers.Zip(other.Modifiers, (k1, k2) => new { Key1 = k1, Key2 = k2 }).All(p => p.Key1 == p.Key2))
                {
                    return false;
                }
            }

            // ID is not compared here, unlike in KeyProfile.Equals, so profiles that differ only
            // by ID count as equal.
            return base.Key == other.Key && base.State == other.State && Repeat == other.Repeat && ModifierState == other.ModifierState;
        }

        /// <summary>
        ///     Serves as a hash function for this <see cref="ModifierKeyProfile" />.
        /// </summary>
        /// <returns>
        ///     A hash code for the current <see cref="ModifierKeyProfile" />.
        /// </returns>
        public override int GetHashCode()
        {
            unchecked
            {
                int result = base.Key.GetHashCode();
                result = (result * 397) ^ base.State.GetHashCode();
                result = (result * 397) ^ Repeat.GetHashCode();
                // The hash combines each modifier key in order, matching the ordered comparison in
                // Equals, so equal modifier lists held in different instances hash the same.
                if (Modifiers != null)
                {
                    foreach (Key modifier in Modifiers)
                    {
                        result = (result * 397) ^ modifier.GetHashCode();
                    }
                }
                result = (result * 397) ^ (int) ModifierState;
                // ID is hashed too, so profiles that share a gesture under different IDs (as a
                // tool's cancel actions do) stay separate keys in the profile manager.
                result = (result * 397) ^ (ID != null ? ID.GetHashCode() : 0);

                return result;
            }
        }


        /// <summary>
        /// Implements the <see cref="Profile.CanExecute"/> method.
        /// </summary>
        /// <returns></returns>
        public override bool CanExecute()
        {
            return ModifierProfileUtilities.CanExecuteModifierProfile(Modifiers, ModifierState);
        }

        /// <summary>
        /// Procreates a new profile that is identical except the specified ID
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public override Profile WithId(string id)
        {
            return new ModifierKeyProfile(id, base.Key, base.State, base.Repeat, Modifiers, ModifierState);
        }
    }
}
