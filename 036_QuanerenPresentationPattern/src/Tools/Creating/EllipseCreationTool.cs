/*
 * Implements the interactive ellipse creation tool: a first click fixes the centre, and moving the
 * pointer sizes radii A and B along the X and Y axes. A second click finishes the ellipse, or
 * Accept finishes it from values typed into the panel. Nullable centre and radius fields are
 * shared by three paths: the text properties the panel binds to, the mouse-driven UpdateVisual,
 * and the preview rebuild. Every radius is kept at or above a 0.0195 floor. Each ellipse is built
 * by passing three points to BuildEntity, whose distances from the centre become the radii. The
 * selected plotting tool and the auto-closing flag are restored from settings in the constructor
 * and written back in Cleanup.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;
using System.Windows.Input;
using System.Windows.Threading;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.Behaviors;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Properties;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Builders;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Quaneren.Presentation.Pattern.Elements.Ellipse;
using Quaneren.Presentation.Pattern.Parameters;
using Quaneren.Presentation.Pattern.Tools.Creating;
using Resources = Quaneren.Presentation.Pattern.Properties.Resources;

#nullable enable

namespace Quaneren.Presentation.Pattern.Tools.Creating
{
    [Obfuscation(Exclude = true)]
    public sealed class EllipseCreationTool : CreationTool, IKeyboardFocusState, IExplicitBindingSource
    {
        /// <summary>
        /// Loads the plotting tools for ellipse entities, preselecting the last remembered one, and
        /// restores the auto-closing flag from the tool settings.
        /// </summary>
        public EllipseCreationTool(IEditor editor) : base(editor, "https://help.example/docs/patternsmith-11/pattern-editor/design-tab/create-tools/conics?section=ellipse")
        {
            GetAvailablePlottingTools(typeof (EllipseEntity), SettingsSource.PatternEditorSettings.LastContinuousEntityPlottingToolReference);
            _isAutomaticallyClosing = Settings.IsAutomaticallyClosing;
        }

        public override void Cleanup()
        {
            // Persists the choices before base.Cleanup runs, so the next instance's constructor
            // can read them back.
            SettingsSource.PatternEditorSettings.LastContinuousEntityPlottingToolReference = SettingsSource.ToolCollection.GetToolReference(SelectedPlottingTool);
            Settings.IsAutomaticallyClosing = IsAutomaticallyClosing;

            base.Cleanup();
        }

        public override string        Name => Quaneren.Presentation.Core.Properties.Resources.EllipseCreationTool;
        public override string  Description => Quaneren.Presentation.Core.Properties.Resources.EllipseCreationToolDescription;
        public override string   ImageName => "Ellipse";
        public override Type ElementType => typeof (EllipseEntity);

        private EllipseCreationToolSettings? _settings;

        /// <summary>
        /// Settings are fetched lazily on first access and then cached in _settings.
        /// </summary>
        public EllipseCreationToolSettings Settings => _settings ?? (_settings = this.GetSettings<EllipseCreationToolSettings>(true));

        public override bool AllowDraggingAlongAxis => false;

        /// <summary>
        /// A null coordinate or radius means its text field was blanked. GetCenter and GetRadius
        /// then return null, and preview rebuilds and Accept are skipped until a value is typed
        /// again.
        /// </summary>
        private double? _centerX = 0, _centerY = 0;
        private double? _radiusA = 0.1, _radiusB = 0.1;

        private Point2d? GetCenter()
        {
            if (!_centerX.HasValue || !_centerY.HasValue)
            {
                return null;
            }

            return new Point2d(_centerX.Value, _centerY.Value);
        }

        private void SetCenter(Point2d point)
        {
            _centerX = point.X;
            _centerY = point.Y;

            RaisePropertyChanged(() => CenterX);
            RaisePropertyChanged(() => CenterY);
        }

        private (double A, double B)? GetRadius()
        {
            if (!_radiusA.HasValue || !_radiusB.HasValue)
            {
                return null;
            }

            // Negative values count by magnitude and are raised to the floor: -0.01 gives 0.0195,
            // and -3 gives 3.
            return (Math.Max(Math.Abs(_radiusA.Value), 0.0195),
                    Math.Max(Math.Abs(_radiusB.Value), 0.0195));
        }

        private void SetRadius(double a, double b)
        {
            _radiusA = Math.Max(a, 0.0195);
            _radiusB = Math.Max(b, 0.0195);

            // The radius change notifications go through BeginInvokeOnBackground instead of being
            // raised inline. Only the fields are updated synchronously.
            BeginInvokeOnBackground(() =>
            {
                RaisePropertyChanged(() => RadiusA);
                RaisePropertyChanged(() => RadiusB);
            });
        }

        public override void Cancel(ProfileData? data = null)
        {
            // When exactly one interactive visual is selected, the centre fields snap back to the
            // last pointer position before the base cancel runs.
            if (EntityVisuals.SelectedInteractive.Count() == 1)
            {
                SetCenter(LastMutationCanvasPoint);
            }

            base.Cancel(data);

            // IsRadiusEnabled depends on IsCreating, so it is re-raised after the base call.
            RaisePropertyChanged(() => IsRadiusEnabled);
        }

        protected override void UpdateCreation(ProfileData? data = null)
        {
            base.UpdateCreation(data);

            // Before the first click, the centre fields follow the pointer, so the panel shows
            // where the ellipse would start.
            if (!IsCreating)
            {
                SetCenter(LastMutationCanvasPoint);
            }
        }

        /// <summary>
        /// Point order is the contract BuildEntity relies on: the centre, then a point along +X,
        /// then a point along -Y. Both offsets are the floor, so this yields the smallest allowed
        /// ellipse.
        /// </summary>
        protected override IEnumerable<Point2d> GetCreationPoints()
        {
            yield return FirstCreatedPoint;
            yield return FirstCreatedPoint + new Point2d(0.0195, 0);
            yield return FirstCreatedPoint - new Point2d(0, 0.0195);
        }

        /// <summary>
        /// Radii come from distances, so the sign of the offsets is lost: a point at centre+(-2,0)
        /// still gives radius A = 2. Rotation is always 0. When no plotting layer is selected, the
        /// reference layer is used instead.
        /// </summary>
        protected override Entity BuildEntity(IList<Point2d> points)
        {
            return new EllipseEntity
            (
                GetSelectedPlottingLayer() ?? EditingSource.ReferenceLayer,
                new List<Layer>().AsReadOnly(),
                new Ellipse2d(points[0], points[0].DistanceTo(points[1]), points[0].DistanceTo(points[2]), 0),
                null,
                ((List<DynamicEntity>) new DynamicEntityCollection()).AsReadOnly()
            );
        }

        protected override EntityVisualBuildOptions VisualPreviewBuildOptions => EntityVisualBuildOptions.GeometryPoints;

        protected override void EnterCreation(Point2d point, bool isCreatingVisualPreview = true)
        {
            // Snapping is turned off for the whole drag. EnableSnapping refuses to turn it back on
            // while IsCreating is true.
            SnapController.Disable(true, null);
            SetCursor(DefaultCursor);

            base.EnterCreation(point, isCreatingVisualPreview);

            SetCenter(point);
            // Radii restart at the floor so the preview does not inherit the previous ellipse's
            // size.
            SetRadius(0.0195, 0.0195);

            RaisePropertyChanged(() => IsRadiusEnabled);
        }

        protected override void ExitCreation(Point2d point)
        {
            // Worked example: Accept with centre (10,5), A=2 and B=3 passes (12,8), so the offset
            // is (2,3) and the ellipse gets radii 2 and 3. An offset below the floor on either
            // axis is pushed out to the floor, keeping its direction.
            var tmp = point - FirstCreatedPoint;
            double radiusX = tmp.X;
            double radiusY = tmp.Y;

            if (Math.Abs(radiusX) < 0.0195)
            {
                radiusX = 0.0195 * radiusX.Sign();
            }

            if (Math.Abs(radiusY) < 0.0195)
            {
                radiusY = 0.0195 * radiusY.Sign();
            }

            var entity = BuildEntity(new[]
            {
                FirstCreatedPoint,
                FirstCreatedPoint + new Point2d(radiusX, 0),
                FirstCreatedPoint - new Point2d(0, radiusY)
            }.ToList());

            var report = new EllipseCreationToolReport((EllipseEntity) entity);

            AddEntity(entity, report, false, IsAutomaticallyClosing);

            base.ExitCreation(point);

            // Clearing the radius texts sets both fields to null until EnterCreation or
            // UpdateVisual sets them again.
            RadiusA = "";
            RadiusB = "";

            RaisePropertyChanged(() => IsRadiusEnabled);
        }

        protected override void UpdateVisual(Point2d point)
        {
            if (!IsCreating || Visual == null)
            {
                return;
            }

            // The A and B geometry handles of the preview are shifted by the pointer position
            // before the outline is regenerated.
            var a = Visual.GetGeometryPoint(EllipseGeometryPointProperty.A)!;
            var b = Visual.GetGeometryPoint(EllipseGeometryPointProperty.B)!;

            var vector = point.ToVector2();
            
            a.Translate(vector);
            b.Translate(vector);

            var element = (GeometryElement) Visual.EntityRenderDescriptions.First().Element;
            var center  = FirstCreatedPoint.ToVector2();
            
            // The radii are measured from LastMutationCanvasPoint, not from the point argument.
            // For example, centre (0,0) and pointer (3,-0.01) give radiusX 3 and radiusY 0.0195
            // after the floor is applied.
            double radiusX = Math.Abs(LastMutationCanvasPoint.X - FirstCreatedPoint.X);
            double radiusY = Math.Abs(LastMutationCanvasPoint.Y - FirstCreatedPoint.Y);

            if (Math.Abs(radiusX) < 0.0195)
            {
                radiusX = 0.0195;
            }

            if (Math.Abs(radiusY) < 0.0195)
            {
                radiusY = 0.0195;
            }
            
            // The outline is regenerated lazily through this function. It captures the centre and
            // the clamped radii as floats.
            element.MutateGeometryFunction = () =>
            EllipseBuilder.Make
            (
                center,
                (float)radiusX,
                (float)radiusY,
                0
            );
            
            Canvas.Render();
            
            // Writes the dragged radii back into the fields so the panel's RadiusA and RadiusB
            // show the live size.
            SetRadius(radiusX, radiusY);
        }

        protected override void OnSelectedPlottingToolChanged()
        {
            base.OnSelectedPlottingToolChanged();

            RebuildVisualPreview();
        }

        protected override void EnableSnapping()
        {
            // Keeps snapping off for the rest of the drag after EnterCreation disabled it.
            if (IsCreating)
            {
                return;
            }

            base.EnableSnapping();

            RaisePropertyChanged(() => IsRadiusEnabled);
        }

        protected override void DisableSnapping()
        {
            base.DisableSnapping();

            RaisePropertyChanged(() => IsRadiusEnabled);
        }

        protected override void RebuildVisualPreview()
        {
            if (!IsCreating || Visual == null)
            {
                return;
            }

            // The preview is rebuilt from the typed centre and radii, not from the pointer. It is
            // skipped if any of them is blank.
            var center = GetCenter();
            var radius = GetRadius();

            if (!center.HasValue || !radius.HasValue)
            {
                return;
            }

            Canvas.RequestChanges(new RebuildVisualPreviewParameter
            (
                GetVisualDataSource(),
                BuildEntity(new[]
                {
                    center.Value,
                    center.Value + new Point2d(radius.Value.A, 0),
                    center.Value - new Point2d(0, radius.Value.B)
                }),
                VisualPreviewBuildOptions,
                true,
                true,
                1f,
                true
            ));
        }

        public string CenterX
        {
            get => GetInvariantString(_centerX);
            set
            {
                // Blanking the field clears the value and notifies, but does not rebuild the
                // preview, so the preview keeps the last complete state.
                if (string.IsNullOrWhiteSpace(value))
                {
                    _centerX = null;
                    RaisePropertyChanged(() => CenterX);
                    return;
                }

                // Text that fails invariant-culture parsing is ignored, and the previous value
                // stays.
                if (!TryParseInvariantString(value, out var x))
                {
                    return;
                }

                // A value within double.Epsilon of the stored one is a no-op. This avoids
                // redundant notifications and rebuilds when the binding writes back the same text.
                if (_centerX != null && Math.Abs(_centerX.Value - x) < double.Epsilon)
                {
                    return;
                }

                _centerX = x;

                RaisePropertyChanged(() => CenterX);

                if (_centerX.HasValue && _centerY.HasValue)
                {
                    // Moving FirstCreatedPoint keeps ExitCreation and UpdateVisual centred on the
                    // typed coordinates, but only once both coordinates are present.
                    FirstCreatedPoint = new Point2d(_centerX.Value, _centerY.Value);
                }

                RebuildVisualPreview();
            }
        }

        public string CenterY
        {
            get => GetInvariantString(_centerY);
            set
            {
                // Same rules as CenterX: blank clears, unparseable text is ignored, and an
                // unchanged value is a no-op.
                if (string.IsNullOrWhiteSpace(value))
                {
                    _centerY = null;
                    RaisePropertyChanged(() => CenterY);
                    return;
                }

                if (!TryParseInvariantString(value, out var y))
                {
                    return;
                }

                if (_centerY != null && Math.Abs(_centerY.Value - y) < double.Epsilon)
                {
                    return;
                }

                _centerY = y;

                RaisePropertyChanged(() => CenterY);

                if (_centerX.HasValue && _centerY.HasValue)
                {
                    FirstCreatedPoint = new Point2d(_centerX.Value, _centerY.Value);
                }

                RebuildVisualPreview();
            }
        }

        public string RadiusA
        {
            get => GetInvariantString(_radiusA);
            set
            {
                if (string.IsNullOrWhiteSpace(value))
                {
                    _radiusA = null;
                    RaisePropertyChanged(() => RadiusA);
                    return;
                }

                if (!TryParseInvariantString(value, out var r))
                {
                    return;
                }

                if (_radiusA != null && Math.Abs(_radiusA.Value - r) < double.Epsilon)
                {
                    return;
                }

                // The comparison above uses the raw input, but the floor is applied here, so
                // typing "0" or "-5" stores 0.0195.
                _radiusA = Math.Max(r, 0.0195);

                RaisePropertyChanged(() => RadiusA);

                RebuildVisualPreview();
            }
        }

        public string RadiusB
        {
            get => GetInvariantString(_radiusB);
            set
            {
                if (string.IsNullOrWhiteSpace(value))
                {
                    _radiusB = null;
                    RaisePropertyChanged(() => RadiusB);
                    return;
                }

                if (!TryParseInvariantString(value, out var r))
                {
                    return;
                }

                if (_radiusB != null && Math.Abs(_radiusB.Value - r) < double.Epsilon)
                {
                    return;
                }

                // Same clamping as RadiusA: any input below 0.0195, including negatives, is stored
                // as 0.0195.
                _radiusB = Math.Max(r, 0.0195);

                RaisePropertyChanged(() => RadiusB);

                RebuildVisualPreview();
            }
        }

        /// <summary>
        /// Radius fields are editable only during creation and while no snap mode is active.
        /// </summary>
        public bool IsRadiusEnabled => SnapController.Mode == null && IsCreating;

        public override void Focus()
        {
            if (IsCreating)
            {
                // During creation, focus goes to the first radius field. Otherwise it goes to
                // CenterX, and the radius fields are cleared until creation starts.
                Focus(EllipseCreationToolFocusProperty.RadiusA);
                return;
            }

            Focus(EllipseCreationToolFocusProperty.CenterX);

            RadiusA = "";
            RadiusB = "";

            RaisePropertyChanged(() => IsRadiusEnabled);
        }

        private bool _isXPropertyFocused;

        /// <summary>
        /// Only focus on the CenterX field is tracked, because KeyDown uses it to decide whether
        /// Tab should start creation.
        /// </summary>
        public void GotKeyboardFocus(object source)
        {
            if (source.Equals(EllipseCreationToolFocusProperty.CenterX))
            {
                _isXPropertyFocused = true;
                return;
            }
        }

        public void LostKeyboardFocus(object source)
        {
            if (source.Equals(EllipseCreationToolFocusProperty.CenterX))
            {
                _isXPropertyFocused = false;
                return;
            }
        }

        /// <summary>
        /// Raised with the CenterX key so listeners can push pending CenterX text into the property
        /// before the centre is read.
        /// </summary>
        public event EventHandler<EventArgs<object>>? BindingSourceUpdate;

        protected override void KeyDown(KeyEventArgs e)
        {
            base.KeyDown(e);

            // Tab out of CenterX before any click starts creation at the typed centre. If the
            // centre is incomplete, creation starts at the origin instead.
            if (e.Key == Key.Tab && _isXPropertyFocused && !IsCreating)
            {
                BindingSourceUpdate?.Invoke(this, new EventArgs<object>(EllipseCreationToolFocusProperty.CenterX));
                EnterCreation(GetCenter() ?? new Point2d(0, 0));
            }
        }

        protected override bool CanAccept()
        {
            // Accepting is only possible after creation has begun.
            return IsCreating;
        }

        protected override void Accept(ProfileData? data = null)
        {
            var center = GetCenter();
            var radius = GetRadius();

            if (!center.HasValue || !radius.HasValue)
            {
                return;
            }

            // Encodes the typed radii as a corner offset from the centre, which ExitCreation turns
            // back into radii A and B.
            ExitCreation(center.Value + new Point2d(radius.Value.A, radius.Value.B));
        }

        protected override IEnumerable<object> GetHelpTextItems()
        {
            // The Ctrl entry is tagged with the Ctrl modifier flag. The other three entries carry
            // no modifier.
            yield return new HelpTextItem("LMB",        Resources.EllipseCreationToolHelpTextForLmb);
            yield return new HelpTextItem("Ctrl",       Resources.EllipseCreationToolHelpTextForCtrl, ModifierFlags.Ctrl);
            yield return new HelpTextItem("Tab",        Resources.FocusPropertiesHelpText);
            yield return new HelpTextItem("Esc",        Resources.CancelElementCreationHelpText);
        }
    }
}
