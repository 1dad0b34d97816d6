using System;
using System.Threading;
using SharpDX;
using SharpDX.Direct2D1;
using Quaneren.Presentation.Core.Rendering.Extensions;
using JetBrains.Annotations;

namespace Quaneren.Presentation.Core.Rendering.Elements
{
    using Utilities = SharpDX.Utilities;

    /// <summary>
    /// A wrapper for what will be eventually rendered in
    /// the canvas.
    /// </summary>
    [PublicAPI]
    public class GeometryElement : RenderElement
    {
        /// <summary>
        /// Source geometry owned by this element; a clone built from another element holds a
        /// transformed wrapper around that element's geometry instead.
        /// </summary>
        private Geometry _geometry;
        /// <summary>
        /// Result of the last mutate function call, kept only so it can be disposed when replaced
        /// or when the function is cleared.
        /// </summary>
        private Geometry _mutatedGeometry;
        private Func<Geometry> _mutateGeometryFunction;
        private int _brush;
        private float _strokeWidth;
        private float _finalStrokeWidth;
        private GeometryStrokeWidthOptions _strokeWidthOptions;
        private float _baseScaleFactor;
        private StrokeStyle _strokeStyle;
        /// <summary>
        /// Transform captured on the first scale so later scales start from it, not from an already
        /// scaled transform.
        /// </summary>
        private Matrix3x2? _oldTransform;
        private readonly Object _lock = new object();
        /// <summary>
        /// Starts at 1, so a first call to ScaleGeometry with a factor of 1 does nothing.
        /// </summary>
        private Single _lastScaleFactor = 1f;

        /// <summary>
        /// Initialize a new instance of a <see cref="GeometryElement"/> where
        /// a brush key is created for the color. Flags can dictate how the element is drawn
        /// and how it interacts with the view (i.e. if it scales).
        /// This element takes ownership of the supplied geometry and
        /// will be responsible for deallocating it.
        /// </summary>
        /// <param name="geometry">Geometry to draw.</param>
        /// <param name="brush">Brush key to use.</param>
        /// <param name="flags">Element flags to manage rendering.</param>
        /// <param name="drawMethod">Draw method to use.</param>
        /// <param name="strokeWidth">WIdth of stroke if used.</param>
        /// <param name="strokeWidthOptions">The way to manage how the stroke is affected by the view scale factor.</param>
        /// <param name="strokeStyle">Stroke style if used.</param>
        /// <param name="baseScaleFactor">Base scale factor if set as scaled.</param>
        /// <param name="relativeTransform">The transform for a scaled element.</param>
        public GeometryElement(Geometry geometry,
            int brush = -1,
            BasicElementFlags flags = BasicElementFlags.None,
            GeometryDrawMethod drawMethod = GeometryDrawMethod.Stroked,
            float strokeWidth = 1.0f,
            GeometryStrokeWidthOptions strokeWidthOptions = GeometryStrokeWidthOptions.UseStrokeWidthFromView,
            StrokeStyle strokeStyle = null,
            float baseScaleFactor = 1.0f,
            Matrix3x2? relativeTransform = null)
        {
            // A null geometry is rejected here, so Bounds only returns Infinite after disposal.
            _geometry = geometry ?? throw new ArgumentNullException(nameof(geometry));
            _brush = brush;
            Flags = flags;
            DrawMethod = drawMethod;
            _strokeWidth = strokeWidth;
            _strokeWidthOptions = strokeWidthOptions;
            _strokeStyle = strokeStyle;
            _baseScaleFactor = baseScaleFactor;
            RelativeTransform = relativeTransform ?? Matrix3x2.Identity;
        }

        /// <summary>
        /// Initialize a new instance of a <see cref="GeometryElement"/> where
        /// the entire resulting geometry on the element is created as a
        /// transformed geometry of the supplied element. For the original
        /// geometry to remain a valid resource as long as the element is
        /// used, the source element must remain valid. Otherwise argument
        /// exceptions will be thrown.
        /// </summary>
        /// <param name="element">Element to generate geometry from.</param>
        /// <param name="transform">Transform to translate the encased geometry by.</param>
        public GeometryElement(GeometryElement element, Matrix3x2 transform)
        {
            // The transform is taken from the source element's own geometry, not from a mutated
            // result that the source element replaces on its next read.
            if (element.SourceGeometry.IsDisposed)
                throw new ArgumentException("A geometry element should not be passed a disposed geometry.");

            // The transformed geometry wraps the source geometry, so the source element must
            // outlive this clone.
            _geometry = element.SourceGeometry.Transform(transform);
            _brush = element.Brush;
            Flags = element.Flags;
            DrawMethod = element.DrawMethod;
            _strokeWidth = element.StrokeWidth;
            _strokeWidthOptions = element.StrokeWidthOptions;
            _strokeStyle = element.StrokeStyle;
            _baseScaleFactor = element.BaseScaleFactor;
            RelativeTransform = element.RelativeTransform;
        }

