using System;
using System.Collections.Generic;
using System.Drawing;
using Quaneren.Mathematics;
using System.Windows.Forms;
using Quaneren.Core;

namespace Quaneren.UI
{
    public class EntityTool : Tool, IScriptableTool, IDisposable
    {
        #region Fields

        private Pattern _pat;                   // Pattern that we are editing

        ToolState State;
        private enum ToolState
        {
            None,
            InSelectionDrag,
            InMove,
            InRotate,
            InMoveInitial
        }

        MinMax _mmRotate;

        private int _pixelClickDistance = 4;
        private int _pixelHandleClickDistance = 6;
        private List<Handle> _handles = null;
        private List<Handle> _ineligibleSnapHandles = null;

        #endregion // Fields

        #region Construction

        public EntityTool(IToolHost view) : base(view) { }

        #endregion // Construction

        #region Properties

        public virtual string Name
        {
            get
            {
                return "Select";
            }
        }

        public Pattern Pattern
        {
            get
            {
                return _pat;
            }
            set
            {
                _pat = value;
            }
        }

        /// <summary> 
        /// Return true if the tool is currently being asked to move the
        /// selected entities around.
        /// </summary>
        public bool IsInMove
        {
            get
            {
                return State == ToolState.InMove ||
                       State == ToolState.InMoveInitial;
            }
        }

        /// <summary> 
        /// Return true if the tool is currently being asked to rotate the
        /// selected entities around.
        /// </summary>
        public bool IsInRotate
        {
            get
            {
                return State == ToolState.InRotate;
            }
        }

        /// <summary> 
        /// Return true if the tool is currently in drag selection.
        /// </summary>
        public bool IsInSelectionDrag
        {
            get
            {
                return State == ToolState.InSelectionDrag;
            }
        }

        /// <summary>
        /// How close the mouse must be to make a click on a entity.
        /// </summary>
        public int ClickDistancePixels
        {
            get
            {
                return _pixelClickDistance;
            }
            set
            {
                _pixelClickDistance = value;
            }
        }

        /// <summary>
        /// How close the mouse must be to make a click on valid entity.
        /// </summary>
        public double ClickDistance
        {
            get
            {
                // Maps a horizontal run of pixels into pattern units. If one pixel spans 0.5
                // units, 4 pixels give 2.0.
                Point2d l1 = Host.Transform.GdiTransform(new Point(0, 0));
                Point2d l2 = Host.Transform.GdiTransform(new Point(ClickDistancePixels, 0));
                return l1.DistanceTo(l2);
            }
        }

        /// <summary>
        /// How close the mouse must be to make a click on a handle.
        /// </summary>
        public int HandleClickDistancePixels
        {
            get
            {
                return _pixelHandleClickDistance;
            }
            set
            {
                _pixelHandleClickDistance = value;
            }
        }

        /// <summary>
        /// How close the mouse must be to make a click on a handle.
        /// </summary>
        public double HandleClickDistance
        {
            get
            {
                // Same pixel-to-pattern conversion as ClickDistance, using the handle pixel
                // radius.
                Point2d l1 = Host.Transform.GdiTransform(new Point(0, 0));
                Point2d l2 = Host.Transform.GdiTransform(new Point(HandleClickDistancePixels, 0));
                return l1.DistanceTo(l2);
            }
        }

        /// <summary>
        /// override that gets the current active point - used
        /// for various things in the tool.
        /// </summary>
        protected override Point2d ActivePoint
        {
            get
            {
                // While handles are being dragged, the first of them is the reference point for
                // the initial move step.
                if (_handles != null && _handles.Count > 0)
                    return _handles[0].Location;
                return base.ActivePoint;
            }
        }

        /// <summary>
        /// Returns the snap points for the current model
        /// </summary>
        public override IEnumerable<SnapPoint> SnapPoints
        {
            get
            {
                // Handles of all entities
                foreach (Entity ln in Pattern.Entities)
                    foreach (Handle h in ln.Handles)
                        if (!h.IsSelected &&                    // Not a selected handle
                           ((_handles == null ||                // Not in the list of handles we are moving
                            !_handles.Contains(h)) &&
                            (_ineligibleSnapHandles == null ||  // Not in the list of ineligible handles
                            !_ineligibleSnapHandles.Contains(h))))
                            yield return new SnapPoint(h.Location, h.Style);
            }
        }

        #endregion // Properties

        #region Selection And Entities Accesses

        /// <summary> 
        /// Returns the handles at a point, in screen distance, in a Z order.
        /// </summary>
        public virtual IEnumerable<Handle> HandleHitTest(Point2d pt)
        {
            return Pattern.Entities.HandleHitTest(pt, SnapDistance);
        }

