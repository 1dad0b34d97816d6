using System;
using System.Windows.Input;
using Quaneren.Presentation.Core.Command;
using GalaSoft.MvvmLight.CommandWpf;

namespace Quaneren.Presentation.Core.Command
{
    /// <summary>
    /// Adds Key and Gesture input properties to command
    /// </summary>
    /// <typeparam name="T">Generic T must be specified with RelayCommand instance</typeparam>
    public class GestureCommand<T> : RelayCommand<T>
        , IGestureCommand
    {
        /// <summary>
        /// Constructor that takes in commands and key bindings
        /// </summary>
        /// <param name="execute">Execute Action</param>
        public GestureCommand(Action<T> execute)
            : base(execute, false)
        { }

        /// <summary>
        /// Constructor that takes in execute method and can execute method to determine whether command is enabled or not
        /// </summary>
        /// <param name="execute">Execute Action</param>
        /// <param name="canExecute">CanExecute Func</param>
        public GestureCommand(Action<T> execute, Func<T, bool> canExecute)
            : base(execute, canExecute, false)
        { }

        /// <summary>
        /// Constructor that takes in commands and key bindings
        /// </summary>
        /// <param name="execute">Execute Action</param>
        /// <param name="gestureKey">Keyboard key that causes execute to fire</param>
        /// <param name="gestureModifier">Keyboard modifier that causes execute to fire</param>
        public GestureCommand(Action<T> execute, Key gestureKey, ModifierKeys gestureModifier = ModifierKeys.None, MouseAction mouseGesture = MouseAction.None)
            : base(execute, false)
        {
            // The false given to the base is MVVM Light's keepTargetAlive flag, so the delegates'
            // targets are held only weakly. The key, modifier and mouse action are stored only for
            // bindings and display.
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
        public GestureCommand(Action<T> execute, Func<T, bool> canExecute, Key gestureKey, ModifierKeys gestureModifier = ModifierKeys.None, MouseAction mouseGesture = MouseAction.None)
            : base(execute, canExecute, false)
        {
            // Here the key is required as well; the two constructors without gesture arguments
            // leave key, modifier and mouse action at Key.None, ModifierKeys.None and
            // MouseAction.None.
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
    }
}