        public override void Dispose()
        {
            // The mutated geometry goes first because it may be derived from the source geometry
            // released below.
            Utilities.Dispose(ref _mutatedGeometry);

            if (_geometry != null && !_geometry.IsDisposed)
            {
                // Geometries wrapped inside the source are released one by one before the outer
                // geometry itself.
                foreach (var geo in _geometry.Unwrap())
                {
                    geo?.Dispose();
                }
            }

            // Called even when IsDisposed is already true.
            _geometry?.Dispose();
            _strokeStyle?.Dispose();

            _geometry = null;
            _strokeStyle = null;
        }

        /// <summary>
        /// Disposes this object without touching on the underlying geometry. This is
        /// used only for cloned elements so as to not delete the original
        /// geometry.
        /// </summary>
        public override void DisposeAsReference()
        {
            lock(_lock)
            { 
                Utilities.Dispose(ref _mutatedGeometry);

                // Only a transformed wrapper is released here; a plain geometry stays with the
                // element it was shared from.
                if(_geometry is TransformedGeometry)
                    Utilities.Dispose(ref _geometry); 
            }
        }

        /// <summary>
        /// The wrapped geometry for the element. Changes to the geometry are
        /// subject to the responsibility of the user as no validation occurs
        /// on the geometry for the duration of its usage.
        /// </summary>
        public Geometry Geometry
        {
            get
            {
                lock(_lock)
                { 
                    if (_mutateGeometryFunction == null)
                        return _geometry;

                    // A new geometry is made on every read, so a reference from an earlier read is
                    // disposed by the next one and must not be held across reads.
                    _mutatedGeometry?.Dispose();
                    _mutatedGeometry = _mutateGeometryFunction();
                    // When the function returns null, the source geometry is used instead.
                    return _mutatedGeometry ?? _geometry;
                }
            }
        }

        /// <summary>
        /// The source geometry being held exclusive from any mutate
        /// function return.
        /// </summary>
        public Geometry SourceGeometry => _geometry;

        /// <summary>
        /// A function to run prior to using the geometry. The function
        /// must return a geometry which is then owned by the element
        /// for the duration of its usage and is disposed accordingly.
        /// </summary>
        public Func<Geometry> MutateGeometryFunction
        {
            get
            {
                lock(_lock)
                    return _mutateGeometryFunction;
            }
            set
            {
                lock(_lock)
                { 
                    _mutateGeometryFunction = value;

                    // Clearing the function also releases the last mutated geometry; setting a new
                    // one keeps it until the next read of Geometry.
                    if (_mutateGeometryFunction == null)
                        Utilities.Dispose(ref _mutatedGeometry);
                }
            }
        }

        /// <summary>
        /// Brush key for the element.
        /// </summary>
        public Int32 Brush
        {
            get => _brush;
            // Interlocked keeps a write from another thread atomic; the getter reads the field
            // without a lock.
            set => Interlocked.Exchange(ref _brush, value);
        }

        /// <summary>
        /// Instructs how the geometry is to be draw once.
        /// </summary>
        public GeometryDrawMethod DrawMethod { get; }

        /// <summary>
        /// Flags determine the element behavior in how it is affected
        /// by the view it is being drawn in and whether it should draw
        /// whether or not it is in the visible area of the view canvas.
        /// </summary>
        public BasicElementFlags Flags { get; }

        /// <summary>
        /// The width of the stroke if the geometry is drawn with stroking.
        /// This width is dependent upon the view scale factor depending
        /// on what is options is set in the element. Geometry elements
        /// drawn interactively will create an appropriate scale factor
        /// based on the view scale factor is needed.
        /// </summary>
        public Single StrokeWidth
        {
            get => _strokeWidth;
            set => Interlocked.Exchange(ref _strokeWidth, value);
        }
        
        public float FinalStrokeWidth
        {
            get => _finalStrokeWidth;
            set => Interlocked.Exchange(ref _finalStrokeWidth, value);
        }

        /// <summary>
        /// How the stroke width is to be updated when the canvas view scale
        /// changes when using stroked drawing. This is not used with <see cref="GeometryDrawMethod.Filled"/>.
        /// </summary>
        public GeometryStrokeWidthOptions StrokeWidthOptions
        {
            get
            {
                lock(_lock)
                    return _strokeWidthOptions;
            }
            set
            {
                lock(_lock)
                    _strokeWidthOptions = value;
            }
        }
        public float BaseScaleFactor
        {
            get => _baseScaleFactor;
            set => Interlocked.Exchange(ref _baseScaleFactor, value);
        }

