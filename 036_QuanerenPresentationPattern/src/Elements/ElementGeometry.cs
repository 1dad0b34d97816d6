/*
 * Base view model for an entity's geometry panel in the pattern editor, and owner of the on-canvas
 * geometry point selection preview. The constructor subscribes to canvas change requests, length
 * unit changes and geometry point selection requests, and Cleanup undoes those subscriptions. A
 * preview is drawn in two steps: CreateGeometryPointSelectionPreview collects points from the
 * overridable GetGeometryPointsForSelectionPreview and sends a BuildGeometryPointPreviewParameter
 * through Canvas.RequestChanges. Canvas_ChangesRequested then builds a marker and a label for each
 * point and records both in _previewRenderDescriptions, which RemoveGeometryPointSelectionPreview
 * reads to take them down again. The Focus methods forward focus targets to listeners of
 * FocusRequested.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using Quaneren.Core;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;

using Quaneren.Presentation.Pattern.Parameters;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Actions;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Actions;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Quaneren.Presentation.Core.Rendering.Parameters;
using Entity = Quaneren.Core.Entities.Entity;
using EventArgs = System.EventArgs;
using Point = Quaneren.Core.Geometry.Point2d;

namespace Quaneren.Presentation.Pattern.Elements
{
    [Obfuscation(Exclude = true)]
    public abstract class ElementGeometry : ObservableObject, IContentFocusable
    {
        #region AngleTolerance
        /// <summary>
        /// Compared after ToDegrees in IsEqualAngle, so this tolerance is in degrees; angles that
        /// differ by 0.001 radians (about 0.057 degrees) are therefore not equal.
        /// </summary>
        public static readonly double AngleTolerance = 0.005;
        #endregion

        #region Fields
        /// <summary>
        /// Maps each preview render description, marker or label, to the geometry point it belongs
        /// to, so every previewed point has two entries; adding the same description twice would
        /// throw from Dictionary.Add.
        /// </summary>
        private readonly Dictionary<RenderDescription, object> _previewRenderDescriptions = new Dictionary<RenderDescription, object>();
        #endregion

        #region Constructors and Destructors
        protected ElementGeometry(IEditor editor)
        {
            // A null editor is rejected here, because every other member reads settings and the
            // canvas through Editor.
            Editor = editor ?? throw new ArgumentNullException(nameof(editor));
            // These three subscriptions are matched by Cleanup; without it the editor, canvas and
            // settings keep calling into this instance after its panel is gone.
            Editor.Canvas.ChangesRequested += Canvas_ChangesRequested;
            SettingsSource.LengthUnitsChanged += SettingsSource_LengthUnitsChanged;
            Editor.GeometryPointSelectionRequested += Editor_GeometryPointSelectionRequested;
        }

        public override void Cleanup()
        {
            Editor.Canvas.ChangesRequested -= Canvas_ChangesRequested;
            // Besides unsubscribing, asks the canvas to run RemoveGeometryPointSelectionPreview so
            // markers and labels added by this instance do not remain drawn.
            Editor.Canvas.RequestChanges(new LocalFunctionParameter(RemoveGeometryPointSelectionPreview));
            SettingsSource.LengthUnitsChanged -= SettingsSource_LengthUnitsChanged;
            Editor.GeometryPointSelectionRequested -= Editor_GeometryPointSelectionRequested;
        }
        #endregion

        #region Public Properties
        #region Editor
        /// <summary>
        /// Gets the editor.
        /// </summary>
        /// <value>The editor.</value>
        public IPatternEditor Editor { get; }
        #endregion

        #region EditorSettings
        /// <summary>
        /// Gets the editor settings.
        /// </summary>
        /// <value>The editor settings.</value>
        public IEditorSettings EditorSettings => Editor.EditingSource.SettingsSource.PatternEditorSettings;
        #endregion

        #region SettingsSource
        /// <summary>
        /// Gets the settings.
        /// </summary>
        /// <value>The settings.</value>
        public IPresentationSettingsSource SettingsSource => Editor.EditingSource.SettingsSource;
        #endregion

        #region LengthConverter
        /// <summary>
        /// Gets the length converter.
        /// </summary>
        /// <value>The length converter.</value>
        public LengthConverter LengthConverter => Editor.EditingSource.SettingsSource.LengthConverter;

        #endregion

        #region LengthUnitsTolerance
        /// <summary>
        /// Gets the tolerance for comparing lengths in native units.
        /// </summary>
        /// <value>The length units tolerance.</value>
        public double LengthUnitsTolerance => Editor.EditingSource.SettingsSource.NativeLengthUnitsTolerance;
        #endregion
        #endregion

        #region Public Methods
        #region Refresh
        /// <summary>
        /// Refreshes the specified entity.
        /// </summary>
        /// <param name="entity">The entity.</param>
        public abstract void Refresh(Entity entity);
        #endregion
        #endregion

        #region Protected Methods
        #region IsEqual
        /// <summary>
        /// Uses a strict comparison against the native length tolerance from settings; with a
        /// tolerance of 0.01, 1.000 and 1.005 are equal but 1.000 and 1.020 are not.
        /// </summary>
        protected new bool IsEqual(double value1, double value2) => Math.Abs(value1 - value2) < LengthUnitsTolerance;
        #endregion

        #region IsEqualAngle
        protected static bool IsEqualAngle(double value1, double value2) =>
            Math.Abs(value1.ToDegrees() - value2.ToDegrees()) < AngleTolerance;
        #endregion

        #region Event Handlers
        protected virtual void Canvas_ChangesRequested(object sender, ChangesRequested e)
        {
            // Any other parameter type, and a parameter with no points, is ignored.
            if (e.Parameter is BuildGeometryPointPreviewParameter buildGeometryPointPreviewParameter
                && (buildGeometryPointPreviewParameter?.GeometryPoints.Any() ?? false))
            {
                // Only the first point's parent visual is checked; if it disallows additions, no
                // point in the batch gets a preview.
                if (!((EntityVisual)buildGeometryPointPreviewParameter.GeometryPoints.First().ParentVisual).AllowGeometryPointAdditions)
                {
                    return;
                }

                // Brush indices are looked up once and reused for every point in the batch.
                int brush = Editor.Brushes.Common[PatternBrush.GeometryPoint];
                int backgroundBrush = Editor.Brushes.Common[PatternBrush.Background];

                foreach (var geometryPoint in buildGeometryPointPreviewParameter.GeometryPoints)
                {
                    var firstHandleTangent = EntityHelpers.GetTangentAngle(geometryPoint.ParentVisual.Entity, geometryPoint.PointIndex);
                    // Rotates the unit vector (1, 0) by the tangent angle plus a half turn of π/2,
                    // which gives a direction at right angles to the curve, and scales it by
                    // DefaultFontPadding; with a tangent of 0 the label offset is (0,
                    // DefaultFontPadding).
                    var offset = (new Point2d(1, 0).Rotate(firstHandleTangent + CallabexMath.HalfPI) * Editor.DefaultFontPadding).ToVector2();
                    // Without a label the point is numbered from one, so PointIndex 0 shows as
                    // "1".
                    string text = geometryPoint.PointLabel ?? $"{geometryPoint.PointIndex + 1}";

                    RenderDescription renderDescriptionGeometryPoint = BuildSelectionPreviewRenderDescription(geometryPoint, brush, backgroundBrush);
                    RenderDescription renderDescriptionGeometryPointText = GeometryPointBuilder.BuildGeometryPointSelectionText(Editor, geometryPoint.Position, offset, text, brush);

                    // The visibility comes from the request, which
                    // CreateGeometryPointSelectionPreview sets to false while Ctrl is held.
                    renderDescriptionGeometryPoint.IsVisible = buildGeometryPointPreviewParameter.IsVisible;
                    renderDescriptionGeometryPointText.IsVisible = buildGeometryPointPreviewParameter.IsVisible;

                    // Each description is registered in three places (canvas, geometry point and
                    // dictionary), and RemoveGeometryPointSelectionPreview undoes all three.
                    Editor.Canvas.AddRenderDescriptions(new[] { renderDescriptionGeometryPoint, renderDescriptionGeometryPointText });
                    geometryPoint.AddAdditionalRenderDescriptions(new[] { renderDescriptionGeometryPoint, renderDescriptionGeometryPointText });

                    _previewRenderDescriptions.Add(renderDescriptionGeometryPoint, geometryPoint);
                    _previewRenderDescriptions.Add(renderDescriptionGeometryPointText, geometryPoint);
                }
            }
        }

        protected virtual void SettingsSource_LengthUnitsChanged(object sender, EventArgs e)
        {
            // Raises a property change with no explicit name when the length units change;
            // subclasses may override to add their own updates.
            RaisePropertyChanged();
        }

        /// <summary>
        /// Does nothing by default; subclasses that take part in geometry point selection override
        /// it.
        /// </summary>
        protected virtual void Editor_GeometryPointSelectionRequested(object sender, GeometryPointSelectionRequestedEventArgs e) { }
        #endregion

        #region Implementation of IContentFocusable
        public event EventHandler FocusRequested;

        public virtual void Focus()
        {
            FocusRequested?.Invoke(this, EventArgs.Empty);
        }

        public virtual void Focus(object state)
        {
            if (state is GeometryPoint geometryPoint)
            {
                // A geometry point is replaced by its Property, so listeners receive the property
                // to focus rather than the point itself.
                FocusRequested?.Invoke(this, new FocusTargetEventArgs(geometryPoint.Property));
            }
            else
            {
                FocusRequested?.Invoke(this, new FocusTargetEventArgs(state));
            }
        }

        /// <summary>
        /// Unlike Focus(object), passes the state on unchanged, without unwrapping a geometry
        /// point.
        /// </summary>
        protected void InvokeFocusRequested(object state) => FocusRequested?.Invoke(this, new FocusTargetEventArgs(state));
        #endregion

        #region GeometryPointPreviews
        /// <summary>
        /// Picks the marker shape from the point's own render element: ellipse points get an
        /// ellipse, rectangle end points get a rectangle with brush and background swapped, and
        /// other rectangle points get the normal colours. The guarded case must stay above the
        /// plain RectangleElement case, or end points would never match it; any other element type
        /// throws NotSupportedException.
        /// </summary>
        protected virtual RenderDescription BuildSelectionPreviewRenderDescription(GeometryPoint geometryPoint, int brush, int backgroundBrush)
        {
            switch (geometryPoint.RenderDescription.Element)
            {
                case EllipseElement element:
                    return GeometryPointBuilder.BuildGeometryPointSelectionEllipse(Editor, geometryPoint.Position, brush, backgroundBrush, true);
                case RectangleElement element when geometryPoint.PointType.Equals(GeometryPointType.End):
                    return GeometryPointBuilder.BuildGeometryPointSelectionRectangle(Editor, geometryPoint.Position, backgroundBrush, brush, true);
                case RectangleElement element:
                    return GeometryPointBuilder.BuildGeometryPointSelectionRectangle(Editor, geometryPoint.Position, brush, backgroundBrush, true);
            }

            throw new NotSupportedException($"Geometry point render description element type not supported for building selection preview render description.");
        }

        protected virtual IEnumerable<GeometryPoint> GetGeometryPointsForSelectionPreview()
        {
            // Yields no points by default, so without an override no preview is ever requested.
            yield break;
        }

        protected void CreateGeometryPointSelectionPreview()
        {
            var geometryPoints = GetGeometryPointsForSelectionPreview().ToList();

            // With no points, no canvas request is made at all.
            if (geometryPoints.Count == 0)
            {
                return;
            }

            Editor.Canvas.RequestChanges(new BuildGeometryPointPreviewParameter(geometryPoints.AsReadOnly(), !Editor.CurrentModifierFlags.HasFlag(ModifierFlags.Ctrl)));
        }

        protected virtual void RemoveGeometryPointSelectionPreview()
        {
            if (_previewRenderDescriptions.Count == 0)
            {
                return;
            }

            // The matches are copied into a list first, because entries are removed from the
            // dictionary inside the loop below.
            var geometryPointRenderDescriptions = _previewRenderDescriptions
                .Where(p => p.Value is GeometryPoint)
                .Select(p => new { RenderDescription = p.Key, GeometryPoint = (GeometryPoint)p.Value })
                .ToList();

            if (geometryPointRenderDescriptions.Count == 0)
            {
                return;
            }

            Editor.Canvas.RemoveRenderDescriptions(geometryPointRenderDescriptions.Select(a => a.RenderDescription), true);
            foreach (var geometryPointRenderDescription in geometryPointRenderDescriptions)
            {
                geometryPointRenderDescription.GeometryPoint.RemoveAdditionalRenderDescriptions(new[] { geometryPointRenderDescription.RenderDescription });
                _previewRenderDescriptions.Remove(geometryPointRenderDescription.RenderDescription);
            }
        }

        protected virtual void RefreshGeometryPointSelectionPreview()
        {
            // The old preview is always removed before a new one is requested, so switching the
            // setting on twice does not stack duplicate markers.
            Editor.Canvas.RequestChanges(new LocalFunctionParameter(RemoveGeometryPointSelectionPreview));

            if (IsShowingGeometryPointSelectionPreview)
            {
                CreateGeometryPointSelectionPreview();
            }
        }

        /// <summary>
        /// Backed by the shared pattern editor settings rather than a field, so the value is the
        /// same for every geometry panel that reads those settings; the setter also rebuilds or
        /// clears the preview.
        /// </summary>
        public bool IsShowingGeometryPointSelectionPreview
        {
            get => EditorSettings.IsShowingGeometryPointSelectionPreview;
            set
            {
                EditorSettings.IsShowingGeometryPointSelectionPreview = value;
                RaisePropertyChanged(() => IsShowingGeometryPointSelectionPreview);
                RefreshGeometryPointSelectionPreview();
            }
        }
        #endregion

        #endregion
    }
}
