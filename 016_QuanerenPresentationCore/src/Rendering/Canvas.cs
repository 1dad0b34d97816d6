/*
 * Draws an editor's scene with Direct2D into a WPF image, on a background thread of its own. Most
 * public methods only wrap their request in an action object, enqueue it under a lock and set a
 * signal. The render thread takes the whole queue at once, processes the actions in order, then
 * draws at most one frame if the rendering valve is open, and otherwise sleeps on the signal.
 * Render descriptions, rendering groups, the grid and the bitmap-rendering state are read and
 * written only by that thread, while the brush list is shared with callers under its own lock.
 * StartRenderThread must run before queued actions take effect, and StopRenderThread queues a last
 * action that disposes everything after the work queued ahead of it. Results go back to the UI
 * thread through the Dispatcher: completion callbacks, updated bitmap descriptions and exceptions
 * thrown on the render thread.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Quaneren.Presentation.Core.Rendering.Actions;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Quaneren.Presentation.Core.Rendering.Renderers;
using SharpDX;
using SharpDX.Direct2D1;
using Bitmap = SharpDX.Direct2D1.Bitmap;
using Brush = SharpDX.Direct2D1.Brush;
using Image = System.Windows.Controls.Image;
using Point = System.Windows.Point;
using SolidColorBrush = SharpDX.Direct2D1.SolidColorBrush;
using Quaneren.Presentation.Core.Rendering.Parameters;

namespace Quaneren.Presentation.Core.Rendering
{
    /// <summary>
    /// The Direct2D drawing surface of the editors. All drawing state (render descriptions, brushes,
    /// bitmaps, grid) lives on a render thread of its own: the public methods queue
    /// <see cref="PrecedingAction"/>s that the thread processes in order, then it draws a frame
    /// when one was requested (<see cref="Render"/>) or while continuous rendering is on. The
    /// view (zoom and pan) is held by <see cref="Viewer"/> and changed on the calling thread.
    /// </summary>
    public class Canvas : Image, IRenderingCanvas, IDpiScaleProvider
    {
        /// <summary>
        /// Given to the frame rate limiter that brackets each frame the render loop draws, so
        /// frames drawn back to back are paced at this rate.
        /// </summary>
        private const int FramesPerSecond = 60;

        /// <summary>
        /// Each thread has its own copy, so only a thread running RenderThreadMethod sees true and
        /// every other thread, the UI thread included, reads false. Because the field is static,
        /// the render thread of any canvas reports true, not only this canvas's.
        /// </summary>
        [ThreadStatic]
        private static bool _isRenderingThread;

        /// <summary>
        /// Guards _queue: callers enqueue under it, and the render thread copies and empties the
        /// queue under it in one step.
        /// </summary>
        private readonly object _queueLock = new object();
        private readonly Queue<PrecedingAction> _queue = new Queue<PrecedingAction>();
        /// <summary>
        /// Auto-reset, so one Set wakes the render thread once even when several actions were
        /// enqueued meanwhile; since the loop drains the whole queue after waking, no action waits
        /// for a second signal.
        /// </summary>
        private readonly AutoResetEvent _queueSignal = new AutoResetEvent(false);
        /// <summary>
        /// Decides whether the loop draws after a batch: Render opens it, the loop closes it after
        /// each frame, and queued actions set its hold-open and shutoff state.
        /// </summary>
        private readonly FrameRenderingValve _valve = new FrameRenderingValve();
        private readonly FrameRateLimiter _frameRateLimiter = new FrameRateLimiter(FramesPerSecond);

        /// <summary>
        /// Every description the canvas draws, some of them filed under a collection key; touched
        /// only on the render thread.
        /// </summary>
        private readonly RenderDescriptions _renderDescriptions = new RenderDescriptions();
        /// <summary>
        /// The same descriptions filed by flag, kept in step with _renderDescriptions by each add,
        /// remove and replace; bitmap rendering reads the ones flagged ExcludeInBitmapGeneration
        /// from it.
        /// </summary>
        private readonly FlaggedRenderDescriptions _flaggedRenderDescriptions = new FlaggedRenderDescriptions();
        /// <summary>
        /// The groups currently enabled; a description whose RenderingGroup is set is drawn only
        /// while that group is in this list.
        /// </summary>
        private readonly List<object> _renderingGroups = new List<object>();
        /// <summary>
        /// Descriptions set aside by a shelve action, or null when nothing is shelved; unshelving
        /// adds them back to _renderDescriptions.
        /// </summary>
        private List<RenderDescription> _shelvedRenderDescriptions;

        /// <summary>
        /// Guards _brushes, _ownedBrushes and the making of _constantBrushes, since callers add
        /// brushes while the render thread copies the list for each frame.
        /// </summary>
        private readonly object _brushLock = new object();
        /// <summary>
        /// Elements refer to brushes by their position in this list, so entries are only appended;
        /// only ClearBrushes and cleanup empty it, and then indices start at 0 again.
        /// </summary>
        private readonly List<Brush> _brushes = new List<Brush>();
        /// <summary>
        /// Brushes the canvas disposes on ClearBrushes and at cleanup; a brush added without
        /// disposeOnCleanUp is left for its caller to dispose.
        /// </summary>
        private readonly HashSet<Brush> _ownedBrushes = new HashSet<Brush>();
        /// <summary>
        /// Stroke width multipliers for single brushes, applied when an element drawn with such a
        /// brush works out its final stroke width.
        /// </summary>
        private readonly ScalableBrushes _scalableBrushes = new ScalableBrushes();
        /// <summary>
        /// Made on the first successful target bind and disposed at cleanup; its black and white
        /// brushes are also put into _brushes so they have indices like any other brush.
        /// </summary>
        private ConstantBrushes _constantBrushes;

        /// <summary>
        /// The named images registered by AddBitmapImage, from which bitmap elements get Direct2D
        /// bitmaps for the current render target.
        /// </summary>
        private readonly RenderTargetBitmapDictionary _bitmaps = new RenderTargetBitmapDictionary();
        /// <summary>
        /// Bitmap descriptions drawn over the scene after the render descriptions each frame;
        /// filled by bitmap rendering and TransformDescriptions, emptied by EndBitmapRendering and
        /// at cleanup.
        /// </summary>
        private readonly BitmapDescriptions _bitmapDescriptions = new BitmapDescriptions();
        /// <summary>
        /// Not null while bitmap rendering is on; each later target bind uses it to make the
        /// bitmaps again at the new size.
        /// </summary>
        private BitmapRenderingConfiguration _bitmapRenderingConfiguration;

        /// <summary>
        /// Set by StartRenderThread and cleared by StopRenderThread; null means no thread runs,
        /// which RebuildGrid and the DPI handling check.
        /// </summary>
        private Thread _renderThread;
        private Renderer _renderer;
        private GridBuilder _gridBuilder;
        private GridProperties _gridProperties;
        /// <summary>
        /// Replaced on each start and cancelled at cleanup, so requests and grid builds queued with
        /// its token can tell that the canvas stopped.
        /// </summary>
        private CancellationTokenSource _cancellation = new CancellationTokenSource();
        /// <summary>
        /// The target size in device pixels: the layout size times the DPI scale, rounded up.
        /// </summary>
        private Size2 _renderSize;
        /// <summary>
        /// With the default of 1.5 one zoom step scales the view by 1.5 one way and by 1/1.5, about
        /// 0.667, the other way.
        /// </summary>
        private float _zoomFactorConstant = 1.5f;

        /// <summary>
        /// The Viewer exists before any rendering, so zoom and pan can be set up early; the DPI
        /// scale starts at 1 and is read from the visual tree on Loaded and on start.
        /// </summary>
        public Canvas()
        {
            Focusable = true;
            // The drawn image is stretched to whatever size the element gets; together with
            // MeasureOverride this lets the layout alone decide the size.
            Stretch = Stretch.Fill;
            DpiScale = new DpiScale(1.0, 1.0);
            // View changes rebuild the grid and ask for a frame; panning changes only ask for a
            // frame.
            Viewer = new Viewer(this);
            Viewer.ViewChanged += Viewer_ViewChanged;
            Viewer.PanningViewChanged += Viewer_PanningViewChanged;
            Loaded += Canvas_Loaded;
        }

        #region Properties

        public Viewer Viewer { get; }

        /// <summary>
        /// The extent of the drawing that <see cref="ZoomAll"/> brings into view; infinite while
        /// unknown.
        /// </summary>
        public RectangleF Bounds { get; set; } = RectangleF.Infinite;

        public DpiScale DpiScale { get; private set; }

        /// <summary>
        /// Null until a renderer exists and has bound a target; the render loop and
        /// BreakQueueForRender draw only when it isn't null.
        /// </summary>
        public RenderTarget RenderTarget => _renderer?.RenderTarget;

        public SharpDX.Direct2D1.Factory Factory => ResourceManager.Direct2DFactory;

        /// <summary>
        /// When set, actions and frame passes are timed and counted into it; null turns all of that
        /// off.
        /// </summary>
        public CanvasStatistics Statistics { get; set; }

        /// <summary>
        /// Its type name goes into the render thread's name and its value heads each debug output
        /// line.
        /// </summary>
        public object DebugIdentifier { get; set; }

        /// <summary>
        /// The factor one zoom step scales the view by.
        /// </summary>
        public float ZoomFactorConstant
        {
            get => _zoomFactorConstant;
            set => _zoomFactorConstant = value;
        }

        /// <summary>
        /// Swaps the zoom in and zoom out factors, for users who want the mouse wheel the other way.
        /// </summary>
        public bool InvertZoomDirection { get; set; }

        /// <summary>
        /// With the default constant 1.5 and no inversion ZoomInFactor is 1.5 and ZoomOutFactor
        /// about 0.667; inverting swaps the two.
        /// </summary>
        public float ZoomInFactor => InvertZoomDirection ? 1 / ZoomFactorConstant : ZoomFactorConstant;

        public float ZoomOutFactor => InvertZoomDirection ? ZoomFactorConstant : 1 / ZoomFactorConstant;

        /// <summary>
        /// Zooming in stops at this view scale.
        /// </summary>
        public float MaximumZoomFactor { get; set; } = float.MaxValue;

        /// <summary>
        /// FitToHeight makes ZoomAll fit the height of Bounds; any other value zooms to the whole
        /// of Bounds.
        /// </summary>
        public ZoomOrientation ZoomOrientation { get; set; } = ZoomOrientation.Center;

        /// <summary>
        /// Setting it rebuilds the grid; null shows no grid.
        /// </summary>
        public GridProperties GridProperties
        {
            get => _gridProperties;
            set
            {
                _gridProperties = value;
                // Queues a rebuild only while the render thread runs; StartRenderThread overwrites
                // this field with its own grid argument, and each target bind builds the grid from
                // the field.
                RebuildGrid();
                Render();
            }
        }

        /// <summary>
        /// The brush the canvas clears with before each frame.
        /// </summary>
        public int BackgroundBrushIndex { get; set; } = -1;

        /// <summary>
        /// Whether fill outlines of patterns are shown.
        /// </summary>
        public bool CurrentFillOutliningMode { get; set; } = true;

        /// <summary>
        /// True while a <see cref="ChangesRequested"/> or <see cref="InitialRequested"/> handler
        /// runs on the render thread.
        /// </summary>
        public bool IsRequestingChanges { get; private set; }

        /// <summary>
        /// A copy made under the lock, so later adds don't change the list the caller holds.
        /// </summary>
        public IReadOnlyList<Brush> Brushes
        {
            get
            {
                lock (_brushLock)
                {
                    return _brushes.ToList().AsReadOnly();
                }
            }
        }

        public ScalableBrushes ScalableBrushes => _scalableBrushes;

        public ConstantBrushes ConstantBrushes => _constantBrushes;

        #endregion

        #region Events

        /// <summary>
        /// Raised on the render thread for each parameter given to <see cref="RequestChanges"/>.
        /// </summary>
        public event EventHandler<ChangesRequested> ChangesRequested;

        /// <summary>
        /// Raised on the render thread once the render target exists, with the parameter given to
        /// <see cref="StartRenderThread"/> or <see cref="RequestInitial"/>.
        /// </summary>
        public event EventHandler<InitialRequestedEventArgs> InitialRequested;

        /// <summary>
        /// Raised on the render thread in answer to <see cref="RequestBrushes"/>.
        /// </summary>
        public event EventHandler<BrushesRequestedEventArgs> BrushesRequested;

        /// <summary>
        /// Raised on the UI thread when the bitmaps of bitmap rendering were made anew (after a
        /// resize), with the new bitmap descriptions.
        /// </summary>
        public event EventHandler<ReadOnlyCollection<BitmapDescription>> BitmapDescriptionReferencesUpdated;

        public event EventHandler DpiScaleChanged;

        /// <summary>
        /// Raised after <see cref="ZoomAll"/> and after the canvas was resized.
        /// </summary>
        public event EventHandler ViewerReset;

        #endregion

        #region Static members

        /// <summary>
        /// Reads the thread-static flag, so the answer is for the calling thread.
        /// </summary>
        public static bool IsOnRenderingThread()
        {
            return _isRenderingThread;
        }

        /// <summary>
        /// True when either kind of renderer can run; StartRenderThread prefers the surface
        /// renderer and falls back to the bitmap renderer.
        /// </summary>
        public static bool HasMinimumFeatureLevel()
        {
            return SurfaceRenderer.HasMinimumFeatureLevel() || BitmapRenderer.HasMinimumFeatureLevel();
        }

        /// <summary>
        /// Draws one description (or the alternate element its scale picks) with the view and
        /// resources of the parameters.
        /// </summary>
        public static void RenderElement(RenderElementParameters p, RenderDescription description)
        {
            // A disposed description is skipped without touching the render target.
            if (description.IsDisposed)
            {
                return;
            }

            // The parameters may swap in an alternate element with a transform of its own for the
            // current scale; without one the description's own element is drawn with no extra
            // transform.
            var alternate = p.GetAlternateElement(description);
            var element = alternate?.Element ?? description.Element;
            var extraTransform = alternate?.Transform ?? Matrix3x2.Identity;
            // Culling is on unless the description asks for it to be off.
            var isCulling = !description.Flags.HasFlag(RenderDescriptionFlags.DisableCullingCheck);

            p.RenderTarget.AntialiasMode = description.AntialiasMode;

            var multipleRenders = element.MultipleRenders;

            // Without repeats the element is drawn once; culling tests its untransformed bounds,
            // so it is only done when no alternate transform moves the element.
            if (multipleRenders == null || multipleRenders.Count == 0)
            {
                RenderElement(p, element, extraTransform, isCulling && extraTransform.IsIdentity);
                return;
            }

            // Each transform in MultipleRenders draws the element once more, with culling off
            // because the bounds don't account for the repeat transform. The loop runs over a copy
            // of the list.
            foreach (var transform in multipleRenders.ToList())
            {
                // SharpDX matrices compose left to right, so the alternate transform applies first
                // and the repeat transform after it.
                RenderElement(p, element, extraTransform * transform, false);
            }
        }

        private static void RenderElement(RenderElementParameters p, RenderElement element, Matrix3x2 extraTransform, bool isCulling)
        {
            // An element of any other type draws nothing.
            switch (element)
            {
                case GeometryElement geometryElement:
                    RenderGeometry(p, geometryElement, extraTransform, isCulling);
                    break;
                case EllipseElement ellipseElement:
                    RenderEllipse(p, ellipseElement, extraTransform, isCulling);
                    break;
                case RectangleElement rectangleElement:
                    RenderRectangle(p, rectangleElement, extraTransform, isCulling);
                    break;
                case TextElement textElement:
                    RenderText(p, textElement, extraTransform, isCulling);
                    break;
                case BitmapElement bitmapElement:
                    RenderBitmap(p, bitmapElement, extraTransform, isCulling);
                    break;
            }
        }

        /// <summary>
        /// Null for a negative index such as the default -1, an index past the list, or a missing
        /// or disposed brush; the shape and text draws skip their element when their main brush is
        /// null.
        /// </summary>
        private static Brush GetBrush(RenderElementParameters p, int index)
        {
            if (index < 0 || p.Brushes == null || index >= p.Brushes.Count)
            {
                return null;
            }

            var brush = p.Brushes[index];
            return brush == null || brush.IsDisposed ? null : brush;
        }

        /// <summary>
        /// Only brushes registered as scalable change the width; e.g. a width of 2 with a
        /// multiplier of 1.5 is drawn at 3.
        /// </summary>
        private static float GetScalableStrokeWidth(RenderElementParameters p, Brush brush, float strokeWidth)
        {
            if (p.ScalableBrushes != null && p.ScalableBrushes.TryGetValue(brush, out var properties))
            {
                return strokeWidth * properties.StrokeWidthMultiplier;
            }

            return strokeWidth;
        }

        /// <summary>
        /// The element opacity is applied through the brush for the duration of the draw.
        /// </summary>
        private static void WithOpacity(Brush brush, float opacity, Action draw)
        {
            // Full opacity draws straight away and leaves the brush untouched.
            if (Math.Abs(opacity - 1f) < float.Epsilon)
            {
                draw();
                return;
            }

            // The brush is shared by every element with its index, so its opacity is multiplied
            // for this draw only and restored in finally even if drawing throws; e.g. a brush at
            // 0.8 drawing an element at 0.5 draws at 0.4 and goes back to 0.8.
            var original = brush.Opacity;
            brush.Opacity = original * opacity;

            try
            {
                draw();
            }
            finally
            {
                brush.Opacity = original;
            }
        }

        /// <summary>
        /// A displacement given in view units (DIPs) turned into canvas units.
        /// </summary>
        private static Matrix3x2 GetViewSpaceDisplacement(View view, Vector2? displacement)
        {
            // With no displacement the identity leaves the element where its own transform put it.
            return displacement.HasValue
                ? Matrix3x2.Translation(view.GetCanvasVector(displacement.Value))
                : Matrix3x2.Identity;
        }

        private static void RenderGeometry(RenderElementParameters p, GeometryElement element, Matrix3x2 extraTransform, bool isCulling)
        {
            var brush = GetBrush(p, element.Brush);

            // Without a live brush or a source geometry there is nothing to draw.
            if (brush == null || element.SourceGeometry == null)
            {
                return;
            }

            var view = p.View;
            var isScaled = element.Flags.HasFlag(BasicElementFlags.Scaled);

            if (isScaled)
            {
                // A scaled element remakes its geometry for the current view scale before culling,
                // since its bounds come from that geometry.
                element.ScaleGeometry(view.ScaleFactor);
            }

            if (isCulling && !p.IsInView(element.Bounds))
            {
                return;
            }

            var geometry = element.Geometry;

            // The geometry used is the one the element holds after scaling, which may be null or
            // disposed even when the source geometry isn't.
            if (geometry == null || geometry.IsDisposed)
            {
                return;
            }

            float strokeWidth;

            // The default case covers any other option and takes the view's stroke width.
            switch (element.StrokeWidthOptions)
            {
                case GeometryStrokeWidthOptions.UseStrokeWidthFromElement:
                    strokeWidth = element.StrokeWidth;
                    break;
                case GeometryStrokeWidthOptions.UseStrokeWidthFromElementScaled:
                    strokeWidth = view.GetScaledStrokeWidth(element.StrokeWidth);
                    break;
                case GeometryStrokeWidthOptions.UseMaskingStrokeWidthFromView:
                    strokeWidth = view.MaskingStrokeWidth;
                    break;
                default:
                    strokeWidth = view.StrokeWidth;
                    break;
            }

            // FinalStrokeWidth records the width actually drawn, after the scalable multiplier,
            // for whoever reads the element later.
            strokeWidth = GetScalableStrokeWidth(p, brush, strokeWidth);
            element.FinalStrokeWidth = strokeWidth;

            // A scaled element adds its RelativeTransform first; then the extra transform and the
            // view transform apply, in that order.
            var localTransform = isScaled ? element.RelativeTransform : Matrix3x2.Identity;
            p.RenderTarget.Transform = localTransform * extraTransform * view.Transform;

            WithOpacity(brush, element.Opacity, () =>
            {
                switch (element.DrawMethod)
                {
                    // Unlike ellipses and rectangles, a geometry fills and strokes with the same
                    // brush; any draw method other than the two filled ones strokes only.
                    case GeometryDrawMethod.Filled:
                        p.RenderTarget.FillGeometry(geometry, brush);
                        break;
                    case GeometryDrawMethod.FilledAndStroked:
                        p.RenderTarget.FillGeometry(geometry, brush);
                        p.RenderTarget.DrawGeometry(geometry, brush, strokeWidth, element.StrokeStyle);
                        break;
                    default:
                        p.RenderTarget.DrawGeometry(geometry, brush, strokeWidth, element.StrokeStyle);
                        break;
                }
            });
        }

        /// <summary>
        /// An override width is used as given, or scaled by the view when the element is Scaled;
        /// without an override the view's width is used. The scalable multiplier then applies and
        /// the result is recorded on the element.
        /// </summary>
        private static float GetShapeStrokeWidth(View view, ShapeElement element, Brush brush, RenderElementParameters p)
        {
            var strokeWidth = element.UseStrokeWidthOverride
                ? element.Flags.HasFlag(BasicElementFlags.Scaled) ? view.GetScaledStrokeWidth(element.StrokeWidth) : element.StrokeWidth
                : view.StrokeWidth;

            strokeWidth = GetScalableStrokeWidth(p, brush, strokeWidth);
            element.FinalStrokeWidth = strokeWidth;
            return strokeWidth;
        }

        private static void RenderEllipse(RenderElementParameters p, EllipseElement element, Matrix3x2 extraTransform, bool isCulling)
        {
            var brush = GetBrush(p, element.Brush);

            if (brush == null)
            {
                return;
            }

            var view = p.View;
            var isScaled = element.Flags.HasFlag(BasicElementFlags.Scaled);

            if (isScaled)
            {
                // A scaled ellipse is remade for the view scale before culling, and the rescaled
                // ellipse is the one drawn.
                element.ScaleEllipse(view.ScaleFactor);
            }

            if (isCulling && !p.IsInView(element.Bounds))
            {
                return;
            }

            var ellipse = isScaled ? element.ScaledEllipse : element.Ellipse;
            // The fill uses BackgroundBrush when that index resolves to a live brush, else the
            // main brush.
            var fillBrush = GetBrush(p, element.BackgroundBrush) ?? brush;
            var strokeWidth = GetShapeStrokeWidth(view, element, brush, p);

            // ViewSpaceDisplacement moves the shape by a fixed distance in view units whatever the
            // zoom; it applies after the element's own transform and before the extra and view
            // transforms.
            p.RenderTarget.Transform = element.Transform * GetViewSpaceDisplacement(view, element.ViewSpaceDisplacement) * extraTransform * view.Transform;

            WithOpacity(brush, element.Opacity, () =>
            {
                switch (element.DrawMethod)
                {
                    // Filled alone fills with the main brush; the background brush is used only
                    // with FilledAndStroked, and any other method strokes only.
                    case GeometryDrawMethod.Filled:
                        p.RenderTarget.FillEllipse(ellipse, brush);
                        break;
                    case GeometryDrawMethod.FilledAndStroked:
                        p.RenderTarget.FillEllipse(ellipse, fillBrush);
                        p.RenderTarget.DrawEllipse(ellipse, brush, strokeWidth, element.StrokeStyle);
                        break;
                    default:
                        p.RenderTarget.DrawEllipse(ellipse, brush, strokeWidth, element.StrokeStyle);
                        break;
                }
            });
        }

        private static void RenderRectangle(RenderElementParameters p, RectangleElement element, Matrix3x2 extraTransform, bool isCulling)
        {
            var brush = GetBrush(p, element.Brush);

            if (brush == null)
            {
                return;
            }

            var view = p.View;
            var isScaled = element.Flags.HasFlag(BasicElementFlags.Scaled);

            if (isScaled)
            {
                // A scaled rectangle is remade for the view scale before culling, and the rescaled
                // rectangle is the one drawn.
                element.ScaleRectangle(view.ScaleFactor);
            }

            if (isCulling && !p.IsInView(element.Bounds))
            {
                return;
            }

            var rectangle = isScaled ? element.ScaledRectangle : element.Rectangle;
            // The fill uses BackgroundBrush when that index resolves to a live brush, else the
            // main brush.
            var fillBrush = GetBrush(p, element.BackgroundBrush) ?? brush;
            var strokeWidth = GetShapeStrokeWidth(view, element, brush, p);

            // The same transform order as for ellipses: own transform, view-space displacement,
            // extra transform, view.
            p.RenderTarget.Transform = element.Transform * GetViewSpaceDisplacement(view, element.ViewSpaceDisplacement) * extraTransform * view.Transform;

            WithOpacity(brush, element.Opacity, () =>
            {
                switch (element.DrawMethod)
                {
                    // Filled alone fills with the main brush; FilledAndStroked fills with the
                    // background brush and strokes with the main one; any other method strokes
                    // only.
                    case GeometryDrawMethod.Filled:
                        p.RenderTarget.FillRectangle(rectangle, brush);
                        break;
                    case GeometryDrawMethod.FilledAndStroked:
                        p.RenderTarget.FillRectangle(rectangle, fillBrush);
                        p.RenderTarget.DrawRectangle(rectangle, brush, strokeWidth, element.StrokeStyle);
                        break;
                    default:
                        p.RenderTarget.DrawRectangle(rectangle, brush, strokeWidth, element.StrokeStyle);
                        break;
                }
            });
        }

        private static void RenderText(RenderElementParameters p, TextElement element, Matrix3x2 extraTransform, bool isCulling)
        {
            // For print-friendly output the text is drawn in the constant black brush whatever its
            // own index, as long as the constant brushes exist.
            var brush = p.PrintFriendlyTextElements && p.ConstantBrushes != null
                ? p.ConstantBrushes.BlackBrush
                : GetBrush(p, element.Brush);

            if (brush == null)
            {
                return;
            }

            var view = p.View;
            var isScaled = element.Flags.HasFlag(BasicElementFlags.Scaled);

            if (isScaled)
            {
                // Scaled text remakes its layout for the view scale before culling.
                element.ScaleText(view.ScaleFactor);
            }

            var backgroundFlags = element.BackgroundFlags;

            // With a background the culling test uses the bounds that include it, so a background
            // partly in view is still drawn; the element's ViewClip goes along to the view test.
            if (isCulling && !p.IsInView(backgroundFlags == TextElementBackgroundFlags.None ? element.Bounds : element.BoundsWithBackground, element.ViewClip))
            {
                return;
            }

            var text = element.Text;

            // Empty text or a missing format draws nothing, not even the background.
            if (string.IsNullOrEmpty(text) || element.Format == null)
            {
                return;
            }

            // Background padding and radius are in view units, so dividing by the view scale keeps
            // them the same size on screen when the text is scaled; e.g. a padding of 4 at scale 2
            // inflates the layout by 2. Unscaled text divides by 1.
            var layout = isScaled ? element.ScaledLayoutRectangle : element.LayoutRectangle;
            var scale = isScaled ? view.ScaleFactor : 1f;

            p.RenderTarget.Transform = element.Transform * GetViewSpaceDisplacement(view, element.ViewSpaceDisplacement) * extraTransform * view.Transform;

            if (backgroundFlags != TextElementBackgroundFlags.None)
            {
                // RectangleF is a struct, so inflating this copy leaves the layout rectangle used
                // for the text itself unchanged.
                var background = layout;
                background.Inflate(element.BackgroundPadding.X / scale, element.BackgroundPadding.Y / scale);

                var rounded = new RoundedRectangle
                {
                    Rect = background,
                    RadiusX = element.BackgroundRadius.X / scale,
                    RadiusY = element.BackgroundRadius.Y / scale
                };
                var isRounded = backgroundFlags.HasFlag(TextElementBackgroundFlags.Rounded);

                // The fill and the border are each drawn only when their flag is set and their own
                // brush index resolves to a live brush.
                var fillBrush = GetBrush(p, element.BackgroundFillBrush);

                if (backgroundFlags.HasFlag(TextElementBackgroundFlags.Filled) && fillBrush != null)
                {
                    if (isRounded)
                    {
                        p.RenderTarget.FillRoundedRectangle(rounded, fillBrush);
                    }
                    else
                    {
                        p.RenderTarget.FillRectangle(background, fillBrush);
                    }
                }

                var strokeBrush = GetBrush(p, element.BackgroundStrokeBrush);

                if (backgroundFlags.HasFlag(TextElementBackgroundFlags.Stroked) && strokeBrush != null)
                {
                    if (isRounded)
                    {
                        // The border is one view unit wide at any scale.
                        p.RenderTarget.DrawRoundedRectangle(rounded, strokeBrush, 1f / scale);
                    }
                    else
                    {
                        p.RenderTarget.DrawRectangle(background, strokeBrush, 1f / scale);
                    }
                }
            }

            // The text is drawn after its background so it sits on top of it.
            WithOpacity(brush, element.Opacity, () => p.RenderTarget.DrawText(text, element.Format, layout, brush));
        }

        private static void RenderBitmap(RenderElementParameters p, BitmapElement element, Matrix3x2 extraTransform, bool isCulling)
        {
            // The bitmap comes from the named images for this render target; when none is found,
            // or it was disposed, nothing is drawn.
            var bitmap = p.RenderTargetBitmaps?.GetBitmap(p.RenderTarget, element);

            if (bitmap == null || bitmap.IsDisposed)
            {
                return;
            }

            var view = p.View;

            if (element.Flags.HasFlag(BasicElementFlags.Scaled))
            {
                // A scaled bitmap element works out its destination for the view scale before
                // culling.
                element.ScaleBitmap(view.ScaleFactor);
            }

            // Culling is only tested when a scaled destination exists; without one the bitmap is
            // drawn at its own size from the origin with no view test.
            if (isCulling && element.ScaledDestinationRectangle.HasValue && !p.IsInView(element.Bounds))
            {
                return;
            }

            var destination = element.ScaledDestinationRectangle ??
                              new RectangleF(0, 0, bitmap.Size.Width, bitmap.Size.Height);

            // The view flips Y, so a bitmap flagged FlipY is mirrored back about its middle.
            var flip = element.Flags.HasFlag(BasicElementFlags.FlipY)
                ? Matrix3x2.Scaling(1, -1, destination.Center)
                : Matrix3x2.Identity;

            // The flip applies first, then the displacement, the element transform, the extra
            // transform and the view.
            p.RenderTarget.Transform = flip * element.DisplacementTransform * element.Transform * extraTransform * view.Transform;

            // With a source rectangle only that part of the bitmap is drawn, stretched into the
            // destination.
            if (element.SourceRectangle.HasValue)
            {
                p.RenderTarget.DrawBitmap(bitmap, destination, element.Opacity, element.InterpolationMode, element.SourceRectangle.Value);
            }
            else
            {
                p.RenderTarget.DrawBitmap(bitmap, destination, element.Opacity, element.InterpolationMode);
            }
        }

        #endregion

        #region Render thread

        /// <summary>
        /// Creates the renderer here on the UI thread (the surface renderer binds a WPF image), then
        /// starts the render thread with the initial request queued after the render target.
        /// </summary>
        public void StartRenderThread(double width, double height, object parameter = null, GridProperties gridProperties = null)
        {
            // A second call while a thread runs does nothing.
            if (_renderThread != null)
            {
                return;
            }

            // The DPI is read before sizing, since the render size is the layout size times the
            // DPI scale.
            UpdateDpiScale();

            // E.g. 800 by 600 at a 150% DPI scale gives a 1200 by 900 pixel target.
            _renderSize = GetRenderSize(width, height);
            _gridProperties = gridProperties;
            // A new token source for this run; the previous run cancelled its own at cleanup.
            _cancellation = new CancellationTokenSource();
            _renderer = SurfaceRenderer.HasMinimumFeatureLevel()
                ? new SurfaceRenderer(this)
                : (Renderer)new BitmapRenderer(this);

            // The system is set up first, then the target is bound at the current size, then
            // InitialRequested is raised with the target in place, and only then is a frame asked
            // for, so the first frame shows the initial content. A zero size binds no target, and
            // the frame waits for a size change.
            Enqueue(new Initialize());
            Enqueue(new BindTarget(_renderSize));
            Enqueue(new InitialRequestedEvent(parameter, _cancellation.Token));
            Enqueue(new OpenRenderingValve());

            // Size changes are followed only while the thread runs; StopRenderThread unsubscribes.
            SizeChanged += Canvas_SizeChanged;

            // As a background thread it doesn't keep the process alive when the application exits.
            _renderThread = new Thread(RenderThreadMethod)
            {
                IsBackground = true,
                Name = $"Canvas render thread ({DebugIdentifier?.GetType().Name})"
            };
            _renderThread.Start();
        }

        /// <summary>
        /// Lets the render thread finish the actions queued so far, then release everything and
        /// end.
        /// </summary>
        public void StopRenderThread()
        {
            if (_renderThread == null)
            {
                return;
            }

            // The size handler is removed first, so no new bind is queued after the stop.
            SizeChanged -= Canvas_SizeChanged;
            // Queued last, so the actions queued before it run first; anything queued after it is
            // never processed by this thread.
            Enqueue(new StopRendering());
            // Cleared at once, so RebuildGrid and the DPI handling treat the canvas as stopped
            // from now on, and StartRenderThread may be called again.
            _renderThread = null;
        }

        private void RenderThreadMethod()
        {
            // Marks this thread for IsOnRenderingThread.
            _isRenderingThread = true;

            while (true)
            {
                List<PrecedingAction> actions;

                // The whole queue is taken in one step under the lock, so callers can keep
                // enqueuing while this batch runs; their actions wait for the next pass.
                lock (_queueLock)
                {
                    actions = _queue.ToList();
                    _queue.Clear();
                }

                foreach (var action in actions)
                {
                    // Stopping ends the loop at once: cleanup runs and the actions after it in the
                    // batch are dropped.
                    if (action is StopRendering)
                    {
                        CleanupRenderThread();
                        return;
                    }

                    ProcessAction(action);
                }

                // At most one frame is drawn per pass, however many actions asked for it, so a
                // burst of changes draws once.
                if (_valve.IsFlowing && RenderTarget != null)
                {
                    _frameRateLimiter.Start();
                    RenderFrameSafely();
                    // Closing the valve after the frame uses up the request that asked for it.
                    _valve.Close();
                    _frameRateLimiter.End();
                    // After a frame the loop looks at the queue again without waiting, so actions
                    // queued during the frame, or a held-open valve, go on without a signal.
                    continue;
                }

                // Sleeps until Enqueue sets the signal; a signal set while the batch ran is still
                // pending, so no action is missed.
                _queueSignal.WaitOne();
            }
        }

        /// <summary>
        /// Callable from any thread, the render thread included; the signal is set after the lock
        /// is released.
        /// </summary>
        private void Enqueue(PrecedingAction action)
        {
            lock (_queueLock)
            {
                _queue.Enqueue(action);
            }

            _queueSignal.Set();
        }

        /// <summary>
        /// An exception on the render thread is handed to the UI thread, where the application's
        /// handlers see it, and the thread goes on with the next action.
        /// </summary>
        private void ForwardException(Exception exception)
        {
            // Capturing keeps the original stack trace when the exception is rethrown on the UI
            // thread.
            var info = ExceptionDispatchInfo.Capture(exception);
            // Queued rather than waited for, so the render thread isn't blocked and goes on with
            // its next action.
            Dispatcher.BeginInvoke(new Action(() => info.Throw()));
        }

        private void ProcessAction(PrecedingAction action)
        {
            var statistics = Statistics;
            var name = action.GetType().Name;

            // With statistics and an attached debugger, an action whose type name was chosen
            // breaks into the debugger before it runs.
            if (statistics != null && Debugger.IsAttached && statistics.SelectedBreakOnPrecedingActionName == name)
            {
                Debugger.Break();
            }

            var watch = Stopwatch.StartNew();

            // A failing action doesn't stop the thread: its exception goes to the UI thread and
            // its timing below is still recorded.
            try
            {
                Process(action);
            }
            catch (Exception e)
            {
                ForwardException(e);
            }

            if (statistics == null)
            {
                return;
            }

            if (statistics.IsCollectingProcessedPrecedingActions)
            {
                statistics.AddProcessedPrecedingAction(name, watch.Elapsed, action.DebugInformation, null);
            }

            if (statistics.IsProcessedPrecedingActionsInOutputWindow)
            {
                Debug.WriteLine($"{DebugIdentifier}: {name} ({watch.Elapsed.ToString(CanvasStatistics.TimeFormat)})");
            }
        }

        private void Process(PrecedingAction action)
        {
            switch (action)
            {
                // Runs before any target exists; the grid builder made here is used by every later
                // bind and rebuild.
                case Initialize _:
                    Statistics?.Initialization.Start();
                    _renderer.InitializeSystem();
                    _gridBuilder = new GridBuilder(this);
                    Statistics?.Initialization.Stop();
                    break;

                case BindTarget bindTarget:
                    BindRenderTarget(bindTarget);
                    break;

                case InitialRequestedEvent initial:
                    // IsRequestingChanges is true while the handler runs.
                    RaiseRequest(() => InitialRequested?.Invoke(this, new InitialRequestedEventArgs(initial.Parameter, initial.CancellationToken)));
                    break;

                case ChangesRequested changes:
                    // A request whose token was cancelled, because the canvas stopped, is skipped.
                    if (!changes.CancellationToken.IsCancellationRequested)
                    {
                        // A local function runs here, on the render thread, when its turn in the
                        // queue comes; every other parameter goes to the editor.
                        if (changes.Parameter is ILocalFunctionParameter localFunction)
                        {
                            RaiseRequest(localFunction.Invoke);
                        }
                        else
                        {
                            RaiseRequest(() => ChangesRequested?.Invoke(this, changes));
                        }
                    }
                    break;

                case AddRenderDescriptions add:
                    // The add's flags are ORed into each description before it is stored, so the
                    // flagged lookup files it under them as well.
                    foreach (var description in add.Descriptions)
                    {
                        description.Flags |= add.Flags;
                    }

                    // With a collection key the descriptions are kept under that key, which
                    // RemoveRenderDescriptions by key later drops as a whole.
                    _renderDescriptions.AddRange(add.Descriptions, add.CollectionKey);
                    _flaggedRenderDescriptions.TryAddRange(add.Descriptions);
                    break;

                case RemoveRenderDescriptions remove:
                    RemoveDescriptions(remove);
                    break;

                case ReplaceRenderDescriptions replace:
                    // Either list may hold nulls, which are skipped; the current descriptions are
                    // added without a collection key.
                    RemoveDescriptions(replace.PreviousDescriptions.Where(d => d != null), replace.IsDisposing);
                    var current = replace.CurrentDescriptions.Where(d => d != null).ToList();
                    _renderDescriptions.AddRange(current);
                    _flaggedRenderDescriptions.TryAddRange(current);
                    break;

                case AddFlaggedRenderDescriptions addFlagged:
                    // Flags are only added here, never cleared; TryAdd files the description under
                    // its larger set of flags.
                    foreach (var description in addFlagged.Descriptions)
                    {
                        description.Flags |= addFlagged.Flags;
                        _flaggedRenderDescriptions.TryAdd(description);
                    }
                    break;

                case RemoveFlaggedRenderDescriptions removeFlagged:
                    // The description is taken out of the flagged lookup, its flags are cleared,
                    // and it is put back, so it is filed under its remaining flags only; e.g. one
                    // flagged A and B that loses B ends up filed under A alone.
                    foreach (var description in removeFlagged.Descriptions)
                    {
                        _flaggedRenderDescriptions.TryRemove(description);
                        description.Flags &= ~removeFlagged.Flags;
                        _flaggedRenderDescriptions.TryAdd(description);
                    }
                    break;

                case ShelveRenderDescriptions shelve:
                    // Any earlier shelf is put back first, so a second shelve acts on the full
                    // set; then every description not in the given list is moved aside. E.g. with
                    // A, B and C drawn and B given, A and C are shelved and only B is drawn.
                    UnshelveDescriptions();
                    _shelvedRenderDescriptions = _renderDescriptions.Where(d => !shelve.Descriptions.Contains(d)).ToList();
                    _renderDescriptions.RemoveAll(d => _shelvedRenderDescriptions.Contains(d));
                    break;

                case UnshelveRenderDescriptions _:
                    UnshelveDescriptions();
                    break;

                case AddRenderingGroups addGroups:
                    // A group already in the list isn't added a second time.
                    foreach (var group in addGroups.Groups.Where(g => !_renderingGroups.Contains(g)))
                    {
                        _renderingGroups.Add(group);
                    }
                    break;

                case RemoveRenderingGroups removeGroups:
                    _renderingGroups.RemoveAll(g => removeGroups.Groups.Contains(g));
                    break;

                case RequestBrushes requestBrushes:
                    // The handler runs on the render thread; cloned brushes are made new for the
                    // receiver, otherwise the canvas's own brushes are passed.
                    BrushesRequested?.Invoke(this, requestBrushes.IsCloningBrushes ? GetClonedBrushes() : GetBrushes());
                    break;

                case AddBitmapImage addBitmapImage:
                    // The WPF image is turned into a WIC bitmap here; AddBitmapImage froze it so
                    // that this thread can read it.
                    _bitmaps.AddWicBitmapSource(addBitmapImage.Name, addBitmapImage.Image.ToWicBitmap());
                    break;

                case ClearBitmapImages _:
                    _bitmaps.ClearWicBitmapSources();
                    break;

                case BeginBitmapRendering begin:
                    // The bitmaps are made at once on the current target; false sends them to the
                    // provider's callback rather than to the update event.
                    _bitmapRenderingConfiguration = begin.Configuration;
                    GenerateBitmapDescriptions(false);
                    if (Statistics != null)
                    {
                        Statistics.IsInBitmapRenderingMode = true;
                    }
                    break;

                case EndBitmapRendering _:
                    // Clearing the configuration stops later binds from remaking bitmaps, and
                    // disposing drops the bitmap descriptions drawn over the scene.
                    _bitmapRenderingConfiguration = null;
                    _bitmapDescriptions.Dispose();
                    if (Statistics != null)
                    {
                        Statistics.IsInBitmapRenderingMode = false;
                    }
                    break;

                case TransformDescriptions transform:
                    // The bitmap is drawn now, kept to be drawn over the scene, and the callback
                    // gets it on the UI thread.
                    var transformed = CreateBitmapDescription(transform.Descriptions, transform.Rows, transform.Columns);
                    GenerateBitmap(transformed);
                    _bitmapDescriptions.Add(transformed);
                    Dispatcher.BeginInvoke(new Action(() => transform.CompletionCallback(transformed)));
                    break;

                case RebuildGrid rebuildGrid:
                    // The rebuild carries the size and token from when it was queued; before
                    // Initialize there is no grid builder and the rebuild is skipped.
                    _gridBuilder?.Build(rebuildGrid.Properties, rebuildGrid.RenderSize, Viewer.View, rebuildGrid.CancellationToken);
                    break;

                case HoldOpenRenderingValve holdOpen:
                    _valve.HoldOpen = holdOpen.HoldOpen;
                    break;

                case ShutoffRenderingValve shutoff:
                    _valve.Shutoff = shutoff.Shutoff;
                    break;

                case OpenRenderingValve _:
                    _valve.Open();
                    break;

                case BreakQueueForRender _:
                    // Draws now, between the actions before and after this one, unless no target
                    // is bound or drawing is shut off; the valve is left as it is, so a pending
                    // frame request still draws after the batch.
                    if (RenderTarget != null && !_valve.Shutoff)
                    {
                        RenderFrameSafely();
                    }
                    break;

                case DispatchAction dispatch:
                    // Queued to the UI thread without waiting, in queue order relative to the
                    // other render-thread actions.
                    Dispatcher.BeginInvoke(dispatch.Action);
                    break;
            }
        }

        private void RaiseRequest(Action raise)
        {
            // The finally resets the flag even when the handler throws; the exception then goes on
            // to ProcessAction, which forwards it.
            IsRequestingChanges = true;

            try
            {
                raise();
            }
            finally
            {
                IsRequestingChanges = false;
            }
        }

        private void BindRenderTarget(BindTarget bindTarget)
        {
            // A zero or negative size binds nothing and the earlier target, if there is one,
            // stays.
            if (bindTarget.Size.Width <= 0 || bindTarget.Size.Height <= 0)
            {
                return;
            }

            Statistics?.TargetBinding.Start();
            _renderer.InitializeRenderTarget(bindTarget);

            // Made once, on the first successful bind, and appended to the brush list; if the list
            // was empty until then, black gets index 0 and white index 1.
            if (_constantBrushes == null)
            {
                lock (_brushLock)
                {
                    _constantBrushes = new ConstantBrushes(RenderTarget, new SolidColorBrush(RenderTarget, Color4.Black));
                    AddConstantBrushes();
                }
            }

            // The grid is built again for the new size on every bind.
            _gridBuilder?.Build(_gridProperties, _renderSize, Viewer.View, _cancellation.Token);

            // While bitmap rendering is on, its bitmaps are made again at the new size and handed
            // on as an update.
            if (_bitmapRenderingConfiguration != null)
            {
                GenerateBitmapDescriptions(true);
            }

            Statistics?.TargetBinding.Stop();
        }

        private void RemoveDescriptions(RemoveRenderDescriptions remove)
        {
            // Removing all empties the flagged lookup, the descriptions and their collections; the
            // list is copied first so the descriptions can still be disposed once the stores are
            // empty.
            if (remove.IsRemovingAll)
            {
                var all = _renderDescriptions.ToList();
                _flaggedRenderDescriptions.Clear();
                _renderDescriptions.Clear();
                _renderDescriptions.ClearCollections(remove.IsDisposing);

                if (remove.IsDisposing)
                {
                    all.ForEach(d => d.Dispose());
                }

                return;
            }

            if (remove.CollectionKey != null)
            {
                // The collection is fetched before it is removed so its members can still be taken
                // out of the flagged lookup and disposed.
                var collection = _renderDescriptions.GetCollection(remove.CollectionKey);
                _renderDescriptions.RemoveCollection(remove.CollectionKey);
                _flaggedRenderDescriptions.TryRemoveRange(collection);

                if (remove.IsDisposing)
                {
                    foreach (var description in collection)
                    {
                        description.Dispose();
                    }
                }

                return;
            }

            RemoveDescriptions(remove.Descriptions, remove.IsDisposing);
        }

        private void RemoveDescriptions(IEnumerable<RenderDescription> descriptions, bool isDisposing)
        {
            // Each description leaves the drawn set, the flagged lookup and the shelf, so a
            // shelved description removed now doesn't come back when the shelf is put back.
            foreach (var description in descriptions.ToList())
            {
                _renderDescriptions.Remove(description);
                _flaggedRenderDescriptions.TryRemove(description);
                _shelvedRenderDescriptions?.Remove(description);

                if (isDisposing)
                {
                    description.Dispose();
                }
            }
        }

        private void UnshelveDescriptions()
        {
            if (_shelvedRenderDescriptions == null)
            {
                return;
            }

            // The shelved descriptions return to the drawn set and the shelf is emptied; a second
            // call does nothing.
            _renderDescriptions.AddRange(_shelvedRenderDescriptions);
            _shelvedRenderDescriptions = null;
        }

        private void CleanupRenderThread()
        {
            // Cancelling first lets grid builds and requests that hold this token see that the
            // canvas is stopping.
            _cancellation.Cancel();

            _bitmapDescriptions.Dispose();
            _bitmapRenderingConfiguration = null;
            _gridBuilder?.Dispose();
            // Shelved descriptions are put back first so they go to DisposeUnsafe with the rest.
            UnshelveDescriptions();
            _renderDescriptions.DisposeUnsafe();
            _flaggedRenderDescriptions.Clear();
            _renderingGroups.Clear();
            _bitmaps.Dispose();

            // Under the brush lock, since callers may still be adding brushes; owned brushes are
            // disposed and every list is emptied, while brushes not owned are only dropped from
            // the list.
            lock (_brushLock)
            {
                DisposeOwnedBrushes();
                _constantBrushes?.Dispose();
                _constantBrushes = null;
            }

            // The renderer's system resources are released here and its remaining cleanup is sent
            // to the UI thread, on which StartRenderThread made it; the local copy keeps that
            // instance for the later call.
            var renderer = _renderer;
            renderer?.CleanupSystem();
            Dispatcher.BeginInvoke(new Action(() => renderer?.Cleanup()));
        }

        #endregion

        #region Frames

        private void RenderFrameSafely()
        {
            // A failing frame is reported on the UI thread and the loop keeps running; the next
            // frame request draws again.
            try
            {
                RenderFrame();
            }
            catch (Exception e)
            {
                ForwardException(e);
            }
        }

        private Color4 GetClearColor()
        {
            lock (_brushLock)
            {
                // Only a live solid brush at the background index gives a colour; the default -1,
                // an index past the list, a gradient brush or a disposed one all clear to white.
                if (BackgroundBrushIndex >= 0 && BackgroundBrushIndex < _brushes.Count &&
                    _brushes[BackgroundBrushIndex] is SolidColorBrush brush && !brush.IsDisposed)
                {
                    return brush.Color;
                }
            }

            return Color4.White;
        }

        /// <summary>
        /// Draws the visible descriptions in z-order (the grid among them), then the bitmaps of
        /// bitmap rendering, and hands the frame to the renderer.
        /// </summary>
        private void RenderFrame()
        {
            var renderTarget = RenderTarget;
            var statistics = Statistics;

            statistics?.FramePass.Start();

            // The panning translation is pushed onto view; fixedParameters are built from
            // fixedView for the descriptions flagged IgnoreTranslatingWhenPanning.
            var fixedView = Viewer.View;
            var view = fixedView;

            // While panning, the pan offset moves everything but what ignores translation.
            if (!Viewer.PanningTransform.IsIdentity)
            {
                view.PushPanningTranslation(Viewer.PanningTransform);
            }

            List<Brush> brushes;

            lock (_brushLock)
            {
                // The list is copied under the lock so callers can add brushes while the frame
                // draws; a brush added now is used from the next frame.
                brushes = _brushes.ToList();
            }

            var parameters = new RenderElementParameters(renderTarget, _bitmaps, brushes, _scalableBrushes, _constantBrushes, view, AlternateElementMode.Enabled, false);
            var fixedParameters = new RenderElementParameters(renderTarget, _bitmaps, brushes, _scalableBrushes, _constantBrushes, fixedView, AlternateElementMode.Enabled, false);

            // The grid's descriptions are merged into the z-order with the rest, so the grid is
            // layered like any other description.
            var descriptions = _renderDescriptions.GetZOrdered(_gridBuilder?.AllRenderDescriptions.ToList());

            renderTarget.BeginDraw();
            // The clear is done with the identity transform; the transform is reset again after
            // drawing, since each element leaves its own transform on the target.
            renderTarget.Transform = Matrix3x2.Identity;
            renderTarget.Clear(GetClearColor());

            foreach (var description in descriptions)
            {
                if (!description.IsVisible || description.IsDisposed)
                {
                    continue;
                }

                // A description in a group that isn't enabled is skipped.
                if (description.RenderingGroup != null && !_renderingGroups.Contains(description.RenderingGroup))
                {
                    continue;
                }

                RenderElement(description.Flags.HasFlag(RenderDescriptionFlags.IgnoreTranslatingWhenPanning) ? fixedParameters : parameters, description);
            }

            // Bitmap descriptions are drawn after all render descriptions, so they lie on top of
            // the scene.
            foreach (var bitmapDescription in _bitmapDescriptions.Where(d => d.IsVisible && !d.IsDisposed))
            {
                DrawBitmapDescription(renderTarget, bitmapDescription);
            }

            renderTarget.Transform = Matrix3x2.Identity;
            renderTarget.EndDraw();

            // The finished frame is handed to the renderer to show in the WPF image.
            _renderer.CommitRendering();

            if (statistics == null)
            {
                return;
            }

            statistics.FramePass.Stop();
            // The counts cover every z-ordered description, grid included, drawn or culled; the
            // bitmap count adds the bitmap descriptions.
            statistics.NumberOfRenderDescriptions = descriptions.Count;
            statistics.NumberOfGeometries = descriptions.Count(d => d.Element is GeometryElement);
            statistics.NumberOfEllipses = descriptions.Count(d => d.Element is EllipseElement);
            statistics.NumberOfRectangles = descriptions.Count(d => d.Element is RectangleElement);
            statistics.NumberOfBitmaps = descriptions.Count(d => d.Element is BitmapElement) + _bitmapDescriptions.Count;
            statistics.NumberOfBrushes = brushes.Count;
            statistics.CurrentViewScaleFactor = view.ScaleFactor;
        }

        /// <summary>
        /// The description's transform is in view units (DIPs), the bitmap in pixels.
        /// </summary>
        private void DrawBitmapDescription(RenderTarget renderTarget, BitmapDescription description)
        {
            var dpiScale = DpiScale;
            // The transform is moved into pixel space: divide by the DPI scale, apply the
            // description's transform, multiply back. E.g. at 150% a translation of 10 DIPs in the
            // transform moves the bitmap 15 pixels, while its scaling parts stay as they are.
            var toPixels = Matrix3x2.Scaling((float)(1 / dpiScale.DpiScaleX), (float)(1 / dpiScale.DpiScaleY)) *
                           description.Transform *
                           Matrix3x2.Scaling((float)dpiScale.DpiScaleX, (float)dpiScale.DpiScaleY);

            renderTarget.AntialiasMode = description.AntialiasMode;

            // The whole bitmap, if there is a live one, draws first; grid cells then draw at their
            // own offsets on top of the pixel-space transform, skipping disposed cells.
            if (description.Bitmap != null && !description.Bitmap.IsDisposed)
            {
                renderTarget.Transform = toPixels;
                renderTarget.DrawBitmap(description.Bitmap, description.Opacity, description.InterpolationMode);
            }

            if (description.BitmapGrid == null)
            {
                return;
            }

            foreach (var cell in description.BitmapGrid.Cells.Where(c => !c.Bitmap.IsDisposed))
            {
                renderTarget.Transform = cell.Transform * toPixels;
                renderTarget.DrawBitmap(cell.Bitmap, description.Opacity, description.InterpolationMode);
            }
        }

        private static BitmapDescription CreateBitmapDescription(IEnumerable<RenderDescription> descriptions, int rows, int columns)
        {
            // A grid is used only when both rows and columns exceed 1; e.g. 3 by 1 makes a
            // description with no grid.
            return rows > 1 && columns > 1
                ? new BitmapDescription(descriptions, rows, columns)
                : new BitmapDescription(descriptions);
        }

        /// <summary>
        /// Draws the description's render descriptions into a bitmap as they appear in the current
        /// view. A grid of rows by columns views covers the view and the views around it, so the
        /// bitmap can be moved by up to a view in each direction.
        /// </summary>
        private void GenerateBitmap(BitmapDescription description)
        {
            var renderTarget = RenderTarget;

            // Without a target or with a zero size nothing is drawn and the description keeps no
            // bitmap grid.
            if (renderTarget == null || _renderSize.Width <= 0 || _renderSize.Height <= 0)
            {
                return;
            }

            // Integer division picks the middle cell: for a 3 by 3 grid the offset is one render
            // size on each axis, so the current view falls in the centre cell with a view's width
            // of room on every side; a single cell has no offset.
            var rows = description.IsBuildingBitmapGrid ? description.BitmapGridRows : 1;
            var columns = description.IsBuildingBitmapGrid ? description.BitmapGridColumns : 1;
            var offset = new Vector2(_renderSize.Width * (columns / 2), _renderSize.Height * (rows / 2));

            var baseView = Viewer.View;
            // A view like the current one but shifted by that offset, so what is visible now lands
            // in the middle cell of the larger target.
            var view = new View(baseView.Transform * Matrix3x2.Translation(offset), baseView.DpiScale,
                baseView.StrokeWidth * baseView.ScaleFactor, baseView.IsViewCulling);

            List<Brush> brushes;

            lock (_brushLock)
            {
                brushes = _brushes.ToList();
            }

            // A target made compatible with the main one and sized to cover every cell; e.g. 3 by
            // 3 cells of 800 by 600 give 2400 by 1800.
            using (var bitmapTarget = new BitmapRenderTarget(renderTarget, CompatibleRenderTargetOptions.None,
                       new Size2F(_renderSize.Width * columns, _renderSize.Height * rows)))
            {
                var parameters = new RenderElementParameters(bitmapTarget, _bitmaps, brushes, _scalableBrushes, _constantBrushes, view, AlternateElementMode.Enabled, false);

                bitmapTarget.BeginDraw();
                // Cleared to transparent, so only the drawn descriptions cover what lies beneath
                // the bitmap.
                bitmapTarget.Clear(new Color4(0, 0, 0, 0));

                // Sorted by ZOrder alone, since these descriptions are drawn apart from the
                // canvas's own set; visibility and group filters apply as in a frame.
                foreach (var renderDescription in description.RenderDescriptions.OrderBy(d => d.ZOrder))
                {
                    if (!renderDescription.IsVisible || renderDescription.IsDisposed)
                    {
                        continue;
                    }

                    if (renderDescription.RenderingGroup != null && !_renderingGroups.Contains(renderDescription.RenderingGroup))
                    {
                        continue;
                    }

                    RenderElement(parameters, renderDescription);
                }

                bitmapTarget.Transform = Matrix3x2.Identity;
                bitmapTarget.EndDraw();

                // The temporary target's bitmap goes with that target, so a copy made for the main
                // target is kept; its one cell is moved back by the offset to put the middle cell
                // where the view is.
                using (var bitmap = bitmapTarget.Bitmap)
                {
                    var copy = bitmap.Clone(renderTarget);
                    description.BitmapGrid = new BitmapGrid(new[] { new BitmapCell(copy, Matrix3x2.Translation(-offset)) }, rows, columns);
                }
            }
        }

        /// <summary>
        /// Makes the bitmaps that the bitmap rendering configuration asks for. The first time the
        /// provider's callback gets them; after a resize they are handed on through
        /// <see cref="BitmapDescriptionReferencesUpdated"/>.
        /// </summary>
        private void GenerateBitmapDescriptions(bool isUpdate)
        {
            var configuration = _bitmapRenderingConfiguration;
            // The earlier bitmap descriptions are disposed first, so a regeneration replaces them.
            _bitmapDescriptions.Dispose();

            var descriptions = new List<BitmapDescription>();
            // The descriptions flagged ExcludeInBitmapGeneration are handed to the provider, which
            // fills the list and may return a callback and its argument.
            configuration.DescriptionProvider.GetBitmapDescriptions(configuration.Option, configuration.GridConfiguration,
                _flaggedRenderDescriptions[RenderDescriptionFlags.ExcludeInBitmapGeneration].ToList(), descriptions,
                out var callback, out var parameter);

            foreach (var description in descriptions)
            {
                GenerateBitmap(description);
                _bitmapDescriptions.Add(description);
            }

            // After a resize the new descriptions go out through the update event; on the first
            // generation the provider's callback gets its parameter instead. Both run on the UI
            // thread.
            if (isUpdate)
            {
                var updated = descriptions.AsReadOnly();
                Dispatcher.BeginInvoke(new Action(() => BitmapDescriptionReferencesUpdated?.Invoke(this, updated)));
            }
            else if (callback != null)
            {
                Dispatcher.BeginInvoke(new Action(() => callback.DynamicInvoke(parameter)));
            }
        }

        #endregion

        #region Brushes

        private void AddConstantBrushes()
        {
            // Black then white are appended, so their indices depend on how many brushes came
            // before.
            _brushes.Add(_constantBrushes.BlackBrush);
            _brushes.Add(_constantBrushes.WhiteBrush);
        }

        private void DisposeOwnedBrushes()
        {
            // Owned brushes are disposed; then all three stores are emptied, so brush indices
            // start at 0 again.
            foreach (var brush in _ownedBrushes)
            {
                brush.Dispose();
            }

            _ownedBrushes.Clear();
            _brushes.Clear();
            _scalableBrushes.Clear();
        }

        /// <summary>
        /// Returns the index the brush is drawn by. A brush added with disposeOnCleanUp belongs to
        /// the canvas from then on.
        /// </summary>
        public int AddBrush(Brush brush, bool disposeOnCleanUp = false)
        {
            if (brush == null)
            {
                throw new ArgumentNullException(nameof(brush));
            }

            lock (_brushLock)
            {
                // The index is the count before adding: e.g. the third brush gets 2. The same
                // brush added twice gets two indices.
                _brushes.Add(brush);

                if (disposeOnCleanUp)
                {
                    _ownedBrushes.Add(brush);
                }

                return _brushes.Count - 1;
            }
        }

        public int AddBrush(System.Windows.Media.Color color)
        {
            // The brush is made on the current render target and belongs to the canvas.
            return AddBrush(color.ToSolidColorBrush(RenderTarget), true);
        }

        /// <summary>
        /// Only solid WPF brushes have a Direct2D counterpart here; the brush opacity is folded into
        /// the colour.
        /// </summary>
        public int AddBrush(System.Windows.Media.Brush brush)
        {
            // A null brush fails this check as well.
            if (!(brush is System.Windows.Media.SolidColorBrush solidBrush))
            {
                throw new ArgumentException($"Only solid colour brushes can be added, not {brush?.GetType().Name}.", nameof(brush));
            }

            var color = solidBrush.Color;
            // The WPF brush opacity is folded into the alpha: alpha 200 at opacity 0.5 becomes
            // 100.
            color.A = (byte)(color.A * solidBrush.Opacity);
            return AddBrush(color);
        }

        /// <summary>
        /// The index of a solid brush of that colour, or -1.
        /// </summary>
        public int FindMatchingBrush(System.Windows.Media.Color color)
        {
            var color4 = color.ToColor4();

            lock (_brushLock)
            {
                // The first match wins; brushes that are not solid, or are disposed, never match.
                return _brushes.FindIndex(b => b is SolidColorBrush solid && !solid.IsDisposed && solid.Color == color4);
            }
        }

        /// <summary>
        /// Removes every brush (disposing those the canvas owns) but the constant black and white.
        /// </summary>
        public void ClearBrushes()
        {
            lock (_brushLock)
            {
                DisposeOwnedBrushes();

                // After the clear the constant black and white, once made, are appended again;
                // with an empty list they get indices 0 and 1.
                if (_constantBrushes != null)
                {
                    AddConstantBrushes();
                }
            }
        }

        /// <summary>
        /// Asks for <see cref="BrushesRequested"/>; cloned brushes are made on a software target
        /// and belong to the receiver, for drawing off screen.
        /// </summary>
        public void RequestBrushes(bool isCloningBrushes)
        {
            Enqueue(new RequestBrushes(isCloningBrushes));
        }

        private BrushesRequestedEventArgs GetBrushes()
        {
            lock (_brushLock)
            {
                // The canvas's own brushes are passed as they are; the last argument marks them as
                // not cloned.
                return new BrushesRequestedEventArgs(_brushes, _scalableBrushes, _constantBrushes, false);
            }
        }

        private BrushesRequestedEventArgs GetClonedBrushes()
        {
            var pixelTarget = ImageRenderer.PixelTarget;

            // A one-pixel WIC bitmap gives a software render target at 96 DPI on which the clones
            // are made, so they don't depend on the canvas's device.
            using (var wicBitmap = new SharpDX.WIC.Bitmap(ResourceManager.ImagingFactory, 1, 1, pixelTarget.BitmapPixelFormat, SharpDX.WIC.BitmapCreateCacheOption.CacheOnLoad))
            using (var target = new WicRenderTarget(ResourceManager.Direct2DFactory, wicBitmap,
                       new RenderTargetProperties(RenderTargetType.Default, new SharpDX.Direct2D1.PixelFormat(pixelTarget.RenderPixelFormat, pixelTarget.AlphaMode), 96, 96, RenderTargetUsage.None, FeatureLevel.Level_DEFAULT)))
            {
                lock (_brushLock)
                {
                    // The clones keep the positions of their originals, so every index stays
                    // valid, and scalable properties carry over by position.
                    var clones = _brushes.Select(b => CloneBrush(b, target)).ToList();
                    var scalableBrushes = new ScalableBrushes();

                    for (var i = 0; i < _brushes.Count; i++)
                    {
                        if (_scalableBrushes.TryGetValue(_brushes[i], out var properties))
                        {
                            scalableBrushes.Add(clones[i], properties);
                        }
                    }

                    ConstantBrushes constantBrushes = null;

                    if (_constantBrushes != null)
                    {
                        // The constant brushes are rebuilt on the clone target around the cloned
                        // black brush, and the cloned white at its index is replaced by the white
                        // that ConstantBrushes holds, so the list and the set share the same
                        // brushes.
                        var blackIndex = _brushes.IndexOf(_constantBrushes.BlackBrush);
                        var whiteIndex = _brushes.IndexOf(_constantBrushes.WhiteBrush);
                        constantBrushes = new ConstantBrushes(target, clones[blackIndex]);
                        clones[whiteIndex].Dispose();
                        clones[whiteIndex] = constantBrushes.WhiteBrush;
                    }

                    return new BrushesRequestedEventArgs(clones, scalableBrushes, constantBrushes, true);
                }
            }
        }

        private static Brush CloneBrush(Brush brush, RenderTarget target)
        {
            switch (brush)
            {
                case SolidColorBrush solid:
                    // A new brush on the target with the same colour, opacity and transform.
                    return new SolidColorBrush(target, solid.Color, new BrushProperties { Opacity = solid.Opacity, Transform = solid.Transform });
                case SharpDX.Direct2D1.LinearGradientBrush linear:
                    // The gradient stops are read out and a new stop collection is built on the
                    // target, since Direct2D resources are tied to the target that made them.
                    var source = linear.GradientStopCollection;
                    var stops = new SharpDX.Direct2D1.GradientStop[source.GradientStopCount];
                    source.GetGradientStops(stops, stops.Length);
                    var collection = new SharpDX.Direct2D1.GradientStopCollection(target, stops, source.ColorInterpolationGamma, source.ExtendMode);
                    return new SharpDX.Direct2D1.LinearGradientBrush(target,
                        new LinearGradientBrushProperties { StartPoint = linear.StartPoint, EndPoint = linear.EndPoint },
                        new BrushProperties { Opacity = linear.Opacity, Transform = linear.Transform },
                        collection);
                default:
                    // Any other brush kind, such as a bitmap or radial gradient brush, makes
                    // cloning throw.
                    throw new NotSupportedException($"Brushes of type {brush.GetType().Name} can't be cloned.");
            }
        }

        #endregion

        #region Render descriptions

        public void AddRenderDescription(RenderDescription description)
        {
            // Delegates to the params overload, which adds with no flags and no collection key.
            AddRenderDescriptions(description);
        }

        public void AddRenderDescriptions(params RenderDescription[] descriptions)
        {
            Enqueue(new AddRenderDescriptions(descriptions));
        }

        /// <summary>
        /// Descriptions added with a collection key replace the earlier ones of that key and can
        /// be removed by it.
        /// </summary>
        public void AddRenderDescriptions(IEnumerable<RenderDescription> descriptions, RenderDescriptionFlags flags = RenderDescriptionFlags.None, object collectionKey = null)
        {
            Enqueue(new AddRenderDescriptions(descriptions, flags, collectionKey));
        }

        public void RemoveRenderDescription(RenderDescription description, bool isDisposing = false)
        {
            // Removes one description, disposing it when asked.
            Enqueue(new RemoveRenderDescriptions(isDisposing, description));
        }

        public void RemoveRenderDescriptions(IEnumerable<RenderDescription> descriptions, bool isDisposing = false)
        {
            Enqueue(new RemoveRenderDescriptions(descriptions, isDisposing));
        }

        public void RemoveRenderDescriptions(object collectionKey, bool isDisposing = false)
        {
            // Removes the whole collection filed under the key.
            Enqueue(new RemoveRenderDescriptions(collectionKey, isDisposing));
        }

        /// <summary>
        /// Removes every description.
        /// </summary>
        public void RemoveRenderDescriptions(bool isDisposing = false)
        {
            Enqueue(new RemoveRenderDescriptions(isDisposing));
        }

        public void ReplaceRenderDescription(RenderDescription previousDescription, RenderDescription currentDescription, bool isDisposing = false)
        {
            // Wraps each description in a one-item array and replaces them like lists.
            ReplaceRenderDescriptions(new[] { previousDescription }, new[] { currentDescription }, isDisposing);
        }

        public void ReplaceRenderDescriptions(IEnumerable<RenderDescription> previousDescriptions, IEnumerable<RenderDescription> currentDescriptions, bool isDisposing = false)
        {
            Enqueue(new ReplaceRenderDescriptions(previousDescriptions, currentDescriptions, isDisposing));
        }

        public void AddFlaggedRenderDescriptions(IEnumerable<RenderDescription> descriptions, RenderDescriptionFlags flags)
        {
            // Adds the flags to each description and files it under them.
            Enqueue(new AddFlaggedRenderDescriptions(descriptions, flags));
        }

        public void RemoveFlaggedRenderDescriptions(IEnumerable<RenderDescription> descriptions, RenderDescriptionFlags flags)
        {
            // Clears the flags from each description and files it under the flags it keeps.
            Enqueue(new RemoveFlaggedRenderDescriptions(descriptions, flags));
        }

        /// <summary>
        /// Puts every description but the given ones aside until
        /// <see cref="UnshelveRenderDescriptions"/>.
        /// </summary>
        public void ShelveRenderDescriptions(IEnumerable<RenderDescription> descriptions)
        {
            Enqueue(new ShelveRenderDescriptions(descriptions));
        }

        public void UnshelveRenderDescriptions()
        {
            // Puts the shelved descriptions back; with nothing shelved the queued action does
            // nothing.
            Enqueue(new UnshelveRenderDescriptions());
        }

        public void AddRenderingGroup(object group)
        {
            // Wraps the group in an array for the params overload.
            AddRenderingGroups(group);
        }

        /// <summary>
        /// Descriptions that belong to a rendering group are only drawn while their group is added.
        /// </summary>
        public void AddRenderingGroups(params object[] groups)
        {
            // The cast selects the IEnumerable overload; without it this call would bind to this
            // params method again.
            AddRenderingGroups((IEnumerable<object>)groups);
        }

        public void AddRenderingGroups(IEnumerable<object> groups)
        {
            Enqueue(new AddRenderingGroups(groups));
        }

        public void RemoveRenderingGroup(object group)
        {
            RemoveRenderingGroups(group);
        }

        public void RemoveRenderingGroups(params object[] groups)
        {
            // The cast selects the IEnumerable overload rather than this method.
            RemoveRenderingGroups((IEnumerable<object>)groups);
        }

        public void RemoveRenderingGroups(IEnumerable<object> groups)
        {
            Enqueue(new RemoveRenderingGroups(groups));
        }

        /// <summary>
        /// Registers an image under a name for bitmap elements that refer to it.
        /// </summary>
        public void AddBitmapImage(string name, BitmapImage image)
        {
            // Freezing lets the render thread read an image that was made on another thread.
            if (image != null && !image.IsFrozen && image.CanFreeze)
            {
                image.Freeze();
            }

            Enqueue(new AddBitmapImage(name, image));
        }

        public Size2 GetBitmapImageSize(string name)
        {
            // Read directly rather than queued, so it sees only images the render thread has
            // already added.
            return _bitmaps.GetWicBitmapSourceSize(name);
        }

        public void ClearBitmapImages()
        {
            Enqueue(new ClearBitmapImages());
        }

        #endregion

        #region Requests

        /// <summary>
        /// Raises <see cref="ChangesRequested"/> on the render thread once for each parameter.
        /// </summary>
        public void RequestChanges(params object[] parameters)
        {
            // One action per parameter, each with the current token, then a single frame after all
            // of them.
            foreach (var parameter in parameters)
            {
                Enqueue(new ChangesRequested(parameter, _cancellation.Token));
            }

            Render();
        }

        /// <summary>
        /// Raises <see cref="InitialRequested"/> again, for a complete rebuild.
        /// </summary>
        public void RequestInitial(object parameter = null)
        {
            // Queued with the current token and followed by a frame request.
            Enqueue(new InitialRequestedEvent(parameter, _cancellation.Token));
            Render();
        }

        /// <summary>
        /// Asks for one frame once the queued actions are done.
        /// </summary>
        public void Render()
        {
            // Several calls before the thread wakes still give one frame.
            Enqueue(new OpenRenderingValve());
        }

        /// <summary>
        /// Draws a frame at this point of the queue instead of after it.
        /// </summary>
        public void BreakQueueForRender()
        {
            // Useful when later queued actions take long and the changes so far should show first.
            Enqueue(new BreakQueueForRender());
        }

        /// <summary>
        /// Keeps frames coming (up to 60 a second) while a continuous state such as a drag lasts.
        /// </summary>
        public void EnableContinuousRendering(bool enable = true)
        {
            // Passing false lets the valve close again after the next frame.
            Enqueue(new HoldOpenRenderingValve(enable));
        }

        /// <summary>
        /// Stops drawing (dropping pending frame requests) until called with false.
        /// </summary>
        public void ShutoffRendering(bool shutoff = true)
        {
            // Turning drawing back on also asks for a frame, so changes made meanwhile show.
            Enqueue(new ShutoffRenderingValve(shutoff));

            if (!shutoff)
            {
                Render();
            }
        }

        /// <summary>
        /// Runs the action on the UI thread once the actions queued before it are done.
        /// </summary>
        public void QueueDispatch(Action action)
        {
            // Unlike the Dispatch methods it waits its turn in the render queue before going to
            // the UI thread.
            Enqueue(new DispatchAction(action));
        }

        public void Dispatch(Action action)
        {
            // Blocks the caller until the UI thread has run the action; DispatchAsync returns at
            // once.
            Dispatcher.Invoke(action);
        }

        public void Dispatch<T>(Action<T> action, T argument)
        {
            Dispatcher.Invoke(() => action(argument));
        }

        public void DispatchAsync(Action action)
        {
            Dispatcher.BeginInvoke(action);
        }

        #endregion

        #region Bitmap rendering

        /// <summary>
        /// With <see cref="GenerateBitmapOption.BackgroundAndForeground"/> the given descriptions
        /// are drawn into a bitmap description that is handed to the callback (on the UI thread);
        /// moving it by its transform shows them moved until <see cref="EndBitmapRendering"/>.
        /// </summary>
        public void BeginBitmapRendering(GenerateBitmapOption generateBitmapOption = GenerateBitmapOption.BackgroundOnly,
            IEnumerable<RenderDescription> renderData = null, BitmapGridConfiguration bitmapGridConfiguration = null,
            Action<BitmapDescription> callback = null)
        {
            // Without data and callback the provider is made with its default constructor.
            var provider = renderData == null && callback == null
                ? new BitmapDescriptionProvider()
                : new BitmapDescriptionProvider(renderData, callback);

            // Without a grid configuration the default one is used; a frame is asked for so the
            // bitmaps show.
            Enqueue(new BeginBitmapRendering(new BitmapRenderingConfiguration(generateBitmapOption, provider,
                bitmapGridConfiguration ?? BitmapGridConfiguration.Default)));
            Render();
        }

        /// <summary>
        /// As above, with one bitmap description per key: each key's descriptions are drawn into
        /// their own bitmap description and the callback gets them by key (on the UI thread).
        /// </summary>
        public void BeginBitmapRendering(GenerateBitmapOption generateBitmapOption,
            IDictionary<object, List<RenderDescription>> renderData, BitmapGridConfiguration bitmapGridConfiguration,
            Action<IDictionary<object, BitmapDescription>> callback)
        {
            // Without a grid configuration the default one is used.
            Enqueue(new BeginBitmapRendering(new BitmapRenderingConfiguration(generateBitmapOption,
                new BitmapDescriptionProvider(renderData, callback), bitmapGridConfiguration ?? BitmapGridConfiguration.Default)));
            Render();
        }

        public void EndBitmapRendering()
        {
            // The view at the time of the call goes along with the end action, followed by a frame
            // request.
            Enqueue(new EndBitmapRendering(Viewer.View));
            Render();
        }

        /// <summary>
        /// Draws the descriptions into a bitmap description shown on top of the canvas until
        /// <see cref="EndBitmapRendering"/>; the callback gets it on the UI thread.
        /// </summary>
        public void TransformDescriptions(IEnumerable<RenderDescription> descriptions, int rows, int columns, bool isBuildingBackgroundGrid, Action<BitmapDescription> completionCallback)
        {
            // The bitmap is drawn on the render thread in queue order, then a frame is asked for.
            Enqueue(new TransformDescriptions(descriptions, rows, columns, isBuildingBackgroundGrid, completionCallback));
            Render();
        }

        #endregion

        #region View

        public Point GetCanvasPoint(Point point)
        {
            // A point in view units mapped into canvas coordinates through the current view.
            var canvasPoint = Viewer.GetCanvasPoint(new Vector2((float)point.X, (float)point.Y));
            return new Point(canvasPoint.X, canvasPoint.Y);
        }

        /// <summary>
        /// Brings <see cref="Bounds"/> into view.
        /// </summary>
        public void ZoomAll()
        {
            // Both fits use the current pixel size; ViewerReset is raised on the calling thread
            // once the view is set.
            if (ZoomOrientation == ZoomOrientation.FitToHeight)
            {
                Viewer.FitToHeight(_renderSize, Bounds);
            }
            else
            {
                Viewer.ZoomTo(_renderSize, Bounds);
            }

            ViewerReset?.Invoke(this, EventArgs.Empty);
        }

        public void ZoomTo(RectangleF bounds)
        {
            // Unlike ZoomAll, this raises no ViewerReset.
            Viewer.ZoomTo(_renderSize, bounds);
        }

        /// <summary>
        /// Scales the view by the factor about a point in view units; zooming in stops at
        /// <see cref="MaximumZoomFactor"/>.
        /// </summary>
        public void Zoom(Vector2 point, float factor)
        {
            // The absolute value is compared, so a negative scale factor is limited by its size.
            var scale = Math.Abs(Viewer.ScaleFactor);

            // E.g. at scale 8 with factor 1.5 and a maximum of 10, 12 would pass the maximum, so
            // the factor becomes 1.25 and the zoom stops at 10; already at 10 the factor would be
            // 1 and nothing happens. Zooming out is never limited.
            if (factor > 1 && scale * factor > MaximumZoomFactor)
            {
                factor = MaximumZoomFactor / scale;

                if (factor <= 1)
                {
                    return;
                }
            }

            Viewer.Zoom(point, factor);
        }

        public void ZoomIn(Vector2 point)
        {
            Zoom(point, ZoomInFactor);
        }

        public void ZoomOut(Vector2 point)
        {
            Zoom(point, ZoomOutFactor);
        }

        /// <summary>
        /// True as a pan begins; false when it ends, which folds the pan into the view.
        /// </summary>
        public void Pan(bool isPanning)
        {
            if (!isPanning)
            {
                Viewer.EndPan();
            }
        }

        /// <summary>
        /// The displacement in view units from where the pan began.
        /// </summary>
        public void Pan(Vector2 displacement)
        {
            Viewer.Pan(displacement);
        }

        /// <summary>
        /// Moves the view at once by a displacement in pixels.
        /// </summary>
        public void PanImmediate(Vector2 displacement)
        {
            Viewer.PanImmediate(displacement);
        }

        /// <summary>
        /// Negative sizes count as 0, and the pixel size is rounded up so the target covers the
        /// whole element; e.g. 100.4 DIPs at 125% give 126 pixels.
        /// </summary>
        private Size2 GetRenderSize(double width, double height)
        {
            return new Size2(
                (int)Math.Ceiling(Math.Max(width, 0) * DpiScale.DpiScaleX),
                (int)Math.Ceiling(Math.Max(height, 0) * DpiScale.DpiScaleY));
        }

        private void RebuildGrid()
        {
            // Before the thread starts nothing is queued; StartRenderThread and the first bind
            // take care of the grid.
            if (_renderThread == null)
            {
                return;
            }

            // The size and token at request time go with the action.
            Enqueue(new RebuildGrid(_gridProperties, _renderSize, _cancellation.Token));
        }

        private void Viewer_ViewChanged(object sender, EventArgs e)
        {
            // A changed view moves the grid lines, so the grid is rebuilt before the frame.
            RebuildGrid();
            Render();
        }

        private void Viewer_PanningViewChanged(object sender, EventArgs e)
        {
            // Panning changes draw a frame without rebuilding the grid.
            Render();
        }

        private void Canvas_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The new size is bound on the render thread before the next frame; ViewerReset is
            // raised at once on the UI thread, which can be before the bind has happened.
            _renderSize = GetRenderSize(e.NewSize.Width, e.NewSize.Height);
            Enqueue(new BindTarget(_renderSize));
            Render();
            ViewerReset?.Invoke(this, EventArgs.Empty);
        }

        private void UpdateDpiScale()
        {
            // Reads the DPI of the monitor the element is on; GetRenderSize multiplies by it.
            DpiScale = VisualTreeHelper.GetDpi(this);
        }

        private void Canvas_Loaded(object sender, RoutedEventArgs e)
        {
            UpdateDpiScale();
        }

        protected override void OnDpiChanged(DpiScale oldDpi, DpiScale newDpi)
        {
            base.OnDpiChanged(oldDpi, newDpi);
            // The pixel size changes with the DPI even when the layout size doesn't, so a running
            // canvas binds its target again and asks for a frame.
            DpiScale = newDpi;

            if (_renderThread != null)
            {
                _renderSize = GetRenderSize(ActualWidth, ActualHeight);
                Enqueue(new BindTarget(_renderSize));
                Render();
            }

            DpiScaleChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The drawn image is made to fit whatever room the layout gives, so the image size never
        /// feeds back into the layout.
        /// </summary>
        protected override System.Windows.Size MeasureOverride(System.Windows.Size constraint)
        {
            return new System.Windows.Size(0, 0);
        }

        #endregion

        /// <summary>
        /// Ends the render thread after the actions queued before it.
        /// </summary>
        private sealed class StopRendering : PrecedingAction
        {
        }
    }
}
