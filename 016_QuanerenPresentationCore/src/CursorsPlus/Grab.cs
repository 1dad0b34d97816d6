/*
 * Exposes a cursor built from a packed .cur resource, loaded through Loader on the first read of
 * Cursor and kept in a static field.
 */
using System.Windows.Input;

namespace Quaneren.Presentation.Core.CursorsPlus
{
    public static class Grab
    {
        private static Cursor _cursor;

        public static Cursor Cursor
        {
            get { return _cursor ?? (_cursor = Loader.FromResourceName(ResourceName)); }
        }

        public static readonly string ResourceName = "pack://application:,,,/Quaneren.Presentation.Core;component/Resources/Cursors/Grab.cur";
    }
}
