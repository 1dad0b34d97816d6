/*
 * Renders geometry entities onto a GDI+ Graphics, mapping model coordinates to device coordinates
 * through the GdiTransform2d held in Transform. Pens, brushes and the name font are created lazily
 * and kept until a setter or reset disposes them: per-PlotType pens sit in two caches split by
 * selection state, and the handle pen and brush follow HandleColor. SetOptions swaps in a new
 * option set and drops the cached objects so they are rebuilt from the new colours and alphas.
 * DrawEntity dispatches on the entity's runtime type and recurses into seams and child entities.
 * It then draws names and selection handles. Transform must be set before any draw call, since
 * every drawing path dereferences it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using Quaneren.Mathematics;
using Quaneren.Core;

namespace Quaneren.UI
{
    public class EntityDrawer : IDisposable
    {
        /// <summary>
        /// Raised after the handle colour changes, once the old handle pen and brush have been
        /// released.
        /// </summary>
        public event EventHandler HandleColorChanged;
        private Color _colorHandle = Color.White;
        /// <summary>
        /// Setting HandlePen and HandleBrush to null disposes them, so their getters rebuild them
        /// from the new colour on next use; copying the delegate to a local first keeps the null
        /// check and the call on the same subscriber list.
        /// </summary>
        protected void OnHandleColorChanged(EventArgs e)
        {
            HandlePen = null;
            HandleBrush = null;
            EventHandler temp = HandleColorChanged;
            if (temp != null)
                temp(this, e);
        }
        private float _fHandlePenWidth = 1f;

        /// <summary>
        /// Pens for unselected entities keyed by PlotType; _slSelPens holds the selected variants.
        /// InvalidatePens disposes and replaces both.
        /// </summary>
        private SortedDictionary<PlotType, Pen> _slPens = new SortedDictionary<PlotType, Pen>();
        private SortedDictionary<PlotType, Pen> _slSelPens = new SortedDictionary<PlotType, Pen>();
        /// <summary>
        /// Built lazily by NullDevicePen and disposed by SetOptions.
        /// </summary>
        private Pen _penNullDevice = null;
        private Pen _penHandle;
        private Brush _brushHandle;
        private Pen _penSelection;
        private Font _fontName;
        private bool _bSelOverride;
        /// <summary>
        /// Maps model points, angles and shapes to device coordinates for every draw call.
        /// </summary>
        private GdiTransform2d _tm;
        /// <summary>
        /// Side or diameter of a handle marker, in the same units as transformed points.
        /// </summary>
        private int _widthHandle = 6;
        private DrawerOptions _opts = new DrawerOptions();

        public EntityDrawer()
        {
        }

        public Color HandleColor
        {
            get { return _colorHandle; }
            set
            {
                // Only a real change fires the event, so cached handle objects are not rebuilt
                // needlessly.
                if (_colorHandle != value)
                {
                    _colorHandle = value;
                    OnHandleColorChanged(EventArgs.Empty);
                }
            }
        }

        public float HandlePenWidth
        {
            get { return _fHandlePenWidth; }
            set
            {
                if (value != _fHandlePenWidth)
                {
                    _fHandlePenWidth = value;
                    // Dropping the pen disposes it and the getter recreates it at the new width;
                    // the brush has no width, so it is kept.
                    HandlePen = null;
                }
            }
        }

        public Pen HandlePen
        {
            get
            {
                if (_penHandle == null)
                {
                    // Alpha 200 of 255 makes handle outlines slightly translucent.
                    _penHandle = new Pen(Color.FromArgb(200, _colorHandle), HandlePenWidth);
                }
                return _penHandle;
            }
            // The drawer owns any pen assigned here: a different value disposes the previous pen,
            // and assigning null forces a rebuild on next read.
            set
            {
                if (_penHandle != value)
                {
                    Pen old = _penHandle;
                    _penHandle = value;
                    if (old != null) old.Dispose();
                }
            }
        }

        Brush HandleBrush
        {
            get
            {
                if (_brushHandle == null)
                {
                    // Alpha 150 makes the fill more transparent than the outline pen.
                    _brushHandle = new SolidBrush(Color.FromArgb(150, _colorHandle));
                }
                return _brushHandle;
            }
            set
            {
                if (_brushHandle != value)
                {
                    Brush old = _brushHandle;
                    _brushHandle = value;
                    if (old != null) old.Dispose();
                }
            }
        }

        public Pen SelectionPen
        {
            get
            {
                if (_penSelection == null)
                {
                    // Built from the perimeter settings of the current options; SetOptions nulls
                    // it so a new option set takes effect.
                    _penSelection = new Pen(Color.FromArgb((int)_opts.PerimeterAlpha, _opts.PerimeterColor), _opts.PerimeterPenWidth);
                    _penSelection.LineJoin = LineJoin.Round;
                    _penSelection.DashStyle = DashStyle.Dash;
                }
                return _penSelection;
            }
            set
            {
                if (_penSelection != value)
                {
                    Pen old = _penSelection;
                    _penSelection = value;
                    if (old != null) old.Dispose();
                }
            }
        }

        public Font NameFont
        {
            get
            {
                if (_fontName == null)
                {
                    // GraphicsUnit.Pixel makes the 12 a size in device pixels rather than points.
                    _fontName = new Font("Tahoma", 12, GraphicsUnit.Pixel);
                }
                return _fontName;
            }
            set
            {
                if (_fontName != value)
                {
                    Font old = _fontName;
                    _fontName = value;
                    if (old != null) old.Dispose();
                }
            }
        }

        /// <summary>
        /// When true, GetPen treats every entity as selected; handles are still drawn only for
        /// entities whose own IsSelected is true.
        /// </summary>
        public bool ShowSelected
        {
            get { return _bSelOverride; }
            set { _bSelOverride = value; }
        }

        /// <summary>
        /// Disposes every cached pen and starts with empty caches, so the next GetPen call rebuilds
        /// from the current options. Pens returned earlier by GetPen are disposed by this call, so
        /// callers must not hold them across it.
        /// </summary>
        public void InvalidatePens()
        {
            if (_slPens != null)
            {
                foreach (KeyValuePair<PlotType, Pen> p in _slPens)
                    (p.Value as Pen).Dispose();
            }
            if (_slSelPens != null)
            {
                foreach (KeyValuePair<PlotType, Pen> p in _slSelPens)
                    (p.Value as Pen).Dispose();
            }
            _slPens = new SortedDictionary<PlotType, Pen>();
            _slSelPens = new SortedDictionary<PlotType, Pen>();
        }

        private Pen NullDevicePen
        {
            get
            {
                if (_penNullDevice == null)
                {
                    // Twice the normal pen width with an arrow end cap.
                    Color color = Color.FromArgb((int)_opts.DeselectedAlpha, _opts.PlotColor);
                    Pen pen = new Pen(color, _opts.PenWidth * 2);
                    pen.LineJoin = LineJoin.Round;
                    pen.EndCap = LineCap.ArrowAnchor;
                    _penNullDevice = pen;
                }
                return _penNullDevice;
            }
        }

        /// <summary>
        /// A cache hit for the entity's selection state is returned at once. On a miss the colour
        /// comes from the plot type at DeselectedAlpha, and a selected entity then gets
        /// SelectedAlpha instead. For example, a selected Cut entity gets FromArgb(SelectedAlpha,
        /// CutColor). The new pen is stored in the cache for that state.
        /// </summary>
        public virtual Pen GetPen(Entity e)
        {
            bool bSel = e.IsSelected || _bSelOverride;
            Pen pen;
            if (bSel)
            {
                if (_slSelPens.TryGetValue(e.PlotType, out pen))
                    return pen;
            }
            else 
            {
                if (_slPens.TryGetValue(e.PlotType, out pen))
                    return pen;
            }


            Color color;
            switch (e.PlotType)
            {
                case PlotType.Ref:
                    color = Color.FromArgb((int)_opts.DeselectedAlpha, _opts.ReferenceColor);
                    break;
                case PlotType.Cut:
                    color = Color.FromArgb((int)_opts.DeselectedAlpha, _opts.CutColor);
                    break;
                case PlotType.Cut2:
                    color = Color.FromArgb((int)_opts.DeselectedAlpha, _opts.Cut2Color);
                    break;
                case PlotType.Plot:
                    color = Color.FromArgb((int)_opts.DeselectedAlpha, _opts.PlotColor);
                    break;
                // An unrecognised plot type gets a dashed, semi-transparent blue pen that is not
                // cached, so each call creates a new one.
                default:
                    pen = new Pen(Color.FromArgb(192, 0, 0, 255));
                    pen.DashStyle = DashStyle.Dash;
                    return pen;
            }
            // FromArgb(alpha, color) keeps the RGB of color and replaces only its alpha.
            if (bSel)
                color = Color.FromArgb((int)_opts.SelectedAlpha, color);

            pen = new Pen(color, _opts.PenWidth);
            pen.LineJoin = LineJoin.Round;
            if (bSel)
                _slSelPens[e.PlotType] = pen;
            else
                _slPens[e.PlotType] = pen;
            return pen;
        }

        public GdiTransform2d Transform
        {
            get { return _tm; }
            set { _tm = value; }
        }

        public bool ShowEntityNames
        {
            get { return _opts.ShowEntityNames; }
        }

        public int HandleWidth
        {
            get { return _widthHandle; }
            set { _widthHandle = value; }
        }

        /// <summary>
        /// Fewer than two transformed points draws nothing, because DrawLines needs at least two.
        /// </summary>
        public void DrawPoly(Graphics g, IEnumerable<Point2d> poly, Pen pen)
        {
            var points = _tm.GdiTransformToArray(poly);
            if (points.Length < 2)
                return;
            g.DrawLines(pen, points);

        }

        public void DrawEntity(Graphics g, Entity ent)
        {
            DrawEntity(g, ent, GetPen(ent));
        }

        public void DrawEntity(Graphics g, Entity ent, Pen pen)
        {
            // The seam is drawn first, with its own pen from GetPen, so the entity itself is
            // painted over it.
            if (ent.HasSeam && ent is ContinuousEntity)
            {
                var sc = ent as ContinuousEntity;
                var sEnt = sc.SeamEntity;
                if (sEnt != null)
                    DrawEntity(g, sEnt);
            }

            if (ent is LineEntity)
            {
                LineEntity le = ent as LineEntity;
                g.DrawLine(pen, _tm.GdiTransform(le.A), _tm.GdiTransform(le.B));
            }
            else if (ent is PolyEntity)
            {
                PointF[] arPoints = _tm.GdiTransformToArray((ent as PolyEntity).Poly);

                // DrawPolygon joins the last point back to the first; open polylines need at least
                // two points.
                if (ent.IsClosed)
                    g.DrawPolygon(pen, arPoints);
                else
                {
                    if (arPoints.Length >= 2)
                        g.DrawLines(pen, arPoints);
                }

            }
            else if (ent is CircleEntity)
            {
                var circle = (ent as CircleEntity).Circle;
                var rc = _tm.GdiTransform(circle);
                // Only when both sides are under one pixel is the rectangle widened to 1×1, so a
                // tiny circle still shows as a dot.
                if (rc.Width < 1 && rc.Height < 1)
                    rc = new RectangleF(rc.Left, rc.Top, 1, 1);
                g.DrawEllipse(pen, rc);
            }
            else if (ent is ArcEntity)
            {
                var arc = (ent as ArcEntity).Arc;
                var rc = _tm.GdiTransform(arc);
                if (rc.Width < 1 && rc.Height < 1)
                    rc = new RectangleF(rc.Left, rc.Top, 1, 1);
                // A closed arc is drawn as a full ellipse. A clockwise arc starts at EndAngle with
                // the sweep negated, so GDI+ covers the same span from the other end.
                if (ent.IsClosed)
                    g.DrawEllipse(pen, rc);
                else
                    if (arc.IsCounterClockwise)
                        g.DrawArc(pen, rc, _tm.GdiAngleTransform(arc.StartAngle), _tm.GdiSweepAngleTransform(arc.Sweep));
                    else
                        g.DrawArc(pen, rc, _tm.GdiAngleTransform(arc.EndAngle), _tm.GdiSweepAngleTransform(-arc.Sweep));

            }
            else if (ent is BezierEntity)
            {
                BezierGroup2d bez = (ent as BezierEntity).Bezier;
                var points = _tm.GdiTransformToArray(bez.ControlPoints);
                g.DrawBeziers(pen, points);
            }
            else if (ent is PointEntity)
            {
                PointEntity pentity = ent as PointEntity;
                foreach (var child in pentity.Entities)
                {
                    DrawEntity(g, child);
                }
            }
            else if (ent is DrillHoleEntity)
            {
                DrillHoleEntity dh = ent as DrillHoleEntity;
                // Origin ± Vector gives one diameter, and the perpendicular (Y, -X) gives the
                // other. The bounds of the four transformed points give the circle's rectangle.
                // With Vector (0,1), perp is (1,0), so the cross arms and the circle all have
                // radius |Vector| about Origin.
                var topPt = _tm.Transform(dh.Origin - dh.Vector);
                var botPt = _tm.Transform(dh.Origin + dh.Vector);
                var perp = new Point2d(dh.Vector.Y, -dh.Vector.X);
                var leftPt = _tm.Transform(dh.Origin - perp);
                var rightPt = _tm.Transform(dh.Origin + perp);

                MinMax mm = new MinMax(new[] { topPt, botPt, leftPt, rightPt });
                g.DrawLine(pen, (float)topPt.X, (float)topPt.Y, (float)botPt.X, (float)botPt.Y);
                g.DrawLine(pen, (float)leftPt.X, (float)leftPt.Y, (float)rightPt.X, (float)rightPt.Y);
                g.DrawEllipse(pen, (float)mm.Min.X, (float)mm.Min.Y, (float)mm.Width, (float)mm.Height);
            }
            else if (ent is EllipseEntity)
            {
                // The axis lengths are device distances from the transformed centre to APoint and
                // BPoint. Each side is clamped to at least one pixel. The axis-aligned rectangle
                // is then rotated about the centre by turning the Graphics itself.
                var e = (ent as EllipseEntity).Ellipse;
                var ePointF = _tm.Transform(e.Center);
                var c = new PointF((float)ePointF.X, (float)ePointF.Y);
                var a = _tm.Transform(e.APoint);
                var b = _tm.Transform(e.BPoint);
                float majAxis = (float)a.DistanceTo(ePointF);
                float minAxis = (float)b.DistanceTo(ePointF);
                RectangleF rc = new RectangleF(c.X - majAxis, c.Y - minAxis, majAxis * 2, minAxis * 2);
                if (rc.Width < 1)
                    rc = new RectangleF(rc.Left, rc.Top, 1, rc.Height);
                if (rc.Height < 1)
                    rc = new RectangleF(rc.Left, rc.Top, rc.Width, 1);
                var ang = _tm.GdiAngleTransform(e.Rotation);
                g.TranslateTransform(c.X, c.Y);
                g.RotateTransform(ang);
                g.TranslateTransform(-c.X, -c.Y);
                
                g.DrawArc(pen, rc, _tm.GdiSweepAngleTransform(e.StartAngle), _tm.GdiSweepAngleTransform(e.SweepAngle));
                
                // Translate, rotate by -ang, translate back exactly cancels the earlier three
                // steps, so later drawing on g is not rotated.
                g.TranslateTransform(c.X, c.Y);
                g.RotateTransform(-ang);
                g.TranslateTransform(-c.X, -c.Y);
            }
            else if (ent is SplineEntity)
            {
                // The curve is drawn as the Bezier segments given by the spline's
                // BezierControlPoints.
                var spline = ((ent as SplineEntity).Curve) as Spline2d;
                var points = _tm.GdiTransformToArray(spline.BezierControlPoints);
                g.DrawBeziers(pen, points);
            }
            else if (ent is TextEntity)
            {
                // A local transform is built with rotation first and then the text location. It is
                // combined with the current transform for the children only. Push and Pop must
                // stay balanced, or every later entity is drawn with the text's matrix.
                var te = ent as TextEntity;
                var nTrans = new GdiTransform2d();
                nTrans.Rotate(te.Rotation);
                nTrans.Translate(te.Location);
                _tm.Push();
                _tm.PushMatrix(nTrans.Data);
                _tm.PostMultiply();
                foreach (var child in te.Entities)
                {
                    DrawEntity(g, child);
                }
                _tm.Pop();
            }
            else if (ent is FontEntity)
            {
                // Same bracketing as text, but using the entity's own RenderTransform.
                var fe = ent as FontEntity;
                _tm.Push();
                _tm.PushMatrix(fe.RenderTransform.Data);
                _tm.PostMultiply();
                foreach (var child in fe.Entities)
                {
                    DrawEntity(g, child);
                }
                _tm.Pop();
            }

            // The name is centred on ce.End.Center(ce.Start) in the handle brush. Its visibility
            // follows the current options.
            if (ShowEntityNames && ent is ContinuousEntity)
            {
                var ce = ent as ContinuousEntity;
                var loc = _tm.GdiTransform(ce.End.Center(ce.Start));
                var sformat = new StringFormat();
                sformat.Alignment = StringAlignment.Center;
                sformat.LineAlignment = StringAlignment.Center;
                g.DrawString(ent.Name, NameFont, HandleBrush, loc, sformat);
            }

            // Handles follow the entity's own IsSelected, not the ShowSelected override. Close and
            // OffTmpt draw a filled, outlined circle, OffTpmt an outlined square, and Inactive an
            // outlined circle. Other styles draw nothing. HandleWidth / 2 is integer division, so
            // a width of 7 offsets by 3.
            if (ent.IsSelected)
            {
                var handles = ent.Handles;
                foreach (var handle in handles)
                {
                    var loc = _tm.GdiTransform(handle.Location);
                    switch (handle.Style)
                    {
                        case HandleStyle.Close:
                            g.FillEllipse(HandleBrush, loc.X - HandleWidth / 2, loc.Y - HandleWidth / 2, HandleWidth, HandleWidth);
                            g.DrawEllipse(HandlePen, loc.X - HandleWidth / 2, loc.Y - HandleWidth / 2, HandleWidth, HandleWidth);
                            break;
                        case HandleStyle.OffTmpt:
                            g.FillEllipse(HandleBrush, loc.X - HandleWidth / 2, loc.Y - HandleWidth / 2, HandleWidth, HandleWidth);
                            g.DrawEllipse(HandlePen, loc.X - HandleWidth / 2, loc.Y - HandleWidth / 2, HandleWidth, HandleWidth);
                            break;
                        case HandleStyle.OffTpmt:
                            g.DrawRectangle(HandlePen, loc.X - HandleWidth / 2, loc.Y - HandleWidth / 2, HandleWidth, HandleWidth);
                            break;
                        case HandleStyle.Inactive:
                            g.DrawEllipse(HandlePen, loc.X - HandleWidth / 2, loc.Y - HandleWidth / 2, HandleWidth, HandleWidth);
                            break;

                    }
                }
            }
        }

        /// <summary>
        /// The handle colour is chosen to contrast with the background. A brightness below 0.5,
        /// such as 0.2, gives white and anything else gives black. The cached pens are then
        /// discarded so they rebuild from the new options.
        /// </summary>
        public void SetOptions(DrawerOptions opts)
        {
            _opts = opts;
            if (_opts.BackgroundColor.GetBrightness() < 0.5)
                HandleColor = Color.White;
            else
                HandleColor = Color.Black;
            InvalidatePens();
            SelectionPen = null;
            // NullDevicePen has no setter, so its cached pen is disposed and cleared directly
            // here.
            if (_penNullDevice != null) _penNullDevice.Dispose();
            _penNullDevice = null;
        }

        #region IDisposable Members

        /// <summary>
        /// Managed pens, brushes and fonts are released only when disposing is true; the finalizer
        /// path passes false and touches none of them.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                InvalidatePens();

                HandlePen = null;
                HandleBrush = null;
                NameFont = null;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            // Suppressing finalization skips the finalizer, whose Dispose(false) call releases
            // nothing.
            GC.SuppressFinalize(this);
        }

        ~EntityDrawer()
        {
            Dispose(false);
        }
        #endregion
    }
}
