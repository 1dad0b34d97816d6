using System;
using System.Windows.Input;
using Quaneren.Presentation.Core.Command;
using GalaSoft.MvvmLight.CommandWpf;

namespace Quaneren.Presentation.Core.Command
{
    /// <summary>
    /// Adds Key and Gesture input properties to command
    /// </summary>
    public class GestureCommand : RelayCommand
        , IGestureCommand
    {
        /// <summary>
        /// Constructor that takes in commands and key bindings
        /// </summary>
        /// <param name="execute">Execute Action</param>
        /// <param name="gestureKey">Keyboard key that causes execute to fire</param>
        /// <param name="gestureModifier">Keyboard modifier that causes execute to fire</param>
        public GestureCommand(Action execute, Key gestureKey = Key.None, ModifierKeys gestureModifier = ModifierKeys.None, MouseAction mouseGesture = MouseAction.None)
            : base(execute, false)
        {
            // Every gesture argument is optional, so a command can be built from the action alone.
            // The false given to the base is MVVM Light's keepTargetAlive flag.
            GestureKey = gestureKey;
            GestureModifier = gestureModifier;
            MouseGesture = mouseGesture;
        }

        /// <summary>
        /// Constructor that takes in execute and can execute methods and key bindings
        /// </summary>
        /// <param name="execute">Execute Action</param>
        /// <param name="gestureKey">Keyboard key that causes execute to fire</param>
        /// <param name="gestureModifier">Keyboard modifier that causes execute to fire</param>
        public GestureCommand(Action execute, Func<bool> canExecute, Key gestureKey = Key.None, ModifierKeys gestureModifier = ModifierKeys.None, MouseAction mouseGesture = MouseAction.None)
            : base(execute, canExecute, false)
        {
            GestureKey = gestureKey;
            GestureModifier = gestureModifier;
            MouseGesture = mouseGesture;
        }

        /// <summary>
        /// Gets or sets Gesture Key
        /// </summary>
        public Key GestureKey { get; set; }

        /// <summary>
        /// Gets or sets Gesture Modifier
        /// </summary>
        public ModifierKeys GestureModifier { get; set; }

        /// <summary>
        /// Gets or sets MouseGesture
        /// </summary>
        public MouseAction MouseGesture { get; set; }

        /// <summary>
        /// Create tooltip from gesture keys
        /// </summary>
        public string GestureText
        {
            get
            {
                // Modifiers appear in the fixed order Shift, Ctrl, Alt, Windows, whatever order
                // they were combined in. Then comes the mouse action, then the key. Example:
                // Control|Shift with Key.S gives "Shift+Ctrl+S".
                String gestureText = "";
                if (this.GestureModifier.HasFlag(ModifierKeys.Shift))
                    gestureText += ModifierKeys.Shift + "+";
                // Control is written as "Ctrl", while the other modifiers use their enum names.
                if (this.GestureModifier.HasFlag(ModifierKeys.Control))
                    gestureText += "Ctrl" + "+";
                if (this.GestureModifier.HasFlag(ModifierKeys.Alt))
                    gestureText += ModifierKeys.Alt + "+";
                if (this.GestureModifier.HasFlag(ModifierKeys.Windows))
                    gestureText += ModifierKeys.Windows + "+";
                // The key is always appended, so a command with no gestures shows "None". Control
                // with LeftClick and Key.None gives "Ctrl+LeftClick+None".
                if (this.MouseGesture != MouseAction.None)
                    gestureText += this.MouseGesture + "+";
                gestureText += this.GestureKey;
                return gestureText;
            }
        }
    }
}