        /// <summary>
        /// A stroke style may be provided when using stroked drawing instead
        /// of the prebuilt style key in the master collection.
        /// </summary>
        public StrokeStyle StrokeStyle
        {
            get
            {
                lock(_lock)
                    return _strokeStyle;
            }
            set
            {
                // The previous style is not disposed when replaced; use ClearStrokeStyle to
                // release it.
                lock (_lock)
                    _strokeStyle = value;
            }
        }

        /// <summary>
        /// Update the element by setting the stroke style to null. This object used to
        /// create the stroke style will be disposed.
        /// </summary>
        public void ClearStrokeStyle()
        {
            lock (_lock)
                Utilities.Dispose(ref _strokeStyle);
        }

        /// <summary>
        /// A transform which is prepared when a scaled element is created
        /// during inflation. This transform is used to create a valid
        /// bounds which may differ when the element is scaled. This will
        /// also be used to transform to a scaled element when
        /// rendering so this should not be adjusted after initializing
        /// the element.
        /// </summary>
        public Matrix3x2 RelativeTransform { get; }

        /// <summary>
        /// Bounds are calculated on the geometry if not scaled.
        /// Scaled geometry update the bounds using the transform calculated
        /// during inflation.
        /// </summary>
        public override RectangleF Bounds
        {
            get
            {
                lock (_lock)
                {
                    // A disposed element reports infinite bounds, so it is never culled as off
                    // screen.
                    if (_geometry == null)
                        return RectangleF.Infinite;

                    var raw = _geometry.GetBounds();
                    var bounds = new RectangleF(raw.Left, raw.Top, raw.Right - raw.Left, raw.Bottom - raw.Top);

                    if (!Flags.HasFlag(BasicElementFlags.Scaled))
                        return bounds;

                    // Only the location moves with the relative transform; width and height stay
                    // as the geometry reports them, so scale or rotation in that transform is not
                    // applied to the size.
                    var location = Matrix3x2.TransformPoint(RelativeTransform, bounds.Location);

                    return new RectangleF(location.X, location.Y, bounds.Width, bounds.Height);
                }
            }
        }
        
        /// <summary>
        /// Change the transform of the element by replacing the
        /// geometry transform. This will interrupt the relative
        /// transform if the element was created as a scaled element
        /// since the relative transform is transformed with the
        /// geometry. Only use this for cloned elements where a
        /// change of the transform is needed but the relative
        /// is not. This does dispose of the old transform if
        /// the previous transform is a transformed geometry.
        /// In all other cases a transformed geometry is created.
        /// </summary>
        /// <param name="transform">Transform to set on the geometry.</param>
        public void SetTransform(Matrix3x2 transform)
        {
            lock (_lock)
            {
                // Does nothing once the element is disposed.
                if (_geometry == null || _geometry.IsDisposed)
                    return;

                var sourceGeometry = _geometry;

                // The old wrapper is unwrapped and disposed so transforms replace each other
                // instead of stacking.
                if (sourceGeometry is TransformedGeometry geometry)
                {
                    sourceGeometry = geometry.SourceGeometry;
                    geometry.Dispose();
                }

                _geometry = new TransformedGeometry(sourceGeometry.Factory, sourceGeometry, transform)
                {
                    FlatteningTolerance = sourceGeometry.FlatteningTolerance
                };
            }
        }
        
        public void ScaleGeometry(float scaleFactor)
        {
            // The check and update of _lastScaleFactor happen outside the lock, so two threads
            // scaling at once can both pass this check.
            if (Math.Abs(scaleFactor - _lastScaleFactor) < Single.Epsilon)
                return;

            _lastScaleFactor = scaleFactor;

            lock (_lock)
            {
                if (_geometry == null || _geometry.IsDisposed)
                    return;

                // do not allow for double transform to the SAME geometry
                var originTransform = _oldTransform ?? Matrix3x2.Identity;
                // Only the innermost source geometry is wrapped again, so repeated calls never
                // stack transforms.
                var trueGeometry = _geometry;

                if (trueGeometry is TransformedGeometry hackyGeo)
                {
                    trueGeometry = hackyGeo.SourceGeometry;
                    // The first wrapper's transform is kept as the origin; later calls reuse it
                    // through _oldTransform.
                    originTransform = _oldTransform ?? hackyGeo.Transform;
                    hackyGeo.Dispose();
                }

                _oldTransform = originTransform;
                // A base of 1 at view scale 2 gives a scale vector of 0.5, so the geometry shrinks
                // as the view zooms in. A scale factor of 0 is not rejected here and leads to a
                // division by zero.
                originTransform.ScaleVector = new Vector2(_baseScaleFactor / scaleFactor);

                // The flattening tolerance is copied so the wrapper matches the source when drawn.
                _geometry = new TransformedGeometry(trueGeometry.Factory, trueGeometry, originTransform)
                {
                    FlatteningTolerance = trueGeometry.FlatteningTolerance
                };

            }
        }
    }
}
