/*
 * Abstract base for shape elements that holds the transform, flags, brush indices, draw method,
 * stroke settings, stroke style and view-space displacement. Properties with struct or reference
 * values are guarded by the shared Lock, while single int and float fields are written with
 * Interlocked.Exchange and read without locking. The element owns its StrokeStyle: replacing it or
 * calling Dispose disposes the old one, whereas DisposeAsReference only drops the reference.
 * Subclasses supply TranslateScaled.
 */
using SharpDX;
using SharpDX.Direct2D1;

namespace Quaneren.Presentation.Core.Rendering.Elements
{
    using Utilities = SharpDX.Utilities;

    public abstract class ShapeElement : RenderElement
    {
        /// <summary>
        /// Protected so subclasses can take the same lock when they touch their own state together
        /// with these fields.
        /// </summary>
        protected readonly object Lock = new object();

        private Matrix3x2 _transform;
        public virtual Matrix3x2 Transform
        {
            // With TranslationVectorOnly set, the getter returns a pure translation and drops any
            // scale or rotation; the stored matrix itself is left unchanged.
            get { lock (Lock) { return Flags.HasFlag(BasicElementFlags.TranslationVectorOnly) ? Matrix3x2.Translation(_transform.TranslationVector) : _transform; } }
            // ResetBounds runs inside the lock so that bounds are recomputed for the new
            // transform.
            set { lock (Lock) { _transform = value; ResetBounds(); } }
        }

        private BasicElementFlags _flags;
        public BasicElementFlags Flags
        {
            get { lock (Lock) { return _flags; } }
            set { lock (Lock) { _flags = value; } }
        }

        private int _brush;
        /// <summary>
        /// The constructor defaults both brush indices to -1.
        /// </summary>
        public int Brush { get => _brush; set => System.Threading.Interlocked.Exchange(ref _brush, value); }

        private int _backgroundBrush;
        public int BackgroundBrush { get => _backgroundBrush; set => System.Threading.Interlocked.Exchange(ref _backgroundBrush, value); }

        private GeometryDrawMethod _drawMethod;
        public GeometryDrawMethod DrawMethod
        {
            get { lock (Lock) { return _drawMethod; } }
            set { lock (Lock) { _drawMethod = value; } }
        }

        private float _strokeWidth;
        public float StrokeWidth { get => _strokeWidth; set => System.Threading.Interlocked.Exchange(ref _strokeWidth, value); }

        private int _useStrokeWidthOverride;
        /// <summary>
        /// Stored as an int because Interlocked.Exchange has no bool overload; 1 means true and 0
        /// means false.
        /// </summary>
        public bool UseStrokeWidthOverride { get => _useStrokeWidthOverride == 1; set => System.Threading.Interlocked.Exchange(ref _useStrokeWidthOverride, value ? 1 : 0); }

        private float _finalStrokeWidth;
        /// <summary>
        /// The constructor does not set this field, so it starts at 0 until it is assigned.
        /// </summary>
        public float FinalStrokeWidth { get => _finalStrokeWidth; set => System.Threading.Interlocked.Exchange(ref _finalStrokeWidth, value); }

        private StrokeStyle _strokeStyle;
        public StrokeStyle StrokeStyle
        {
            get { lock (Lock) { return _strokeStyle; } }
            // The previous style is disposed before the new one is stored, so callers must not
            // keep using the old instance.
            set { lock (Lock) { Utilities.Dispose(ref _strokeStyle); System.Threading.Interlocked.Exchange(ref _strokeStyle, value); } }
        }

        private Vector2? _viewSpaceDisplacement;
        public Vector2? ViewSpaceDisplacement
        {
            get { lock (Lock) { return _viewSpaceDisplacement; } }
            set { lock (Lock) { _viewSpaceDisplacement = value; } }
        }

        public override void Dispose()
        {
            lock (Lock) { Utilities.Dispose(ref _strokeStyle); }
        }

        /// <summary>
        /// Clears the field without disposing it, which leaves the StrokeStyle object usable by
        /// anything else that holds it.
        /// </summary>
        public override void DisposeAsReference()
        {
            lock (Lock) { _strokeStyle = null; }
        }

        /// <summary>
        /// Writes the fields directly instead of going through the setters, so construction neither
        /// takes the lock nor calls ResetBounds.
        /// </summary>
        protected ShapeElement(Matrix3x2 transform, int brush = -1, int backgroundBrush = -1, BasicElementFlags flags = BasicElementFlags.None, GeometryDrawMethod drawMethod = GeometryDrawMethod.Stroked, float strokeWidth = 1, bool useStrokeWidthOverride = false, Vector2? viewSpaceDisplacement = null) : base()
        {
            _transform = transform;
            _brush = brush;
            _backgroundBrush = backgroundBrush;
            _flags = flags;
            _drawMethod = drawMethod;
            _strokeWidth = strokeWidth;
            _useStrokeWidthOverride = useStrokeWidthOverride ? 1 : 0;
            _viewSpaceDisplacement = viewSpaceDisplacement;
        }

        public abstract void TranslateScaled(Vector2 position);
    }
}
