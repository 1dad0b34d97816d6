/*
 * A mouse input profile that also names a set of modifier keys and the state they must be in.
 * Modifiers are stored sorted, so equality and hashing do not depend on the order the keys were
 * given. Both extend the MouseProfile comparison with the modifier list and state. Whether the
 * profile can fire is decided by ModifierProfileUtilities from those two values. WithId clones the
 * profile under another id.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Windows.Input;

using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;

namespace Quaneren.Presentation.Core.Inputs.Profiles.Mouse
{
    [Obfuscation (Exclude = true)]
    public class ModifierMouseProfile : MouseProfile, IEquatable<ModifierMouseProfile>
    {
        /// <summary>
        /// These shorter overloads fill in middle Released, changed button Left and a click count
        /// of 1. MouseProfile's own shorter overloads use int.MaxValue instead.
        /// </summary>
        public ModifierMouseProfile (string id, MouseEvent mouseEvent, MouseButtonState leftButton, MouseButtonState rightButton, IEnumerable<Key> modifiers, ModifierKeyState modifierState) : this (id, mouseEvent, leftButton, rightButton, MouseButtonState.Released, MouseButton.Left, 1, modifiers, modifierState)
        {
        }

        public ModifierMouseProfile (string id, MouseEvent mouseEvent, MouseButtonState leftButton, MouseButtonState rightButton, int clickCount, IEnumerable<Key> modifiers, ModifierKeyState modifierState) : this (id, mouseEvent, leftButton, rightButton, MouseButtonState.Released, MouseButton.Left, clickCount, modifiers, modifierState)
        {
        }

        /// <summary>
        /// For this overload all three button states are Released and the event is described by
        /// changedButton alone.
        /// </summary>
        public ModifierMouseProfile (string id, MouseEvent mouseEvent, MouseButton changedButton, IEnumerable<Key> modifiers, ModifierKeyState modifierState) : this (id, mouseEvent, MouseButtonState.Released, MouseButtonState.Released, MouseButtonState.Released, changedButton, 1, modifiers, modifierState)
        {
        }

        public ModifierMouseProfile (string id, MouseEvent mouseEvent, 
            MouseButtonState leftButton, MouseButtonState rightButton, MouseButtonState middleButton,
            MouseButton changedButton, int clickCount, 
            IEnumerable<Key> modifiers, ModifierKeyState modifierState) : base (id, mouseEvent, leftButton, rightButton, middleButton, changedButton, clickCount)
        {
            // Sorting gives one canonical order: Ctrl plus Shift and Shift plus Ctrl yield the
            // same list. A null modifiers argument throws from OrderBy.
            this.Modifiers = new ReadOnlyCollection<Key>(modifiers.OrderBy (key => key).ToList ());
            this.ModifierState = modifierState;
        }

        public ReadOnlyCollection<Key> Modifiers { get; }

        /// <summary>
        /// The left and right variants of Shift, Ctrl and Alt, six keys, yielded afresh on each
        /// enumeration.
        /// </summary>
        public static IEnumerable<Key> AllModifiers
        {
            get
            {
                yield return Key.LeftShift;
                yield return Key.LeftCtrl;
                yield return Key.LeftAlt;
                yield return Key.RightShift;
                yield return Key.RightCtrl;
                yield return Key.RightAlt;
            }
        }

        public ModifierKeyState ModifierState { get; }

        public override bool Equals (object obj)
        {
            if (obj == null)
                return false;

            if (ReferenceEquals (this, obj))
                return true;

            if (obj is ModifierMouseProfile modifierMouseProfile)
                return this.Equals (modifierMouseProfile);

            return false;
        }

        public bool Equals (ModifierMouseProfile other)
        {
            if (other == null)
                return false;

            if (ReferenceEquals (this, other))
                return true;

            // Both lists were sorted at construction, so the equal-count check plus a pairwise
            // compare matches the same keys given in any order.
            if (this.Modifiers.Count != other.Modifiers.Count)
                return false;

            if (this.Modifiers.Count > 0)
            {
                var pairs = this.Modifiers.Zip (other.Modifiers, (k1, k2) => new { Key1 = k1, Key2 = k2, });
                if (!pairs.All (p => p.Key1 == p.Key2))
                    return false;
            }

            // base.Equals adds the id, event, three button states, changed button and click count.
            return base.Equals (other) && other.ModifierState == this.ModifierState;
        }

        public override int GetHashCode ()
        {
            // Folds each sorted key as hash * 31 + key, starting at 19, then XORs in ModifierState
            // plus 1 and combines with the base hash. Equal profiles have equal sorted lists, so
            // they hash alike.
            var hash = Modifiers.Aggregate (19, (current, key) => current * 31 + key.GetHashCode ());
            hash ^= ((int)ModifierState) + 1;

            return 19 + hash * 31 + base.GetHashCode ();
        }

        public override bool CanExecute ()
        {
            return ModifierProfileUtilities.CanExecuteModifierProfile (Modifiers, ModifierState);
        }

        public override Profile WithId (string id)
        {
            return new ModifierMouseProfile (id, MouseEvent, LeftButton, RightButton, MiddleButton, ChangedButton, ClickCount, Modifiers, ModifierState);
        }
    }
}
