/*
 * Wraps a Circle2d as an editable entity whose circle is stored in inches. UserCenter and
 * UserRadius convert it through Units.Current for the property grid. Handles exposes two drag
 * handles that read and write the circle directly. The handle array is built lazily and cleared
 * whenever the circle is replaced or raises Invalidated, so the next Handles read rebuilds it.
 */
using Quaneren.Mathematics;

namespace Quaneren.Core
{
    public class CircleEntity : CurvedEntity 
    {
        #region Constructors

        public CircleEntity()
        {
        }

        public CircleEntity(Circle2d circle)
        {
            Circle = circle;
        }

        public CircleEntity(CircleEntity ent)
            : base(ent)
        {
            // The copy gets its own cloned circle, assigned through Circle so the invalidation
            // handler is attached to the clone and edits to either entity stay apart.
            Circle = ent._circle.Clone() as Circle2d;
        }
        #endregion

        #region Variables
            private Circle2d _circle;
        #endregion
        #region Attributes

        [System.ComponentModel.Browsable(false)]
        public Circle2d Circle
        {
            get
            {
                return _circle;
            }

            set
            {
                // value must not be null, since the next line subscribes to its Invalidated event.
                _circle = value;
                _circle.Invalidated += new CurveInvalidated(_circle_Invalidated);
                _handleCache = null;
            }
        }

        void _circle_Invalidated(CurveInvalidateEventArgs args)
        {
            _handleCache = null;
        }

        public override Curve2d Curve
        {
            get
            {
                return _circle;
            }
        }
        Handle[] _handleCache = null;
        public override Handle[] Handles
        {
            get
            {
                if (_handleCache == null)
                {
                    _handleCache = new Handle[2];
                    // Handle 0 drags control point 1 of the circle and handle 1 moves the center;
                    // both setters report success unconditionally.
                    _handleCache[0] = new DelagateHandle(() => { return _circle.GetControlPoint(1); },
                                                         pt => { _circle.SetControlPoint(1, pt); return true; });
                    _handleCache[0].Style = HandleStyle.Start;
                    _handleCache[1] = new DelagateHandle(() => { return _circle.Center; },
                                                         pt => { _circle.Center= pt; return true; });
                    _handleCache[1].Style = HandleStyle.Control;
                }

                return _handleCache;
            }
        }

        #endregion

        #region Overrides

        public override Entity Clone()
        {
            return new CircleEntity(this);
        }

        public override bool IsClosed
        {
            get { return true; }
        }

        #endregion
        #region User Units

        [System.ComponentModel.TypeConverter(typeof(Point2dConverter))]
        [System.ComponentModel.Category("Data"), System.ComponentModel.DisplayName("Center")]
        public Point2d UserCenter
        {
            // Center and radius are held in inches; the getters convert to the current unit and
            // the setters convert back before writing.
            get { return Units.Current.FromInches(_circle.Center); }
            set { _circle.Center = Units.Current.ToInches(value); }
        }

        [System.ComponentModel.Category("Data"), System.ComponentModel.DisplayName("Radius")]
        public double UserRadius
        {
            get { return Units.Current.FromInches(_circle.Radius); }
            set { _circle.Radius = Units.Current.ToInches(value); }
        }
        #endregion
    }
}
