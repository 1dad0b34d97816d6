/*
 * Draws patterns and their copies onto a GDI+ Graphics surface, mapping model coordinates to the
 * screen through the view transform held in Transform. Each pattern is drawn in three passes: a
 * bottom perimeter pass (fill, and the outline if configured), the entities under the pattern's
 * placement combined with the view transform, then a top perimeter pass. The view transform is
 * shared with the entity drawer and is pushed and popped around each pattern's or copy's entities,
 * so Transform must be set before any drawing call. Pens and the font are created lazily; the pens
 * are rebuilt from the current DrawerOptions after SetOptions, and each property setter disposes
 * the object it replaces.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using Quaneren.Core;
using Quaneren.Mathematics;

namespace Quaneren.UI
{
    //---------------------------------------------------------------------------------------
    /// <summary>
    /// This class prepares Graphics object for rendering Pattern on a screen.
    /// </summary>
    public class PatternDrawer : IDisposable
    {
        /// <summary>
        /// View transform from model to device coordinates; it stays null after the parameterless
        /// constructor and must be assigned before drawing.
        /// </summary>
        GdiTransform2d _tm;
        Pen _penPerim;
        Pen _penSelection;
        Font _fontText;
        /// <summary>
        /// Shared entity renderer: it receives the view transform while entities are drawn and gets
        /// its options through SetOptions. This class disposes it.
        /// </summary>
        EntityDrawer _entDraw = new EntityDrawer();
        /// <summary>
        /// Optional per-pattern fill callback, consulted by GetFillStyle only when the options do
        /// not force a fill.
        /// </summary>
        GetFillStyleHandler _getFillStyle = null;
        /// <summary>
        /// Default options until SetOptions replaces them.
        /// </summary>
        DrawerOptions _opts = new DrawerOptions();

        //-----------------------------------------------------------------------------------
        /// <summary>
        /// Initializes a new instance of the PatternDrawer class.
        /// </summary>
        public PatternDrawer()
        {
        }
        //-----------------------------------------------------------------------------------
        /// <summary>
        /// Initializes a new instance of the PatternDrawer class with the given Graphics
        /// transformation matrix.
        /// </summary>
        /// <param name="tm">Graphics transformation matrix</param>
        public PatternDrawer(GdiTransform2d tm)
        {
            _tm = tm;
        }
        //-----------------------------------------------------------------------------------
        /// <summary>
        /// Gets or sets Graphics transformation matrix of this PatternDrawer.
        /// </summary>
        public GdiTransform2d Transform
        {
            get { return _tm; }
            set { _tm = value; }
        }
        //-----------------------------------------------------------------------------------
        /// <summary>
        /// Gets or sets the Pen object this PatternDrawer uses to render the perimeter of the
        /// Pattern.
        /// </summary>
        public Pen PerimPen
        {
            get 
            {
                if (_penPerim == null)
                {
                    // Built once from the options on first read. Later option changes take effect
                    // only after the pen is reset to null.
                    _penPerim = new Pen(Color.FromArgb((int)_opts.PerimeterAlpha, _opts.PerimeterColor), _opts.PerimeterPenWidth);
                    _penPerim.LineJoin = LineJoin.Round;
                    _penPerim.DashStyle = _opts.PerimeterDashStyle;
                    // A dash pattern is only meaningful for the custom dash style, so it is copied
                    // only in that case.
                    if (_penPerim.DashStyle == DashStyle.Custom)
                        _penPerim.DashPattern = _opts.PerimDashPattern;
                }
                return _penPerim;
            }
            set
            {
                // The old pen is disposed only when a different object is assigned, so assigning
                // the current pen again keeps it usable. Assigning null disposes the cached pen,
                // and the next read rebuilds it. A pen assigned from outside becomes owned here
                // and is disposed when replaced.
                if (!ReferenceEquals(_penPerim, value))
                {
                    Pen tmp = _penPerim;
                    _penPerim = value;
                    if (tmp != null)
                        tmp.Dispose();
                }
            }
        }
        //-----------------------------------------------------------------------------------
        /// <summary>
        /// Gets or sets the Pen object this PatternDrawer uses to render the perimeter of the
        /// Pattern which is currently selected.
        /// </summary>
        public Pen SelectionPen
        {
            get 
            {
                if (_penSelection == null)
                {
                    // Uses the perimeter colour, alpha and width, but always a plain dashed style,
                    // ignoring the configured dash style.
                    _penSelection = new Pen(Color.FromArgb((int)_opts.PerimeterAlpha, _opts.PerimeterColor), _opts.PerimeterPenWidth);
                    _penSelection.LineJoin = LineJoin.Round;
                    _penSelection.DashStyle = DashStyle.Dash;
                }
                return _penSelection; 
            }
            set 
            {
                if (!ReferenceEquals(_penSelection, value))
                {
                    Pen tmp = _penSelection;
                    _penSelection = value;
                    if (tmp != null)
                        tmp.Dispose();
                }
            }
        }
        //-----------------------------------------------------------------------------------
        /// <summary>
        /// Resets all Graphics objects of this drawer to default values.
        /// </summary>
        public void InvalidateGraphicsObjects()
        {
            // Going through the setters disposes the cached pens; the next reads rebuild them from
            // the current options. The text font is left as it is.
            PerimPen = null;
            SelectionPen = null;
        }
        //-----------------------------------------------------------------------------------
        void DrawPerimeter(Graphics g, GdiTransform2d tm, PerimDrawOrder order, Pattern pat)
        {
            // Called twice per pattern. The fill happens only in the Bottom pass, so it lies under
            // the entities. The outline is drawn in whichever pass matches PerimeterDrawOrder.
            // Nothing is drawn when the perimeter is hidden and the fill style is None.
            PatternFillStyle fillStyle = GetFillStyle(pat);
            if (_opts.ShowPerimeter || fillStyle != PatternFillStyle.None)
            {
                // A derived, valid perimeter is drawn as its real outline. Otherwise the entities'
                // axis-aligned bounding box in pattern coordinates is used, and after placement it
                // may appear rotated.
                if (pat.IsDerivedPerim && pat.IsValidPerim)
                {
                    IEnumerable<Point2d> perim = pat.Perimeter;
                    // Two stages: tm places the local points in the model, then the view transform
                    // turns them into GDI points.
                    PointF[] pts = _tm.GdiTransformToArray(tm.Transform(perim));
                    if (order == PerimDrawOrder.Bottom) FillPolygon(g, pts, fillStyle);
                    if (_opts.ShowPerimeter && order == _opts.PerimeterDrawOrder)
                        g.DrawPolygon(PerimPen, pts);
                }
                else
                {
                    MinMax mm = pat.EntitiesMinMax;
                    // The corners are listed around the box. For example, Min (0,0) and Max (4,2)
                    // give (0,0), (0,2), (4,2), (4,0).
                    Point2d[] corners = new Point2d[] { mm.Min, new Point2d(mm.Min.X, mm.Max.Y), mm.Max,
                                                        new Point2d(mm.Max.X, mm.Min.Y) };
                    PointF[] pts = _tm.GdiTransformToArray(tm.Transform(corners));
                    if (order == PerimDrawOrder.Bottom) FillPolygon(g, pts, fillStyle);
                    if (_opts.ShowPerimeter && order == _opts.PerimeterDrawOrder) g.DrawPolygon(PerimPen, pts);
                }
            }
        }
        //-----------------------------------------------------------------------------------
        void FillPolygon(Graphics g, PointF[] pts, PatternFillStyle fillStyle)
        {
            // Any style other than Filled or Flipped paints nothing. Brushes are created for each
            // call and disposed right after.
            if (fillStyle == PatternFillStyle.Filled)
            {
                using (Brush brush = new SolidBrush(Color.FromArgb((int)_opts.FillAlpha, _opts.FillColor)))
                    g.FillPolygon(brush, pts);
            }
            else if (fillStyle == PatternFillStyle.Flipped)
            {
                // Flipped is shown as a diagonal cross hatch in the fill colour over a transparent
                // background.
                using (Brush brush = new HatchBrush(HatchStyle.DiagonalCross,
                    Color.FromArgb((int)_opts.FillAlpha, _opts.FillColor), Color.Transparent))
                    g.FillPolygon(brush, pts);
            }
        }
        //-----------------------------------------------------------------------------------
        /// <summary>
        /// Renders Pattern on a graphics surface.
        /// </summary>
        /// <param name="g">The Graphics object where Pattern should be drawn.</param>
        /// <param name="pat">The Pattern object to render.</param>
        public void DrawPattern(Graphics g, Pattern pat)
        {
            // Placement: x is negated when flipped, then the pattern is rotated and moved to its
            // position. The order of these calls decides how they compose.
            GdiTransform2d tm = new GdiTransform2d();
            if (pat.Flipped)
                tm.Scale(-1.0, 1.0);
            tm.Rotate(pat.Rotation);
            tm.Translate(pat.Position);
            DrawPerimeter(g, tm, PerimDrawOrder.Bottom, pat);

            if (pat.IsSelected)
            {
                // The entity drawer is shared, so its selection flag is set for every pattern. The
                // else branch clears it so the state does not carry over to the next pattern.
                _entDraw.ShowSelected = true;
                // A 5-pixel handle at the pattern position. For example, a device point (100.7,
                // 50.2) truncates to (100, 50), giving a square from (98, 48) to (103, 53).
                PointF ptG = _tm.GdiTransform(pat.Position);
                Rectangle r = new Rectangle((int)ptG.X-2, (int)ptG.Y-2, 5, 5);
                g.DrawRectangle(_entDraw.HandlePen, r);
            }
            else _entDraw.ShowSelected = false;
            // Saves the view transform and combines it with this pattern's placement, so entities
            // go through the placement and then the view. The Pop below restores the plain view
            // transform for the next pattern and the top pass.
            _tm.Push();
            _tm.PushMatrix(tm.Data);
            _tm.PostMultiply();
            _entDraw.Transform = _tm;
            foreach(Entity ent in pat.Entities)
                _entDraw.DrawEntity(g, ent);
            _tm.Pop();

            // The top pass draws the outline over the entities when PerimeterDrawOrder is Top.
            DrawPerimeter(g, tm, PerimDrawOrder.Top, pat);
        }
        //-----------------------------------------------------------------------------------
        /// <summary>
        /// Renders a sequence of Patterns on a graphics surface.
        /// </summary>
        /// <param name="g">The Graphics object where Patterns should be drawn.</param>
        /// <param name="pats">The sequence of Pattern objects to render.</param>
        public void DrawPatterns(Graphics g, IEnumerable<Pattern> pats)
        {
            // Patterns are drawn in sequence order, so later ones paint over earlier ones.
            foreach (Pattern pat in pats)
                DrawPattern(g, pat);
        }
        //-----------------------------------------------------------------------------------
        /// <summary>
        /// Gets or sets a GetFillStyleHandler delegate holding function encapsulating logic
        /// of pattern perimeter fill.
        /// </summary>
        /// <remarks>
        /// For every pattern which should be drawn, PatternDrawer.DrawPattern calls this
        /// function to get the Fill style type for this pattern. If GetFillStyleHandler is null,
        /// patterns are drawn without a fill.
        /// </remarks>
        public GetFillStyleHandler GetFillStyleHandler
        {
            get { return _getFillStyle; }
            set { _getFillStyle = value; }
        }
        //-----------------------------------------------------------------------------------
        PatternFillStyle GetFillStyle(Pattern pat)
        {
            // Priority order: a forced fill from the options, then the callback, then no fill.
            if (_opts.OverrideFill)
                return PatternFillStyle.Filled;

            if (_getFillStyle != null)
                return _getFillStyle(pat);

            return PatternFillStyle.None;
        }
        //-----------------------------------------------------------------------------------
        public Font TextFont 
        {
            get
            {
                if (_fontText == null)
                {
                    // Created on first read. Neither InvalidateGraphicsObjects nor SetOptions
                    // resets it.
                    _fontText = new Font("Tahoma", 12);
                }
                return _fontText;
            }
            set
            {
                if (!ReferenceEquals(_fontText, value))
                {
                    Font tmp = _fontText;
                    _fontText = value;
                    if (tmp != null)
                        tmp.Dispose();
                }
            }
        }
        //-----------------------------------------------------------------------------------
        public void DrawCopy(Graphics g, Copy copy)
        {
            // A copy reuses its owner pattern's entities with its own placement. No perimeter or
            // fill is drawn for copies.
            Pattern owner = copy.Owner;

            GdiTransform2d tm = new GdiTransform2d();
            if (copy.Flipped)
                tm.Scale(-1.0, 1.0);
            tm.Rotate(copy.Rotation);
            tm.Translate(copy.Position);

            if (copy.IsSelected)
            {
                _entDraw.ShowSelected = true;
                PointF ptG = _tm.GdiTransform(copy.Position);
                Rectangle r = new Rectangle((int)ptG.X - 2, (int)ptG.Y - 2, 5, 5);
                g.DrawRectangle(_entDraw.HandlePen, r);
            }
            else _entDraw.ShowSelected = false;
            // Same push, combine and pop sequence as DrawPattern, so the view transform is
            // unchanged after each copy.
            _tm.Push();
            _tm.PushMatrix(tm.Data);
            _tm.PostMultiply();
            _entDraw.Transform = _tm;
            foreach (Entity ent in owner.Entities)
                _entDraw.DrawEntity(g, ent);
            _tm.Pop();
        }
        //-----------------------------------------------------------------------------------
        public void DrawCopies(Graphics g, IEnumerable<Copy> copies)
        {
            // Copies are drawn in sequence order.
            foreach (Copy copy in copies)
                DrawCopy(g, copy);
        }
        //-----------------------------------------------------------------------------------
        internal void SetOptions(DrawerOptions opts)
        {
            // The pens are dropped so they rebuild with the new colours and widths, and the same
            // options are passed on to the entity drawer.
            _opts = opts;
            InvalidateGraphicsObjects();
            _entDraw.SetOptions(opts);
        }
        //-----------------------------------------------------------------------------------
        #region IDisposable Members

        protected virtual void Dispose(bool disposing)
        {
            // Managed objects are released only on explicit disposal. On the finalizer path they
            // may already have been finalized. Setting the pens to null disposes them through the
            // setters.
            if (disposing)
            {
                _entDraw.Dispose();
                PerimPen = null;
                SelectionPen = null;
            }
        }

        ~PatternDrawer()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            // Cleanup is done, so the finalizer need not run.
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