        /// <summary> 
        /// Returns the entities at a point, in screen distance, in a Z order.
        /// </summary>
        public virtual IEnumerable<Entity> HitTest(Point2d pt)
        {
            return Reverse(Pattern.Entities.HitTest(pt, ClickDistance));
        }

        /// <summary> 
        /// Reverses the list of entities.
        /// </summary>
        private static IEnumerable<Entity> Reverse(IEnumerable<Entity> ents)
        {
            // The hit results are copied into a list and reversed before the caller iterates them.
            List<Entity> list = new List<Entity>(ents);
            list.Reverse();
            return list.AsReadOnly();
        }

        #endregion // Selection And Entities Accesses

        #region Input Handling

        /// <summary>
        /// Override from Tool. Called when a mouse button has been depressed, and gives enough
        /// information for the tool to determine which point was clicked on and which button
        /// was depressed.
        /// </summary>
        /// <param name="button">Button depressed.</param>
        public override void MouseDown(MouseButtons button)
        {
            if (button == MouseButtons.Left)
            {
                if (IsInRotate)
                {
                    // A left click during a right-drag rotation closes the rotation's task and
                    // then undoes it, so the rotation is abandoned rather than kept.
                    Document.FinishTask();
                    Capture = false;
                    State = ToolState.None;
                    Document.Undo();
                    return;
                }

                // Returns false when the press landed on a handle of a selected entity. The tool
                // is then already in InMoveInitial, so entity hit testing is skipped.
                if (!BuildHandleLists())
                    return;

                // Test for entities under the cursor
                SelectionStyle ss = SelectionStyle.First;
                // Shift is tested after Control, so Shift wins when both keys are held.
                if ((Control.ModifierKeys & Keys.Control) != 0) ss = SelectionStyle.Toggle;
                if ((Control.ModifierKeys & Keys.Shift) != 0) ss = SelectionStyle.Add;
                // Only the first entry is used, and the loop always returns, so a single entity
                // takes part in the click.
                foreach (Entity l in HitTest(this.DownPoint))
                {
                    Entity lhit = l;
                    if (Pattern.Entities.Select(lhit, ss))
                        Host.Invalidate();
                    Capture = true;
                    State = ToolState.InMoveInitial;
                    return;
                }

                // Drag selection ...
                Capture = true;
                State = ToolState.InSelectionDrag;
            }

            if (button == MouseButtons.Right)
            {
                if (IsInMove)
                {
                    // A right click during a move closes the move's task and then undoes it, so
                    // the move is abandoned.
                    Document.FinishTask();
                    Capture = false;
                    State = ToolState.None;
                    Document.Undo();
                    return;
                }

                SelectionStyle ss = SelectionStyle.First;
                if ((Control.ModifierKeys & Keys.Control) != 0) ss = SelectionStyle.Toggle;
                if ((Control.ModifierKeys & Keys.Shift) != 0) ss = SelectionStyle.Add;

                // Test for entities under the cursor
                foreach (Entity l in HitTest(this.DownPoint))
                {
                    Entity lhit = l;
                    if (Pattern.Entities.Select(lhit, ss))
                        Host.Invalidate();
                    Capture = true;
                    State = ToolState.InRotate;
                    // cache the min max - we use it later for the center of the rotation
                    _mmRotate = new MinMax(Pattern.Entities.Selected);
                    return;
                }

                // A right click on empty space with no modifier clears the selection.
                if ((ss == SelectionStyle.First) &&
                    Pattern.Entities.Select((Entity)null))
                    Host.Invalidate();
            }
        }

        protected void RemoveIneligibleSnapHandle(Handle handle)
        {
            if (_ineligibleSnapHandles != null)
                _ineligibleSnapHandles.Remove(handle);
        }

        protected void AddIneligibleSnapHandle(Handle handle)
        {
            // The list is created on first use because it is null whenever no handles are active.
            if (_ineligibleSnapHandles == null)
                _ineligibleSnapHandles = new List<Handle>();
            _ineligibleSnapHandles.Add(handle);
        }

        protected void AddActiveHandle(Handle handle)
        {
            // Created on first use, for the same reason as the ineligible list.
            if (_handles == null)
                _handles = new List<Handle>();
            _handles.Add(handle);
        }

        protected void RemoveActiveHandle(Handle handle)
        {
            if (_handles != null)
                _handles.Remove(handle);
        }

