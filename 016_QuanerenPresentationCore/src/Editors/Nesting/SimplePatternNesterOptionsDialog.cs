/*
 * Opens the nester options window as a modal dialog, centred on screen and bound to a new options
 * context. The caller gets that context back only when the dialog result is true; a false or unset
 * result returns null.
 */
using System.Windows;

namespace Quaneren.Presentation.Core.Editors.Nesting
{
    public static class SimplePatternNesterOptionsDialog
    {
        public static readonly object SimplePatternNesterOptionsValidationKey = new object();

        public static SimplePatternNesterOptionsWindowContext ShowDialog()
        {
            var context = new SimplePatternNesterOptionsWindowContext();
            if (new SimplePatternNesterOptionsWindow
            {
                DataContext = context,
                WindowStartupLocation = WindowStartupLocation.CenterScreen
            }
                    .ShowDialog() is true)
            {
                return context;
            }
            return null;
        }
    }
}
