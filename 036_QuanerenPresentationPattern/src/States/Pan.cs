/*
 * Continuously rendered, mouse-captured state for panning that stores the initial click point and
 * recaptures the mouse with the grabbing cursor.
 */
using System.Windows;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors;
using CursorsPlus = Quaneren.Presentation.Core.CursorsPlus;

namespace Quaneren.Presentation.Pattern.States
{
    public sealed class Pan : State, IContinuousRenderState, IMouseCapturedState
    {
        public Pan(Point clickPoint)
        {
            ClickPoint = clickPoint;
        }

        public Point ClickPoint { get; }

        public object RecaptureCursor => CursorsPlus.Grabbing.Cursor;
    }
}
