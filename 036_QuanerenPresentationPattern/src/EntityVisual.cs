/*
 * Builds the drawable form of one entity through the EntityVisualBuilder base and tracks its
 * selection, virtual selection, stroke highlighting and which interactive points (geometry, notch
 * and snap points) are visible. Selection changes go through SetSelectionState or the
 * IsVirtuallySelected setter. Each of these shows or hides points and adjusts stroke width before
 * raising its event. Point visibility is decided either by IsSelectedVisibilityFunction, when it
 * is set, or by IsSelectedFlags. Changing either one re-runs ResetInteractivePointVisibility,
 * which hides every point and then shows the matching ones again.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows.Controls.Primitives;
using Quaneren.Core.Entities;
using Quaneren.Core.Plotting;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.Visuals;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Quaneren.Presentation.Pattern.Elements.Point;
using GalaSoft.MvvmLight;

namespace Quaneren.Presentation.Pattern
{
    /// <summary>
    /// The debugger shows the private DebuggerDisplay string, and ",nq" drops its surrounding
    /// quotes.
    /// </summary>
    [DebuggerDisplay("{" + nameof( DebuggerDisplay ) + ",nq}")]
    public sealed class EntityVisual : EntityVisualBuilder, ISelectableVisual
    {
        // Public

        public bool AllowGeometryPointAdditions { get; set; } = true;

        /// <summary>
        /// Builds the visual first and applies highlighting afterwards, because HighlightGeometry
        /// walks the render descriptions that the build creates.
        /// </summary>
        public EntityVisual(
            IEditor editor, IEditorSettings settings, ToolMap toolMap, Entity entity, 
            EntityVisualBuildOptions buildOptions = EntityVisualBuildOptions.All, int zOrder = -1, bool isInteractive = true, bool isSelected = false, bool isVirtuallySelected = false) : base(editor, toolMap, entity)
                                                                                  
        {
            IsInteractive = isInteractive;
            _isSelected = isSelected;
            // Keeps the rule that a visual is never selected and virtually selected at once:
            // isSelected wins when both are passed as true.
            _isVirtuallySelected = !isSelected && isVirtuallySelected;
            // The build and the highlight both receive the combined flag, so a virtually selected
            // visual starts out drawn like a selected one.
            BuildFromEntity(buildOptions, isSelected || isVirtuallySelected, zOrder);
            HighlightGeometry(settings, isSelected || isVirtuallySelected);
        }

        public bool IsInteractive { get; set; }

        // Private

        private bool _isSelected;
        private bool _isVirtuallySelected;
        /// <summary>
        /// When this is non-null it replaces the flag logic in ShowInteractivePoints completely.
        /// </summary>
        private Func<IInteractivePoint, bool> _isSelectedVisibilityFunction;

        /// <summary>
        /// Assigning the field directly, as the initializer does, skips the visibility reset that
        /// the IsSelectedFlags setter performs.
        /// </summary>
        private SelectionVisibilityFlags _isSelectedFlags = SelectionVisibilityFlags.AllExceptSnapPoints;

        private string DebuggerDisplay => $"<EntityVisual {Entity} Selected:{_isSelected} Interactive:{IsInteractive}>";

        /// <summary>
        /// Returns true only for the two Bezier handle properties and the three BezierGroup handle
        /// properties. The point filter uses it to drop handles unless the HandleGeometryPoint flag
        /// is set.
        /// </summary>
        public static bool IsGeometryPointHandle( GeometryPoint geometryPoint )
        {
            return geometryPoint.Property.Equals(Elements.Bezier.BezierGeometryPointProperty.StartHandle) ||
                   geometryPoint.Property.Equals(Elements.Bezier.BezierGeometryPointProperty.EndHandle) ||
                   geometryPoint.Property.Equals(Elements.BezierGroup.BezierGroupGeometryPointProperty.CurveHandle) ||
                   geometryPoint.Property.Equals(Elements.BezierGroup.BezierGroupGeometryPointProperty.StartHandle) ||
                   geometryPoint.Property.Equals(Elements.BezierGroup.BezierGroupGeometryPointProperty.EndHandle);
        }

        /// <summary>
        /// Yields points in a fixed order: the start point, then the other points, then the end
        /// points, each part gated by its own flag. For example, a LineEntity with only the
        /// StartGeometryPoint and EndGeometryPoint flags yields A and then B. First throws if the
        /// entity has no point with the requested property.
        /// </summary>
        private IEnumerable<GeometryPoint> GetGeometryPointsBasedOnVisibilityFlags()
        {
            if ( IsSelectedFlags.HasFlag( SelectionVisibilityFlags.StartGeometryPoint ) )
            {
                // The default case matches only when no typed case does, even though it is written
                // first. Circles and points yield no start point.
                switch (Entity) {
                    default:
                        yield return GeometryPoints.First();
                        break;
                    case ArcEntity _:
                        yield return GeometryPoints.First(p => p.Property.Equals(Elements.Arc.ArcGeometryPointProperty.Start));
                        break;
                    case CircleEntity _:
                        break;
                    case EllipseEntity _:
                        yield return GeometryPoints.First(p => p.Property.Equals(Elements.Ellipse.EllipseGeometryPointProperty.A));
                        break;
                    case LineEntity _:
                        yield return GeometryPoints.First(p => p.Property.Equals(Elements.Line.LineGeometryPointProperty.A));
                        break;
                    case RectangleEntity _:
                        yield return GeometryPoints.First(p => p.Property.Equals(Elements.Rectangle.RectangleGeometryPointProperty.A));
                        break;
                    case PointEntity _:
                        break;
                    case TextEntity _:
                        yield return GeometryPoints.First(p => p.Property.Equals(Elements.Text.TextGeometryPointProperty.Center));
                        break;
                    case FontEntity _:
                        yield return GeometryPoints.First(p => p.Property.Equals(Elements.Font.FontGeometryPointProperty.Center));
                        break;
                    case BarcodeEntity _:
                        yield return GeometryPoints.First(p => p.Property.Equals(Elements.Barcode.BarcodeGeometryPointProperty.Center));
                        break;
                }
            }
            if ( IsSelectedFlags.HasFlag( SelectionVisibilityFlags.OtherGeometryPoints ) )
            {
                // Compares property names as strings, so only properties whose name is exactly
                // "Start" or "End" are left out here. Properties such as Line A and B pass
                // through.
                IEnumerable<GeometryPoint> geometryPoints = GeometryPoints.Where(p =>
                                                                                         p.Property.ToString() != "Start" && p.Property.ToString() != "End" );
                
                foreach(GeometryPoint geometryPoint in geometryPoints)
                    if (IsSelectedFlags.HasFlag(SelectionVisibilityFlags.HandleGeometryPoint) || !IsGeometryPointHandle(geometryPoint))
                        yield return geometryPoint;
            }
            if ( IsSelectedFlags.HasFlag( SelectionVisibilityFlags.EndGeometryPoint ) )
            {
                // Rectangles yield three corners (B, C, D), and circles yield their Radius point.
                // Text, font and barcode entities yield nothing, and unlisted entity types yield
                // the last geometry point.
                switch ( Entity )
                {
                    case ArcEntity _:
                        yield return GeometryPoints.First(p => p.Property.Equals(Elements.Arc.ArcGeometryPointProperty.End));
                        break;
                    case CircleEntity _:
                        yield return GeometryPoints.First(p => p.Property.Equals(Elements.Circle.CircleGeometryPointProperty.Radius));
                        break;
                    case EllipseEntity _:
                        yield return GeometryPoints.First(p => p.Property.Equals(Elements.Ellipse.EllipseGeometryPointProperty.B));
                        break;
                    case LineEntity _:
                        yield return GeometryPoints.First(p => p.Property.Equals(Elements.Line.LineGeometryPointProperty.B));
                        break;
                    case RectangleEntity _:
                        yield return GeometryPoints.First(p => p.Property.Equals(Elements.Rectangle.RectangleGeometryPointProperty.B));
                        yield return GeometryPoints.First(p => p.Property.Equals(Elements.Rectangle.RectangleGeometryPointProperty.C));
                        yield return GeometryPoints.First(p => p.Property.Equals(Elements.Rectangle.RectangleGeometryPointProperty.D));
                        break;
                    case PointEntity _:
                        yield return GeometryPoints.First(p => p.Property.Equals(Elements.Point.PointGeometryPointProperty.Point));
                        break;
                    case TextEntity _:
                    case FontEntity _:
                        break;
                    case BarcodeEntity _:
                        break;
                    default:
                        yield return GeometryPoints.Last();
                        break;
                }
            }
        }

        /// <summary>
        /// Appends every geometry point's AdditionalRenderDescriptions after the entity's own
        /// descriptions. The result is evaluated lazily on each enumeration.
        /// </summary>
        public IEnumerable<RenderDescription> GetRenderDescriptionsWithAdditional()
        {
            return RenderDescriptions
                .Concat(GeometryPoints.SelectMany(p => p.AdditionalRenderDescriptions))
                ;
        }

        /// <summary>
        /// Only sets IsVisible on the points it selects, and all others keep their current value. A
        /// caller that needs a clean state should use ResetInteractivePointVisibility.
        /// </summary>
        public void ShowInteractivePoints(bool isVisible)
        {
            if (IsSelectedVisibilityFunction != null)
            {
                // The predicate path checks geometry, notch and snap points alike and ignores
                // IsSelectedFlags entirely.
                GeometryPoints.Cast<IInteractivePoint>()
                              .Concat(NotchPoints)
                              .Concat(SnapPoints)
                              .Where(IsSelectedVisibilityFunction)
                              .ForEach(p => p.IsVisible = isVisible);
            }
            else
            {
                // The GeometryPoints flag takes every geometry point. Without it, only the subset
                // chosen by GetGeometryPointsBasedOnVisibilityFlags is used.
                IEnumerable<GeometryPoint> geometryPoints = IsSelectedFlags.HasFlag(SelectionVisibilityFlags.GeometryPoints) ?
                                                                    GeometryPoints :
                                                                    GetGeometryPointsBasedOnVisibilityFlags();

                geometryPoints.ForEach(p => p.IsVisible = isVisible);

                if (IsSelectedFlags.HasFlag(SelectionVisibilityFlags.NotchPoints))
                    NotchPoints.ForEach(p => p.IsVisible = isVisible);

                if (IsSelectedFlags.HasFlag(SelectionVisibilityFlags.SnapPoints))
                    SnapPoints.ForEach(p => p.IsVisible = isVisible);
            }
        }

        /// <summary>
        /// Hides every geometry, notch and snap point unconditionally, whatever the flags or
        /// predicate say.
        /// </summary>
        private void HideAllInteractivePoints()
            => 
                GeometryPoints.Cast<IInteractivePoint>()
                              .Concat(NotchPoints)
                              .Concat(SnapPoints)
                              .ForEach(p => p.IsVisible = false);

        public void ResetInteractivePointVisibility()
        {
            // Hiding everything first matters: points that the new flags or predicate exclude
            // would otherwise stay visible from an earlier state.
            HideAllInteractivePoints();

            ShowInteractivePoints(_isSelected || _isVirtuallySelected);
        }

        /// <summary>
        /// Does nothing when KeepElementsHighlightedWhenSelected is off. Otherwise, with state true
        /// and an ElementHighlightSize of 3, each geometry element gets stroke width 3 using the
        /// scaled element-width option. With state false it returns to width 1 using the unscaled
        /// option.
        /// </summary>
        public void HighlightGeometry(IEditorSettings settings, bool state)
        {
            if (!settings.KeepElementsHighlightedWhenSelected)
                return;

            EntityRenderDescriptions.AllGeometry(element =>
                                                 {
                                                     element.StrokeWidth = state ? settings.ElementHighlightSize : 1;
                                                     element.StrokeWidthOptions = state ? GeometryStrokeWidthOptions.UseStrokeWidthFromElementScaled : GeometryStrokeWidthOptions.UseStrokeWidthFromElement;
                                                 });
        }

        /// <summary>
        /// When enabled, assigns strokeStyle, which may be the null default. When disabled, calls
        /// ClearStrokeStyle on each geometry element.
        /// </summary>
        public void ChangeStrokeProperties(bool isEnabled, SharpDX.Direct2D1.StrokeStyle strokeStyle = null)
        {
            EntityRenderDescriptions.AllGeometry(element =>
                                                 {
                                                     if (isEnabled)
                                                         element.StrokeStyle = strokeStyle;
                                                     else element.ClearStrokeStyle();
                                                 });
        }

        public void SetSelectionState(bool state, SelectionStateRenderOption renderOption = SelectionStateRenderOption.Render)
        {
            // An unchanged state returns early, so no visibility change, redraw or
            // IsSelectedChanged event happens.
            if (_isSelected == state)
                return;
            _isSelected = state;
            RaisePropertyChanged(() => IsSelected);

            // Selecting clears virtual selection. Deselecting does not restore it.
            if (state) _isVirtuallySelected = false;
            
            ShowInteractivePoints(state);
            // Casting Editor to IPatternEditor throws InvalidCastException when the editor is not
            // one.
            HighlightGeometry(((IPatternEditor)Editor).EditingSource.SettingsSource.PatternEditorSettings, state);

            switch (renderOption)
            {
                case SelectionStateRenderOption.Render:
                    // Redraws the canvas before raising the event. DoNotRender raises the same
                    // event without redrawing.
                    Canvas.Render();
                    IsSelectedChanged?.Invoke(this, EventArgs.Empty);
                    break;
                case SelectionStateRenderOption.DoNotRender:
                    IsSelectedChanged?.Invoke(this, EventArgs.Empty);
                    break;
                default:
                    // Any value other than Render or DoNotRender throws after the state, points
                    // and highlight have already changed.
                    throw new ArgumentOutOfRangeException(nameof(renderOption), renderOption, null);
            }
        }
        
        /// <summary>
        /// Flips the current selection and passes the render option through unchanged.
        /// </summary>
        public void ToggleSelectionState(SelectionStateRenderOption renderOption = SelectionStateRenderOption.Render)
            => SetSelectionState(!_isSelected, renderOption);

        public event EventHandler IsSelectedChanged;
        public event EventHandler IsVirtuallySelectedChanged;

        public bool IsSelected
        {
            get => _isSelected;
            // The setter always uses the Render option, so assigning IsSelected redraws the canvas
            // on every actual change.
            set => SetSelectionState(value);
        }

        public bool IsVirtuallySelected
        {
            get => _isVirtuallySelected;
            set
            {
                // Ignored while the visual is really selected, which keeps the two states from
                // both being true.
                if (_isSelected)
                    return;
                
                // There is no equality check and no canvas redraw here, so every assignment
                // reapplies visibility and highlighting and raises IsVirtuallySelectedChanged.
                _isVirtuallySelected = value;
                ShowInteractivePoints(_isVirtuallySelected);
                HighlightGeometry(((IPatternEditor)Editor).EditingSource.SettingsSource.PatternEditorSettings, _isVirtuallySelected);
                IsVirtuallySelectedChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public SelectionVisibilityFlags IsSelectedFlags
        {
            get => _isSelectedFlags;
            set
            {
                _isSelectedFlags = value;
                // Reapplies visibility at once, using the current selection state, so new flags
                // take effect without reselecting.
                ResetInteractivePointVisibility();
            }
        }

        public Func<IInteractivePoint, bool> IsSelectedVisibilityFunction
        {
            get => _isSelectedVisibilityFunction;
            set
            {
                _isSelectedVisibilityFunction = value;
                // Setting null switches ShowInteractivePoints back to the flag-based path.
                ResetInteractivePointVisibility();
            }
        }
    }
}
