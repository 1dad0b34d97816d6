/*
 * Renders a profile curve revolved about the Z axis in a WPF 3D viewport, and lets input actions
 * zoom and turn the view. Setting GorePoly, any of the four settings change events, or applying
 * the template each rebuilds the whole model in BuildModel. BuildModel splits the full turn into
 * GoreCount equal angles and builds a surface mesh and a wireframe mesh from them through the
 * shared AddQuad helper. The camera and the axes view share one rotation made from _heading and
 * _pitch, so Pan moves both together, while Zoom and ZoomAll change only the camera's width and
 * placement. Template parts are found in OnApplyTemplate; until then BuildModel and the zoom
 * methods do nothing.
 */
namespace Plugin.Revolver.Editor
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Media.Media3D;
    using Quaneren.Core;
    using Quaneren.Core.Geometry;
    using Quaneren.Presentation.Core.Editors;
    using Quaneren.Presentation.Core.Editors.States;
    using Quaneren.Presentation.Core.Rendering;
    using Geometry;
    using Presentation.Actions;
    using Settings;
    using Point = System.Windows.Point;

    /// <summary>
    /// 3D view of the profile revolved about the vertical (Z) axis: one band of surface per gore
    /// and a wireframe along the gore seams and the profile rings. Panning turns the view about
    /// the origin; the axes view turns with it.
    /// </summary>
    [TemplatePart(Name = RevolverEditorParts.View, Type = typeof(Border))]
    [TemplatePart(Name = RevolverEditorParts.Viewport, Type = typeof(Viewport3D))]
    [TemplatePart(Name = RevolverEditorParts.Camera, Type = typeof(OrthographicCamera))]
    [TemplatePart(Name = RevolverEditorParts.DirectionalLight, Type = typeof(DirectionalLight))]
    [TemplatePart(Name = RevolverEditorParts.Surfaces, Type = typeof(ModelVisual3D))]
    [TemplatePart(Name = RevolverEditorParts.Axes, Type = typeof(AxesView))]
    public class RevolverEditor : Control, IRenderingCanvas
    {
        /// <summary>
        /// No method of this class reads this value; Zoom takes its factor as an argument.
        /// </summary>
        public static readonly DependencyProperty ZoomFactorProperty =
            DependencyProperty.Register(nameof(ZoomFactor), typeof(double), typeof(RevolverEditor), new PropertyMetadata(1.25));

        /// <summary>
        /// Read by Zoom, which then uses the reciprocal of the factor it is given.
        /// </summary>
        public static readonly DependencyProperty InvertZoomDirectionProperty =
            DependencyProperty.Register(nameof(InvertZoomDirection), typeof(bool), typeof(RevolverEditor), new PropertyMetadata(false));

        /// <summary>
        /// The camera looks at the origin from this distance beyond the model's reach.
        /// </summary>
        private const double CameraDistance = 1000;

        /// <summary>
        /// Four change events of these settings are subscribed in the constructor and must be
        /// released with Cleanup, since each subscription holds a reference to this editor.
        /// </summary>
        private readonly RevolverSettings _settings;
        /// <summary>
        /// Never null: the GorePoly setter swaps null for an empty polygon.
        /// </summary>
        private Poly3d _gorePoly = new Poly3d();
        private OrthographicCamera _camera;
        private ModelVisual3D _surfaces;
        /// <summary>
        /// The camera starts looking down the Z axis (as the axes view's does); it is tilted from
        /// there to show the model from the side, Z pointing up.
        /// </summary>
        private double _heading = 30;
        private double _pitch = 70;

        static RevolverEditor()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RevolverEditor), new FrameworkPropertyMetadata(typeof(RevolverEditor)));
        }

        public RevolverEditor(RevolverSettings settings)
        {
            _settings = settings;
            _settings.GoreCountChanged += Settings_Changed;
            _settings.ShowWireFrameOnlyChanged += Settings_Changed;
            _settings.WireFrameColorChanged += Settings_Changed;
            _settings.SurfaceColorChanged += Settings_Changed;

            // Every input profile of each action is mapped to that action's Execute; the manager
            // gets an element to listen to only in OnApplyTemplate.
            foreach (var action in new Presentation.Action[]
                {
                    new ZoomIn(this),
                    new ZoomOut(this),
                    new ZoomAll(this),
                    new EnablePanning(this),
                    new DisablePanning(this),
                    new Pan(this)
                })
            {
                foreach (var profile in action.GetProfiles())
                {
                    InputEventManager.ProfileManager.AddProfile(profile, action.Execute);
                }
            }

            // ZoomAll needs ActualWidth and ActualHeight, which are set by layout; the handler
            // removes itself, so later loads keep the current zoom.
            Loaded += RevolverEditor_Loaded;
        }

        public InputEventManager InputEventManager { get; } = new InputEventManager();

        public State CurrentState { get; set; } = new None();

        public Viewport3D Viewport { get; private set; }

        public AxesView AxesView { get; private set; }

        public DirectionalLight DirectionalLight { get; private set; }

        /// <summary>
        /// The profile in the XZ plane, its axis of revolution being the Z axis.
        /// </summary>
        public Poly3d GorePoly
        {
            get => _gorePoly;
            set
            {
                // If the template is not yet applied, BuildModel returns at once and
                // OnApplyTemplate draws the profile later.
                _gorePoly = value ?? new Poly3d();
                BuildModel();
            }
        }

        public double ZoomFactor
        {
            get => (double)GetValue(ZoomFactorProperty);
            set => SetValue(ZoomFactorProperty, value);
        }

        public bool InvertZoomDirection
        {
            get => (bool)GetValue(InvertZoomDirectionProperty);
            set => SetValue(InvertZoomDirectionProperty, value);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            Viewport = GetTemplateChild(RevolverEditorParts.Viewport) as Viewport3D;
            AxesView = GetTemplateChild(RevolverEditorParts.Axes) as AxesView;
            // The named part wins; otherwise the viewport's own camera is used if it is
            // orthographic. While it stays null, Zoom, ZoomAll and the view transform leave the
            // camera alone.
            _camera = GetTemplateChild(RevolverEditorParts.Camera) as OrthographicCamera ?? Viewport?.Camera as OrthographicCamera;
            // Without a named Surfaces part, the last ModelVisual3D in the viewport receives the
            // model.
            _surfaces = GetTemplateChild(RevolverEditorParts.Surfaces) as ModelVisual3D ?? Viewport?.Children.OfType<ModelVisual3D>().LastOrDefault();
            DirectionalLight = GetTemplateChild(RevolverEditorParts.DirectionalLight) as DirectionalLight;

            if (GetTemplateChild(RevolverEditorParts.View) is FrameworkElement view)
            {
                InputEventManager.Initialize(view, this);
            }

            // A profile set earlier was not drawn, and the stored heading and pitch were not
            // applied; both are caught up here.
            BuildModel();
            UpdateViewTransform();
        }

        public Point GetCanvasPoint(Point point)
        {
            return point;
        }

        /// <summary>
        /// Scales the view by the factor; a factor above 1 brings the model closer unless the
        /// zoom direction is inverted.
        /// </summary>
        public void Zoom(double factor)
        {
            if (_camera == null || factor <= 0)
            {
                return;
            }

            if (InvertZoomDirection)
            {
                factor = 1 / factor;
            }

            // An orthographic camera's Width is the span of scene it shows, so dividing it
            // enlarges the model: factor 1.25 takes a width of 10 to 8, or to 12.5 when inverted.
            _camera.Width /= factor;
        }

        /// <summary>
        /// Fits the whole revolved model into the view.
        /// </summary>
        public void ZoomAll()
        {
            if (_camera == null)
            {
                return;
            }

            // The surface reaches as far from the origin as the farthest profile point.
            var reach = _gorePoly.Count == 0 ? 1 : Math.Max(_gorePoly.Max(p => Math.Sqrt(p.X * p.X + p.Z * p.Z)), 0.01);
            // A zero height, before layout, counts as aspect 1, and so does a view taller than it
            // is wide, where the width alone then spans 2.2 times the reach.
            var aspect = ActualHeight > 0 ? Math.Max(1, ActualWidth / ActualHeight) : 1;
            // Only the placement is reset; the camera's Transform is kept, so the current heading
            // and pitch still apply after ZoomAll.
            _camera.LookDirection = new Vector3D(0, 0, -(CameraDistance + reach));
            _camera.Position = new Point3D(0, 0, CameraDistance + reach);
            _camera.UpDirection = new Vector3D(0, 1, 0);
            // Reach 5 in an 800 by 400 view gives aspect 2 and width 22; the visible height is
            // then 11, leaving 0.5 above and below the model's diameter of 10.
            _camera.Width = 2.2 * reach * aspect;
        }

        /// <summary>
        /// Turns the view about the origin: X turns it about the vertical axis, Y tilts it, both
        /// in degrees.
        /// </summary>
        public void Pan(Point2d offset)
        {
            // Both angles accumulate without wrapping or limits.
            _heading += offset.X;
            _pitch += offset.Y;
            UpdateViewTransform();
        }

        public void Cleanup()
        {
            _settings.GoreCountChanged -= Settings_Changed;
            _settings.ShowWireFrameOnlyChanged -= Settings_Changed;
            _settings.WireFrameColorChanged -= Settings_Changed;
            _settings.SurfaceColorChanged -= Settings_Changed;
            Loaded -= RevolverEditor_Loaded;
            InputEventManager.Register(false);
        }

        private void RevolverEditor_Loaded(object sender, RoutedEventArgs e)
        {
            Loaded -= RevolverEditor_Loaded;
            ZoomAll();
        }

        private void Settings_Changed(object sender, EventArgs e)
        {
            BuildModel();
        }

        private void UpdateViewTransform()
        {
            // Children apply in order, pitch about X and then heading about Z. Pitch 70 moves the
            // camera from the +Z axis to the -Y side, 20 degrees above the XY plane, and heading
            // 30 then swings it about the vertical axis.
            var transform = new Transform3DGroup
            {
                Children =
                {
                    new RotateTransform3D(new AxisAngleRotation3D(new Vector3D(1, 0, 0), _pitch)),
                    new RotateTransform3D(new AxisAngleRotation3D(new Vector3D(0, 0, 1), _heading))
                }
            };

            if (_camera != null)
            {
                _camera.Transform = transform;
            }

            if (AxesView != null)
            {
                // The axes view gets the same transform, so its axes turn in step with the model.
                AxesView.Transform = transform;
            }
        }

        /// <summary>
        /// Rebuilds the surfaces and the wireframe from the profile and the settings.
        /// </summary>
        private void BuildModel()
        {
            if (_surfaces == null)
            {
                return;
            }

            var group = new Model3DGroup();
            // Fewer than two points give no segment, so the content becomes an empty group.
            if (_gorePoly.Count >= 2)
            {
                var goreCount = _settings.GoreCount;
                var profile = _gorePoly.Select(p => new Point3D(p.X, p.Y, p.Z)).ToList();
                // GoreCount + 1 angles run from 0 to 360 inclusive, so the last gore ends where
                // the first begins: GoreCount 6 gives 0, 60, 120, and so on up to 360.
                var rotations = Enumerable.Range(0, goreCount + 1)
                                          .Select(i => (Transform3D)new RotateTransform3D(new AxisAngleRotation3D(new Vector3D(0, 0, 1), 360.0 * i / goreCount)))
                                          .ToList();

                if (!_settings.ShowWireFrameOnly)
                {
                    group.Children.Add(BuildSurface(profile, rotations, _settings.SurfaceColor));
                }

                // The wireframe is added whether or not the surface is shown.
                group.Children.Add(BuildWireframe(profile, rotations, _settings.WireframeColor));
            }

            // The old model is replaced whole, not updated in place.
            _surfaces.Content = group;
        }

        private static GeometryModel3D BuildSurface(IReadOnlyList<Point3D> profile, IReadOnlyList<Transform3D> rotations, Color color)
        {
            var mesh = new MeshGeometry3D();
            // Each pair of neighbouring rotations bounds one gore, and each profile segment gives
            // one quad across it: 6 gores and 5 points make 24 quads.
            for (var gore = 0; gore < rotations.Count - 1; gore++)
            {
                for (var index = 0; index < profile.Count - 1; index++)
                {
                    AddQuad(mesh,
                            rotations[gore].Transform(profile[index]),
                            rotations[gore + 1].Transform(profile[index]),
                            rotations[gore + 1].Transform(profile[index + 1]),
                            rotations[gore].Transform(profile[index + 1]));
                }
            }

            var material = new DiffuseMaterial(new SolidColorBrush(color));
            // Using the same material on the back keeps the surface visible from inside, whichever
            // way a quad's corners wind.
            return new GeometryModel3D(mesh, material) { BackMaterial = material };
        }

        /// <summary>
        /// The gore seams run along the profile turned to each gore's edge; the rings run round
        /// the axis through each profile point. Each line is a thin box built from SegmentPoints.
        /// </summary>
        private GeometryModel3D BuildWireframe(IReadOnlyList<Point3D> profile, IReadOnlyList<Transform3D> rotations, Color color)
        {
            var mesh = new MeshGeometry3D();

            // The profile as radius against height gives the slope that sets each seam point's
            // normal in the profile plane.
            var spline = new RevolverSpline(new Poly2d(profile.Select(p => new Point2d(p.Z, p.X)), false), false);
            var seam = profile.Select((p, index) => new SegmentPoint(p, GetProfileNormal(spline, index), Axis.Y)).ToList();
            // The last rotation is 360 degrees, the same as the first, so it is skipped to avoid
            // drawing the 0 degree seam twice.
            foreach (var rotation in rotations.Take(rotations.Count - 1))
            {
                var turned = seam.Select(s => s.Transform(rotation)).ToList();
                for (var index = 0; index < turned.Count - 1; index++)
                {
                    AddSegment(mesh, turned[index], turned[index + 1]);
                }
            }

            foreach (var point in profile)
            {
                // Here all GoreCount + 1 rotations are used, so the ring's last segment ends on
                // its first point. The radial vector (X, Y, 0) serves as each ring point's normal.
                var ring = rotations.Select(r => r.Transform(point))
                                    .Select(p => new SegmentPoint(p, new Vector3D(p.X, p.Y, 0), Axis.Z))
                                    .ToList();
                for (var index = 0; index < ring.Count - 1; index++)
                {
                    AddSegment(mesh, ring[index], ring[index + 1]);
                }
            }

            var material = new DiffuseMaterial(new SolidColorBrush(color));
            return new GeometryModel3D(mesh, material) { BackMaterial = material };
        }

        private static Vector3D GetProfileNormal(RevolverSpline spline, int index)
        {
            // dr/dz along the profile; the normal points away from the axis, tipped against the
            // slope.
            var slope = spline.Derivative(index, 0);
            // A NaN or infinite slope falls back to the Z axis, which is the normal of a stretch
            // where the profile keeps one height.
            if (double.IsNaN(slope) || double.IsInfinity(slope))
            {
                return new Vector3D(0, 0, 1);
            }

            // (1, 0, -slope) is perpendicular to the tangent (slope, 0, 1): slope 0.5 gives (1, 0,
            // -0.5). The vector is not normalized.
            return new Vector3D(1, 0, -slope);
        }

        private static void AddSegment(MeshGeometry3D mesh, SegmentPoint start, SegmentPoint end)
        {
            // The four quads form the top, right, bottom and left sides of the box between the
            // start and end corners; the two ends are left open.
            AddQuad(mesh, start.NormalTopLeft, end.NormalTopLeft, end.NormalTopRight, start.NormalTopRight);
            AddQuad(mesh, start.NormalTopRight, end.NormalTopRight, end.NormalBottomRight, start.NormalBottomRight);
            AddQuad(mesh, start.NormalBottomRight, end.NormalBottomRight, end.NormalBottomLeft, start.NormalBottomLeft);
            AddQuad(mesh, start.NormalBottomLeft, end.NormalBottomLeft, end.NormalTopLeft, start.NormalTopLeft);
        }

        private static void AddQuad(MeshGeometry3D mesh, Point3D a, Point3D b, Point3D c, Point3D d)
        {
            // Each quad gets four new positions shared with no other quad, and is split along a to
            // c into triangles abc and acd. With 8 positions already present, the indices added
            // are 8, 9, 10, 8, 10, 11.
            var first = mesh.Positions.Count;
            mesh.Positions.Add(a);
            mesh.Positions.Add(b);
            mesh.Positions.Add(c);
            mesh.Positions.Add(d);
            mesh.TriangleIndices.Add(first);
            mesh.TriangleIndices.Add(first + 1);
            mesh.TriangleIndices.Add(first + 2);
            mesh.TriangleIndices.Add(first);
            mesh.TriangleIndices.Add(first + 2);
            mesh.TriangleIndices.Add(first + 3);
        }
    }
}
