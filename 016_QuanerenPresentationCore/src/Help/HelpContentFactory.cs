/*
 * Builds a ribbon ScreenTip from a HelpContentControl, or returns null when the control is missing
 * or has super tips turned off. The header adds the hotkey in parentheses when the control has
 * one. The image is copied when it is an ImageSource and bound when it is a Binding.
 */
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Quaneren.Presentation.Core.MarkupExtensions;
using ActiproSoftware.Windows.Controls.Ribbon.Controls;

namespace Quaneren.Presentation.Core.Help
{
    public static class HelpContentFactory
    {
        public static ScreenTip GetToolTip(HelpContentControl helpControl)
        {
            if (helpControl == null || helpControl.EnableSuperTip == false)
                return null;

            // Inititalize tooltip content.
            var screentip = new ScreenTip
            {
                HelpUri = TypeToUri.Get(helpControl.GetType(), null), // Sets the URI to the html document the being shown in the top right corner of the dialog.
                Header = helpControl.HasHotkey ? helpControl.Title + " (" + helpControl.HotKey + ")" : helpControl.Title,
                Description = helpControl.Description,
                Footer = helpControl.Footer,
                MinWidth = 300
            };

            // Appropriately set the Image source.
            switch (helpControl.Image)
            {
                // Any other Image value, including null, leaves the screen tip with no image.
                case System.Windows.Media.ImageSource source:
                    screentip.ImageSource = source;
                    break;
                case System.Windows.Data.Binding binding:
                    screentip.SetBinding(ScreenTip.ImageSourceProperty, binding);
                    break;
            }

            return screentip;
        }
    }
}
