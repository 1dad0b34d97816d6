/*
 * Interactive tool that places a single text entity on the pattern. A click fixes the anchor
 * point: if it lands on a continuous entity, the point snaps onto that curve and the rotation
 * follows the curve's tangent, and for a seamed entity it also moves off to one side of the seam.
 * The bound properties (text, centre, height, angle) redraw a single preview on every change.
 * Return or Accept checks the input and adds the entity inside one undo step. Text, height and
 * rotation are loaded from the editor settings at construction, and Cleanup writes them back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.Serialization;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.PatternEditing.DataSources;
using Quaneren.Presentation.Core.VisualModel;
using GalaSoft.MvvmLight.Command;
using Point2d = Quaneren.Core.Geometry.Point2d;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Creation.Texts.Text
{
    [Obfuscation(Exclude = true)]
    public sealed class Tool : CreationTool
    {
        private EntityVisual _previewVisual;
        private bool _cancelling;
        private ToolPanelView _view;
        private string _text;
        /// <summary>
        /// Default text height, used when no saved settings exist.
        /// </summary>
        private double _height = 0.3;
        private double _centerX;
        private double _centerY;
        private double _angle;

        /// <summary>
        /// Restores text, height and rotation from saved settings; when none exist the field
        /// defaults stay, and the centre is never restored because the click sets it.
        /// </summary>
        public Tool(IToolHost host, Branch branch) : base(host, branch)
        {
            var settings = host.EditingSource.SettingsSource.PatternEditorSettings.GetSettings<ToolSettings>();
            if (settings == null)
                return;
            _text = settings.Text;
            _height = settings.Height;
            _angle = settings.Rotation;
        }

        public override string Name => Quaneren.Presentation.Core.Properties.Resources.TextCreationTool;

        public override string Description => Quaneren.Presentation.Core.Properties.Resources.TextCreationToolDescription;

        public override Type ElementType => typeof(TextEntity);

        /// <summary>
        /// Created lazily on first read. EnterCreation and Focus use _view directly, so they rely
        /// on View having been read before they run.
        /// </summary>
        public override object View => _view ?? (_view = new ToolPanelView { DataContext = this });

        public override string ImageName => "Text";

        #region Methods

        /// <summary>
        /// Writes back only the values whose matching Update flag is set, saves the settings, then
        /// removes the preview before base cleanup.
        /// </summary>
        public override void Cleanup()
        {
            var configuration = Host.EditingSource.SettingsSource.PatternEditorSettings.GetSettings<ToolSettings>();
            if (configuration != null)
            {
                if (configuration.TextUpdate)
                    configuration.Text = _text;
                if (configuration.HeightUpdate)
                    configuration.Height = Height;
                if (configuration.RotationUpdate)
                    configuration.Rotation = _angle;
                Host.EditingSource.SettingsSource.Save();
            }
            ClearPreviewVisual();
            base.Cleanup();
        }

        /// <summary>
        /// Yields no points or handles; placement comes from EnterCreation and the bound properties
        /// instead.
        /// </summary>
        protected override IEnumerable<Point2d> GetCreationPoints()
        {
            yield break;
        }

        protected override IEnumerable<GeometryHandle> MutationHandles
        {
            get
            {
                yield break;
            }
        }

        /// <summary>
        /// The state must be a TextSource, otherwise the cast throws; the entity gets an empty
        /// extra-layer list.
        /// </summary>
        protected override Entity MakeEntity(object state)
        {
            var source = (TextSource)state;
            return new TextEntity(source.Layer, new List<Layer>().AsReadOnly(), source.Center, source.Angle, source.Text, source.Height);
        }

        private static Point2d? GetTangentAtPoint(BezierEntity entity, Point2d point)
        {
            double tValue = entity.Geometry.GetClosestTval(point);
            return entity.Geometry.TangentAtT(tValue);
        }

        /// <summary>
        /// Maps a Bezier control index to the nearest index that is a multiple of 3, for example 3
        /// → 3, 4 → 3 and 5 → 6.
        /// </summary>
        private static int GetCurvePointIndex(int controlIndex)
        {
            if (controlIndex % 3 == 0)
                return controlIndex;
            if ((controlIndex - 1) % 3 == 0)
                return controlIndex - 1;
            if ((controlIndex + 1) % 3 == 0)
                return controlIndex + 1;
            return -1;
        }

        /// <summary>
        /// Turns a control index into a parameter by index/(count-1); with 7 controls, index 3
        /// gives t = 0.5.
        /// </summary>
        private static Point2d GetTangentAtIndex(BezierGroupEntity entity, int index, int count)
        {
            double tValue = index / (double)(count - 1);
            return entity.Curve.TangentAtT(tValue);
        }

        /// <summary>
        /// An exact control-point match uses fixed vectors: indices 0 and 1 use StartVector, and
        /// the last two use EndVector. Inner matches are mapped to a curve point and then to a
        /// parameter. A point that matches no control falls back to the closest parameter on the
        /// curve.
        /// </summary>
        private static Point2d? GetTangentAtPoint(BezierGroupEntity entity, Point2d point)
        {
            var controls = entity.Geometry.ControlPoints.ToList();
            int controlIndex = controls.IndexOf(point);
            if (controlIndex == -1)
            {
                double tValue = entity.Curve.GetClosestTval(point);
                return entity.Curve.TangentAtT(tValue);
            }
            if (controlIndex == 0 || controlIndex == 1)
                return entity.StartVector;
            if (controlIndex == controls.Count - 1 || controlIndex == controls.Count - 2)
                return entity.EndVector;
            int curveIndex = GetCurvePointIndex(controlIndex);
            return curveIndex == -1 ? Point2d.Zero : GetTangentAtIndex(entity, curveIndex, controls.Count);
        }

        private static Point2d? GetTangentAtPoint(SplineEntity entity, Point2d point)
        {
            double tValue = entity.Curve.GetClosestTval(point);
            return entity.Curve.TangentAtT(tValue);
        }

        private static Point2d? GetTangentAtPoint(ArcEntity entity, Point2d point)
        {
            double tValue = entity.Curve.GetClosestTval(point);
            return entity.Curve.TangentAtT(tValue);
        }

        /// <summary>
        /// A line's tangent is its StartVector wherever the point lies.
        /// </summary>
        private static Point2d? GetTangentAtPoint(LineEntity entity) => entity.StartVector;

        /// <summary>
        /// Uses the unit direction of the polyline segment closest to the point.
        /// </summary>
        private static Point2d? GetTangentAtPoint(PolyEntity entity, Point2d point) => entity.Geometry.GetSegment(entity.Geometry.ClosestSegment(point)).V.Unit();

        private static Point2d? GetTangentAtPoint(CircleEntity entity, Point2d point)
        {
            double tValue = entity.Geometry.GetClosestTval(point);
            return entity.Geometry.TangentAtT(tValue);
        }

        private static Point2d? GetTangentAtPoint(EllipseEntity entity, Point2d point)
        {
            double tValue = entity.Geometry.GetClosestTval(point);
            return entity.Geometry.TangentAtT(tValue);
        }

        /// <summary>
        /// Each As call is tried in order and the first non-null result is used, so BezierEntity is
        /// checked before BezierGroupEntity; Point2d.Zero is the final fallback.
        /// </summary>
        private static Point2d? GetTangentVector(Entity entity, Point2d point) =>
            entity.As<BezierEntity, Point2d?>(e => GetTangentAtPoint(e, point)) ??
            entity.As<BezierGroupEntity, Point2d?>(e => GetTangentAtPoint(e, point)) ??
            entity.As<SplineEntity, Point2d?>(e => GetTangentAtPoint(e, point)) ??
            entity.As<ArcEntity, Point2d?>(e => GetTangentAtPoint(e, point)) ??
            entity.As<LineEntity, Point2d?>(GetTangentAtPoint) ??
            entity.As<PolyEntity, Point2d?>(e => GetTangentAtPoint(e, point)) ??
            entity.As<CircleEntity, Point2d?>(e => GetTangentAtPoint(e, point)) ??
            entity.As<EllipseEntity, Point2d?>(e => GetTangentAtPoint(e, point)) ??
            Point2d.Zero;

        /// <summary>
        /// The hit-tested visual wins if it is continuous. Otherwise the snap point is tried, but
        /// only when snapping is on and the last created point lies within 0.001 of it, meaning the
        /// click actually snapped.
        /// </summary>
        private EntityVisual GetVisualFromClick()
        {
            var convertedVisuals = new List<EntityVisual>();
            var visual = Host.HitTestVisual(convertedVisuals);

            if (visual != null && EditingTool.IsContinuous(visual))
                return visual;

            if (!LastCreatedPoint.IsWithinCircle(LastCanvasSnapPoint, 0.001) || SnappingScheme == SnappingScheme.None)
                return null;

            visual = GetVisualFromSnapPoint(LastCanvasSnapPoint);
            if (visual == null || !EditingTool.IsContinuous(visual))
                return null;

            return visual;
        }

        /// <summary>
        /// Projects the point onto the entity. For a seamed entity the result is then pushed along
        /// the tangent rotated by -π/2. The distance is offsetHeight times the tangent's length, so
        /// it equals offsetHeight only for a unit tangent.
        /// </summary>
        private static Point2d GetVisualPoint(EntityVisual visual, Point2d point, Point2d tangentVector, double textHeight)
        {
            if (!(visual.Entity is ContinuousEntity entity))
                return point;

            Point2d result = entity.As<LineEntity, Point2d?>(e => e.ClosestCurvePoint(point)) ??
                             entity.As<PolyEntity, Point2d?>(e => e.ClosestCurvePoint(point)) ??
                             entity.As<CurveEntity, Point2d?>(e => e.ClosestCurvePoint(point)) ?? point;

            if (!entity.HasSeam)
                return result;

            // For seam width 1: text height 0.8 gives (1+0.8)/2 = 0.9, and text height 1.2 gives 1
            // + 1.2 + 0.8 = 3.0.
            double offsetHeight = textHeight < entity.Seam.Width
                ? (entity.Seam.Width + textHeight) / 2d
                : entity.Seam.Width + textHeight + 0.8 * entity.Seam.Width;

            return result + tangentVector.Rotate(-Math.PI / 2) * offsetHeight;
        }

        private void ClearPreviewVisual()
        {
            if (_previewVisual == null)
                return;

            Host.RemovePreview(_previewVisual);
            _previewVisual = null;
        }

        /// <summary>
        /// Measures the bounds of placeholder text "ABC" drawn at angle 0. It then rotates them
        /// about LastCreatedPoint (translate to the origin, rotate, translate back) so the outline
        /// matches the chosen angle.
        /// </summary>
        private Entity MakeBoundingBoxPreviewVisual(double height, double angle)
        {
            var layer = GetLayer();
            var noLayers = new List<Layer>().AsReadOnly();

            var seam = new Seam(layer, 0f);
            var extensions = new DynamicEntityCollection().AsReadOnly();
            var poly = new TextEntity(layer, noLayers, LastCreatedPoint, 0, "ABC", height).GetBounds().AsPoly;
            var transform = new Transform2d();
            transform.Translate(-LastCreatedPoint);
            transform.Rotate(angle);
            transform.Translate(LastCreatedPoint);
            var polyTransformResult = poly.Transform(transform);
            // The transform result is cast to Poly2d, and this method depends on that cast
            // succeeding.
            var polyTransform = (Poly2d)polyTransformResult.Result;

            return new PolyEntity(layer, noLayers, polyTransform, seam, extensions);
        }

        /// <summary>
        /// Always clears first, so at most one preview exists. Nothing is drawn while cancelling or
        /// when height is not positive. Blank text shows the rotated box outline instead of text.
        /// </summary>
        private void MakePreview()
        {
            ClearPreviewVisual();
            if (_cancelling)
                return;

            if (_height <= 0)
                return;

            var visual = string.IsNullOrWhiteSpace(_text) ? MakeBoundingBoxPreviewVisual(_height, _angle) : MakeEntity(new TextSource(GetLayer(), _text, LastCreatedPoint, _height, _angle));
            _previewVisual = Host.AddPreview(visual);
        }

        /// <summary>
        /// Without a target curve, the click point is used with angle 0. On a seamed entity, the
        /// height becomes 0.8 × seam width, so GetVisualPoint takes its first branch: width 1 gives
        /// height 0.8 and a 0.9 offset. The tangent's angle becomes the text rotation.
        /// </summary>
        protected override void EnterCreation(Point2d point)
        {
            var visual = GetVisualFromClick();
            if (visual == null)
            {
                LastCreatedPoint = point;
                _angle = 0;
            }
            else
            {
                double height;
                if (visual.Entity is ContinuousEntity entity && entity.HasSeam)
                {
                    height = entity.Seam.Width * 0.8;
                    _height = height;
                    RaisePropertyChanged(() => Height);
                }
                else
                    height = _height;
                var tangentVector = GetTangentVector(visual.Entity, point) ?? Point2d.Zero;
                LastCreatedPoint = GetVisualPoint(visual, point, tangentVector, height);
                _angle = tangentVector.Angle;
            }
            Host.DeselectAll();
            Host.ValidateProcessTool(ElementType);
            // The fields are assigned directly and their changes raised by hand, so the
            // CenterX/CenterY setters, which rewrite LastCreatedPoint and redraw, do not run here.
            _centerX = LastCreatedPoint.X;
            _centerY = LastCreatedPoint.Y;
            RaisePropertyChanged(() => CenterX);
            RaisePropertyChanged(() => CenterY);
            RaisePropertyChanged(() => Angle);
            MakePreview();
            DisableSnappingMode(null);

            _view.TextTextBox.Focus();
        }

        /// <summary>
        /// As with every property below, MakePreview runs on each assignment, whether or not Set
        /// reports a change.
        /// </summary>
        public string Text
        {
            get => _text;
            set
            {
                Set(() => Text, ref _text, value);
                MakePreview();
            }
        }

        /// <summary>
        /// Changes only the X of LastCreatedPoint, keeping Y.
        /// </summary>
        public double CenterX
        {
            get => _centerX;
            set
            {
                var x = value;
                Set(() => CenterX, ref _centerX, x);
                LastCreatedPoint = new Point2d(x, LastCreatedPoint.Y);
                MakePreview();
            }
        }

        public double CenterY
        {
            get => _centerY;
            set
            {
                var y = value;
                Set(() => CenterY, ref _centerY, y);
                LastCreatedPoint = new Point2d(LastCreatedPoint.X, y);
                MakePreview();
            }
        }

        public double Height
        {
            get => _height;
            set
            {
                Set(() => Height, ref _height, value);
                MakePreview();
            }
        }

        public double Angle
        {
            get => _angle;
            set
            {
                Set(() => Angle, ref _angle, value);
                MakePreview();
            }
        }

        /// <summary>
        /// Returns null after showing an error for blank text or a height below 0.01. A height of
        /// 0.005 still previews, because the preview only needs a height above 0, but it cannot be
        /// committed.
        /// </summary>
        private TextSource MakeSource()
        {
            if (string.IsNullOrWhiteSpace(Text))
            {
                UniformMessageBox.ShowError(Quaneren.Presentation.Core.Properties.Resources.InvalidText, MessageBoxButton.OK);
                return null;
            }
            if (_height < 0.01)
            {
                UniformMessageBox.ShowError(Quaneren.Presentation.Core.Properties.Resources.InvalidTextHeight, MessageBoxButton.OK);
                return null;
            }
            return new TextSource(GetLayer(), Text, LastCreatedPoint, _height, _angle);
        }

        /// <summary>
        /// Clears the text through Set so bindings update, then drops the preview before adding the
        /// real entity; the next placement therefore starts with empty text.
        /// </summary>
        protected override void AddToHost(object state, Entity entity)
        {
            Set(() => Text, ref _text, "");
            ClearPreviewVisual();
            Host.AddVisual(entity);
        }

        /// <summary>
        /// Creation is exited before validation, so a rejected source still ends the placement.
        /// Record/Stop wrap the add so it is undone as one step.
        /// </summary>
        private void EndKeyNavigation()
        {
            ExitCreation(Point2d.Zero);
            Host.ValidateProcessTool(typeof(TextEntity));

            var source = MakeSource();
            if (source == null)
                return;
            Host.UndoRedo.Record();
            Host.PatternManager.Add(source, MakeEntity, AddToHost);
            Host.UndoRedo.Stop(Quaneren.Presentation.Core.Properties.Resources.ChangedLineProperties);

            // Queued on the dispatcher so the selection update runs after the current input
            // handling finishes.
            Host.Dispatcher.BeginInvoke(new Action(Host.OnSelectedChanged));
        }

        protected override void KeyDown(KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Return:
                    EndKeyNavigation();
                    e.Handled = true;
                    break;

                case Key.Escape:
                    // The flag is set before Cancel so any MakePreview triggered during cancelling
                    // draws nothing.
                    _cancelling = true;
                    Cancel(null);
                    e.Handled = true;
                    break;
            }
        }

        /// <summary>
        /// Runs base acceptance first, then commits the same way as Return.
        /// </summary>
        protected override void Accept()
        {
            base.Accept();
            EndKeyNavigation();
        }

        public override void Focus()
        {
            _view.TextTextBox.Focus();
        }
        #endregion
    }
}
