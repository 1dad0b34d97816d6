/*
 * Converts a cursor resource string, such as a pack URI, into a Cursor using WPF's
 * CursorConverter.
 */
using System.Windows.Input;

namespace Quaneren.Presentation.Core.CursorsPlus
{
    public static class Loader
    {
        public static Cursor FromResourceName(string resourceName)
        {
            CursorConverter converter = new CursorConverter();

            return converter.ConvertFrom(resourceName) as Cursor;
        }
    }
}