        /// <summary>
        /// Builds _handles and _ineligibleSnapHandles lists or clears them
        /// if no handles are found under the cursor.
        /// </summary>
        protected bool BuildHandleLists()
        {
            // Both lists are rebuilt from scratch on every left press, so handles from an earlier
            // drag never carry over.
            _handles = new List<Handle>();
            _ineligibleSnapHandles = new List<Handle>();

            Dictionary<Handle, Entity> dict = new Dictionary<Handle, Entity>();
            foreach (Entity l in Pattern.Entities.Selected)
            {
                Entity lhit = l;
                Handle h = lhit.BestHandleHitTest(this.DownPoint, HandleClickDistance);
                if (h != null)
                {
                    _handles.Add(h);
                    // The owning entity is kept per handle so its ineligible snap handles can be
                    // looked up after the list is narrowed.
                    dict.Add(h, lhit);
                }
            }

            // If any handle found, add handles and ineligible ones to the lists and get out
            if (_handles.Count > 0)
            {
                _handles = FindExactHandleMatches(_handles);
                foreach (Handle h in _handles)
                {
                    Entity ln;
                    if(dict.TryGetValue(h, out ln))
                        _ineligibleSnapHandles.AddRange(ln.IneligibleSnapHandles(h));
                }

                Capture = true;
                State = ToolState.InMoveInitial;
                return false;
            }
            else
            {
                // Null, not empty, lists signal that no handles are active, which SnapPoints and
                // ActivePoint both check.
                _handles = null;
                _ineligibleSnapHandles = null;
                return true;
            }
        }

        /// <summary>
        /// Find the closest handle and all handles that coincide
        /// at that location with the closest handle
        /// </summary>
        private List<Handle> FindExactHandleMatches(List<Handle> handles)
        {
            // No point if there is only one handle, just return
            // the list
            if (handles.Count < 2)
                return handles;

            Handle closest = null;
            double closestDist = double.MaxValue;
            foreach (Handle h in handles)
            {
                Handle hnd = h;
                double distance = hnd.Location.DistanceTo(this.DownPoint);
                // The strict comparison keeps the first handle found when two are equally close.
                if (distance < closestDist)
                {
                    closest = hnd;
                    closestDist = distance;
                }
            }

            // Now go through all the handles and
            // look for others at the closest handle's location
            List<Handle> matches = new List<Handle>();
            matches.Add(closest);
            foreach (Handle h in _handles)
            {
                Handle hnd = h;
                if (hnd != closest)
                {
                    // Handles within 0.001 of the closest one count as the same point and move
                    // together. Handles further away are dropped even if they were inside the
                    // click distance.
                    if (hnd.Location.DistanceTo(closest.Location) < 0.001)
                        matches.Add(hnd);
                }
            }

            return matches;
        }
        
        /// <summary> 
        /// Drags the selection out to show the user what the area selected.
        /// </summary>
        private void DragSelection()
        {
            // The box is closed by repeating the press point as the last vertex.
            Poly2d pn = new Poly2d(new Point2d[]{DownPoint, new Point2d(DownPoint.X, CurrentPoint.Y), 
                new Point2d(CurrentPoint.X, CurrentPoint.Y), new Point2d(CurrentPoint.X, DownPoint.Y), DownPoint});

            Host.SelectionArea = pn;
        }

        private void MoveSelected()
        {
            Point2d vect = MoveVector;                          // Vector to move ...

            if (State == ToolState.InMoveInitial)
            {
                // The first step of a drag moves the active point onto the current point, not by
                // the step since the last event. A handle at (10,10) with the cursor at (12,11)
                // gives a vector of (2,1).
                vect = CurrentPoint - ActivePoint;
                State = ToolState.InMove;
            }

            if (!vect.IsZero)
            {
                Task tm = null;
                // When handles were hit, only those handles move; otherwise the whole selection
                // moves.
                if (_handles != null && _handles.Count > 0)
                    tm = new MoveHandleTask(vect, Host, _handles);
                else
                    tm = new MoveEntityTask(vect, Host, Pattern.Entities.Selected);
                // The task is applied at once and then recorded, so each mouse move adds another
                // small step to the current edit.
                tm.Redo();
                Document.AddTask(tm);
            }
        }

        protected void ClearHandles()
        {
            _handles = null;
            _ineligibleSnapHandles = null;
        }

        protected override bool UserSnapRequested
        {
            get
            {
                // Control also chooses the Toggle selection style on mouse down, so holding it
                // both toggles selection and requests snapping.
                return ((Control.ModifierKeys & Keys.Control) != 0);
            }
        }

        private void RotateSelected()
        {
            Point2d vect = MoveVector;                          // Vector to move ...
            if (!vect.IsZero)
            {
                // calculate difference from start of drag to now
                PointF startPoint = Host.Transform.GdiTransform(Point2d.Zero);
                PointF endPoint = Host.Transform.GdiTransform(vect);
                endPoint = new PointF(endPoint.X - startPoint.X, endPoint.Y - startPoint.Y);

                // 4pi is the full scale distance - anything more than
                // that will just endPoint.X things again - just be satisfied
                // with 2 full rotations for the full width of the screen
                // - this gives you 720 degrees of precision, should be
                // good enough
                double angle = (endPoint.X / (double)System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width)
                    * Math.PI * 4;
                RotateEntityTask tm = new RotateEntityTask(angle,
                    (Control.ModifierKeys & Keys.Shift) == 0,
                    _mmRotate.Center,
                    Host, Pattern.Entities.Selected);
                tm.Redo();
                Document.AddTask(tm);
            }
        }

