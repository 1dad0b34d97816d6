/*
 * Opens the debug console dialog for the element's DataContext once the most recent key presses
 * spell the keyword. It listens on PreviewKeyDown, so keys are seen before descendant controls
 * handle them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;
using Quaneren.Presentation.Core.Debugging;

namespace Quaneren.Presentation.Core.Behaviors
{
    public class DebugConsoleLauncher : Behavior<FrameworkElement>
    {
        private const string Keyword = "~DEBUG";

        /// <summary>
        /// Sliding window of recent keys, kept to at most as many keys as the keyword has
        /// characters.
        /// </summary>
        private readonly List<Key> _keys = new List<Key>();

        /// <summary>
        /// Oem3 is written as "~", and every other key as its enum name. For example, Oem3, D, E,
        /// B, U, G join to "~DEBUG".
        /// </summary>
        private static string GetKeyString(Key key)
        {
            if (key == Key.Oem3)
            {
                return "~";
            }

            return key.ToString();
        }

        private void AssociatedObject_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Drops the oldest key before adding, so after the add the window holds at most
            // Keyword.Length keys.
            if (this._keys.Count >= Keyword.Length)
            {
                this._keys.RemoveAt(0);
            }

            this._keys.Add(e.Key);

            // The list always holds at least one key here, so Aggregate has a seed. A key whose
            // name has several letters, such as LeftShift, lengthens the joined string, so no
            // match is possible until it slides out.
            string keyString = this._keys.Select(GetKeyString).Aggregate((s1, s2) => s1 + s2);
            if (!keyString.Equals(Keyword))
            {
                return;
            }

            DebugConsoleDialog.Show(this.AssociatedObject.DataContext);
            // Clearing means the whole keyword must be typed again to reopen the dialog.
            this._keys.Clear();
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            this.AssociatedObject.PreviewKeyDown += this.AssociatedObject_PreviewKeyDown;
        }

        protected override void OnDetaching()
        {
            this.AssociatedObject.PreviewKeyDown -= this.AssociatedObject_PreviewKeyDown;
            base.OnDetaching();
        }
    }
}
