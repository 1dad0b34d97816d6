/*
 * Serves named editor cursors that are built lazily from embedded .cur resources and kept in one
 * shared dictionary after their property is first read. Every property goes through Get under a
 * lock on that dictionary. FindCursorName searches the same dictionary, so it only knows cursors
 * that were already loaded.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace Quaneren.UI
{
    /// <summary>
    /// The editor's own mouse cursors, loaded once from the cursor files embedded in this assembly
    /// (Cursors\&lt;name&gt;.cur).
    /// </summary>
    public static class EditorCursors
    {
        private static readonly Dictionary<string, Cursor> _cursors = new Dictionary<string, Cursor>();

        public static Cursor Default { get { return Get("Default"); } }
        public static Cursor Creation { get { return Get("Creation"); } }
        public static Cursor Rotate { get { return Get("Rotate"); } }
        public static Cursor Pan { get { return Get("Pan"); } }
        public static Cursor PanDown { get { return Get("PanDown"); } }
        public static Cursor SnapStart { get { return Get("SnapStart"); } }
        public static Cursor SnapMiddle { get { return Get("SnapMiddle"); } }
        public static Cursor SnapEnd { get { return Get("SnapEnd"); } }
        public static Cursor SnapFound { get { return Get("SnapFound"); } }
        public static Cursor SnapSearch { get { return Get("SnapSearch"); } }

        /// <summary>The cursor file of that name; null when there is none.</summary>
        public static Stream GetResource(string name)
        {
            // The name "Pan" becomes "Quaneren.UI.Cursors.Pan.cur", since the prefix is this
            // class's namespace.
            return Assembly.GetExecutingAssembly().GetManifestResourceStream(typeof(EditorCursors).Namespace + ".Cursors." + name + ".cur");
        }

        /// <summary>The name of one of these cursors; null for any other cursor.</summary>
        public static string FindCursorName(Cursor cursor)
        {
            // Several names may hold the same fallback cursor, in which case which name comes back
            // depends on dictionary order.
            lock (_cursors)
                return _cursors.Where(p => p.Value == cursor).Select(p => p.Key).FirstOrDefault();
        }

        private static Cursor Get(string name)
        {
            lock (_cursors)
            {
                Cursor cursor;
                if (!_cursors.TryGetValue(name, out cursor))
                {
                    // A missing resource falls back to the system default cursor, and that
                    // fallback is cached too, so the lookup is never retried.
                    using (Stream stream = GetResource(name))
                        cursor = stream != null ? new Cursor(stream) : Cursors.Default;
                    _cursors[name] = cursor;
                }
                return cursor;
            }
        }
    }
}