        /// <summary>
        /// Mouse Pattern notifies tool when the mouse has moved
        /// over the given point
        /// </summary>
        public override void MouseMove(MouseButtons button)
        {
            switch (State)
            {
                case ToolState.None:
                    SetNonSnapCursor(EditorCursors.Default);
                    break;
                
                case ToolState.InSelectionDrag:                     // Drag a selection marquee
                    DragSelection();
                    SetNonSnapCursor(EditorCursors.Default);
                    break;

                // Show feedback when we initiate a drag...

                case ToolState.InMoveInitial:
                    SetNonSnapCursor(EditorCursors.Creation);       // Creation cursor
                    // Movement shorter than the click distance is ignored, so a plain click does
                    // not move anything.
                    if (DownPoint.DistanceTo(CurrentPoint) < ClickDistance) return;

                    SetNonSnapCursor(EditorCursors.Creation);       // Creation cursor
                    MoveSelected();
                    break;

                case ToolState.InMove:
                    SetNonSnapCursor(EditorCursors.Creation);       // Creation cursor
                    MoveSelected();
                    break;

                // Show feedback when we initiate a drag...

                case ToolState.InRotate:
                    SetNonSnapCursor(EditorCursors.Rotate);
                    RotateSelected();
                    break;
            }
        }

        protected void SetNonSnapCursor(Cursor cursor)
        {
            if(!UserSnapRequested)
                Host.Cursor = EditorCursors.Default;
        }

        /// <summary> 
        /// Mouse Pattern notifies tool when a button is released.
        /// </summary>
        public override void MouseUp(MouseButtons button)
        {
            switch (State)
            {
                case ToolState.InSelectionDrag:                     // A marquee selection
                    if (button == MouseButtons.Left)
                    {
                        SelectionStyle ss = SelectionStyle.First;
                        if ((Control.ModifierKeys & Keys.Control) != 0) ss = SelectionStyle.Toggle;
                        if ((Control.ModifierKeys & Keys.Shift) != 0) ss = SelectionStyle.Add;

                        Poly2d pn = new Poly2d(new Point2d[]{DownPoint, new Point2d(DownPoint.X, CurrentPoint.Y), 
                            new Point2d(CurrentPoint.X, CurrentPoint.Y), new Point2d(CurrentPoint.X, DownPoint.Y),
                            DownPoint});

                        // Select entities within the polygon drawn on the screen
                        bool reSelect = false;
                        foreach (Entity ln in Pattern.Entities)
                        {
                            // An entity counts as inside the box only when its centre lies within
                            // it.
                            if (pn.InPolygon(ln.Center))
                            {
                                // reSelect only ever goes from false to true, so one change
                                // anywhere in the loop is enough to repaint.
                                reSelect = Pattern.Entities.Select(ln, ss) ? true : reSelect;
                                // any further selections selection style mode = add mode
                                if (ss == SelectionStyle.First)
                                    ss = SelectionStyle.Add;
                            }
                        }

                        // Update the display if changes have been made
                        if (ss == SelectionStyle.First &&
                            Pattern.Entities.Select((Entity)null))
                            Host.Invalidate();
                        else if (reSelect)
                            Host.Invalidate();

                        // The marquee is removed only after a left release; other buttons leave
                        // the drag running.
                        Host.SelectionArea = null;
                        Capture = false;
                        State = ToolState.None;
                    }
                    break;

                // A press without a drag ends here. Any selection change was already made on mouse
                // down.
                case ToolState.InMoveInitial:
                    if (button == MouseButtons.Left)
                    {
                        Capture = false;
                        State = ToolState.None;
                    }
                    break;

                case ToolState.InMove:
                    if (button == MouseButtons.Left)
                    {
                        // The last step up to the release point is applied before the edit is
                        // closed.
                        MoveSelected();
                        Document.FinishTask();
                        Capture = false;
                        State = ToolState.None;
                    }
                    break;

                case ToolState.InRotate:
                    if (button == MouseButtons.Right)
                    {
                        // The last rotation step is applied before the edit is closed.
                        RotateSelected();
                        Document.FinishTask();
                        Capture = false;
                        State = ToolState.None;
                    }
                    break;
            }
        }

        #endregion // Input Handling

        #region IScriptable Members

        public virtual void EnterPoint(Point2d pt)
        {
        }

        public virtual void WaitForFinish()
        {
        }

        #endregion // IScriptable Members
        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
            }
        }

        #endregion
    }
}
