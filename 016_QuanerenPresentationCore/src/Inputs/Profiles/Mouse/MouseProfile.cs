/*
 * An immutable input profile matching a mouse event by its three button states, the changed button
 * and a click count. Shorter constructors fill in defaults, including a click count of
 * int.MaxValue when none is given. Equality and hashing cover the id and all six mouse members.
 * CanExecute allows firing only with no keyboard modifiers held, and WithId clones under a new id.
 */
using System;
using System.Reflection;
using System.Windows.Input;

namespace Quaneren.Presentation.Core.Inputs.Profiles.Mouse
{
    [Obfuscation (Exclude = true)]
    public class MouseProfile : Profile, IEquatable<MouseProfile>
    {
        /// <summary>
        /// Without a click count, int.MaxValue is used. Missing buttons default to middle Released
        /// and changed button Left.
        /// </summary>
        public MouseProfile (string id, MouseEvent mouseEvent, MouseButtonState leftButton, MouseButtonState rightButton) : this (id, mouseEvent, leftButton, rightButton, MouseButtonState.Released, MouseButton.Left, int.MaxValue)
        {
        }

        public MouseProfile (string id, MouseEvent mouseEvent, MouseButtonState leftButton, MouseButtonState rightButton, int clickCount) : this (id, mouseEvent, leftButton, rightButton, MouseButtonState.Released, MouseButton.Left, clickCount)
        {
        }

        public MouseProfile (string id, MouseEvent mouseEvent, MouseButton changedButton) : this (id, mouseEvent, MouseButtonState.Released, MouseButtonState.Released, MouseButtonState.Released, changedButton, int.MaxValue)
        {
        }


        public MouseProfile (string id, MouseEvent mouseEvent, 
            MouseButtonState leftButton, MouseButtonState rightButton, MouseButtonState middleButton) : this (id, mouseEvent, leftButton, rightButton, middleButton, MouseButton.Left, int.MaxValue)
        {
        }

        public MouseProfile (string id, MouseEvent mouseEvent, MouseButtonState leftButton, MouseButtonState rightButton, MouseButtonState middleButton, MouseButton changedButton, int clickCount) : base (id)
        {
            this.MouseEvent = mouseEvent;
            this.LeftButton = leftButton;
            this.RightButton = rightButton;
            this.MiddleButton = middleButton;
            this.ChangedButton = changedButton;
            this.ClickCount = clickCount;
        }

        public override bool Equals (object obj)
        {
            if (obj == null)
                return false;

            if (ReferenceEquals (this, obj))
                return true;

            if (obj is MouseProfile mouseProfile)
                return this.Equals (mouseProfile);

            return false;
        }

        public bool Equals (MouseProfile other)
        {
            if (other == null)
                return false;

            if (ReferenceEquals (this, other))
                return true;

            // ID is part of equality, so two profiles with identical mouse settings but different
            // ids are unequal.
            return other.ID == ID && other.MouseEvent == this.MouseEvent
                && other.LeftButton == this.LeftButton && other.RightButton == this.RightButton && other.MiddleButton == this.MiddleButton
                && other.ChangedButton == this.ChangedButton && other.ClickCount == this.ClickCount;
        }

        public override int GetHashCode ()
        {
            // Multiply-by-31 combination over the same seven members Equals compares, so equal
            // profiles hash equally. ID must be non-null here.
            return ((((((19 * 31 + this.ID.GetHashCode ()) * 31 + this.MouseEvent.GetHashCode ()) * 31 + LeftButton.GetHashCode ()) * 31 + RightButton.GetHashCode ()) * 31 + MiddleButton.GetHashCode ()) * 31 + ChangedButton.GetHashCode ()) * 31 + ClickCount.GetHashCode ();
        }

        public override bool CanExecute ()
        {
            // True only when Keyboard.Modifiers is None. ModifierMouseProfile overrides this with
            // its own modifier check.
            return System.Windows.Input.Keyboard.Modifiers == ModifierKeys.None;
        }

        /// <summary>
        /// All properties are get-only, so a different id means a new instance with the same mouse
        /// settings.
        /// </summary>
        public override Profile WithId (string id)
        {
            return new MouseProfile (id, MouseEvent, LeftButton, RightButton, MiddleButton, ChangedButton, ClickCount);
        }

        public MouseEvent MouseEvent { get; }

        public MouseButtonState LeftButton { get; }

        public MouseButtonState RightButton { get; }

        public MouseButtonState MiddleButton { get; }

        public MouseButton ChangedButton { get; }

        public int ClickCount { get; }           
    }
}
