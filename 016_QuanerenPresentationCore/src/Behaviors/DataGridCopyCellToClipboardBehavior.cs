/*
 * Copies a data grid cell's content as Unicode text to the clipboard when Ctrl+C is pressed while
 * the cell has focus. The KeyDown handler is added on attach and removed on detach.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;
using Quaneren.Presentation.Core.Clipboard;

namespace Quaneren.Presentation.Core.Behaviors
{
    public class DataGridCopyCellToClipboardBehavior : Behavior<DataGridCell>
    {
        private void AssociatedObject_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.C)
            {
                return;
            }

            // Either Ctrl key counts, and no other modifier is checked, so Ctrl+Shift+C also
            // copies.
            if (!Keyboard.IsKeyDown(Key.LeftCtrl) && !Keyboard.IsKeyDown(Key.RightCtrl))
            {
                return;
            }

            // A TextBlock cell copies its Text. Any other content falls back to its ToString()
            // result.
            if (this.AssociatedObject.Content is TextBlock content)
            {
                ClipboardEx.SetText(content.Text, TextDataFormat.UnicodeText);
                return;
            }

            ClipboardEx.SetText(this.AssociatedObject.Content.ToString(), TextDataFormat.UnicodeText);
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            this.AssociatedObject.KeyDown += this.AssociatedObject_KeyDown;
        }

        protected override void OnDetaching()
        {
            this.AssociatedObject.KeyDown -= this.AssociatedObject_KeyDown;
            base.OnDetaching();
        }
    }
}
