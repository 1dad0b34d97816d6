/*
 * Pairs a snap location with its handle style and picks the editor cursor shown for that style.
 */
using System.Windows.Forms;
using Quaneren.Mathematics;
using Quaneren.Core;

namespace Quaneren.UI
{
    public class SnapPoint
    {
        private Point2d _pt;
        private HandleStyle _style;
        /// <summary>
        /// Both fields are assigned only here; the type exposes no setters.
        /// </summary>
        public SnapPoint(Point2d pt, HandleStyle style)
        {
            _pt = pt;
            _style = style;
        }

        public Cursor Cursor
        {
            get
            {
                // Start, middle and end styles get dedicated cursors; any other style falls back
                // to the generic snap-found cursor.
                switch (_style)
                {
                    case HandleStyle.SnapStart:
                        return EditorCursors.SnapStart;
                    case HandleStyle.SnapMiddle:
                        return EditorCursors.SnapMiddle;
                    case HandleStyle.SnapEnd:
                        return EditorCursors.SnapEnd;
                    default:
                        return EditorCursors.SnapFound;
                }
            }
        }

        public Point2d Location
        {
            get
            {
                return _pt;
            }
        }
        public HandleStyle Style
        {
            get
            {
                return _style;
            }
        }
    }
}
