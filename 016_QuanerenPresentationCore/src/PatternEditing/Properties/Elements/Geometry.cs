using System;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.Actions;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.PatternEditing.DataSources;
using Quaneren.Presentation.Core.VisualModel;
using Quaneren.Presentation.Core.VisualModel.Handles;
using Quaneren.Presentation.Core.Properties;

namespace Quaneren.Presentation.Core.PatternEditing.Properties.Elements
{
    /// <summary>
    /// Base class that handles additional properties for segments and arcs.
    /// </summary>
    [global::System.Reflection.Obfuscation(Exclude = true)]
    public abstract class Geometry : ObservableObject, IFocusable
    {
        private readonly IToolHost _host;
        private readonly EntityVisual _visual;

        private bool _previewEnabled;

        /// <summary>
        /// Instantiates a new Geometry property set.
        /// </summary>
        /// <param name="host">The current tool host.</param>
        /// <param name="visual">The visual being edited.</param>
        protected Geometry(IToolHost host, EntityVisual visual)
        {
            // Both dependencies are used by every member, so a missing one fails here rather than
            // on first use.
            if (host == null || visual == null)
            {
                throw new NullReferenceException("A required dependency was null.");
            }

            _visual = visual;
            _host = host;

            // These subscriptions are undone in Cleanup; a panel that is never cleaned up stays
            // reachable from the host's settings and undo manager.
            _host.EditingSource.SettingsSource.LengthUnitsChanged += this.SettingsSource_LengthUnitsChanged;

            _host.UndoRedo.Undid += this.UndoRedo_Undid;
            _host.UndoRedo.Redid += this.UndoRedo_Redid;
        }

        /// <summary>
        /// Handles the <see cref="UndoRedoManager.Undid"/> event of the <see cref="IUndoableSource"/>.
        /// </summary>
        protected virtual void UndoRedo_Undid(object sender, EventArgs e)
        {
            // After undo or redo the selected entity may have been replaced, so the host rebuilds
            // the panel instead of this one refreshing its cached values.
            this.Host.OnSelectedChanged();
        }

        /// <summary>
        /// Handles the <see cref="UndoRedoManager.Redid"/> event of the <see cref="IUndoableSource"/>.
        /// </summary>
        protected virtual void UndoRedo_Redid(object sender, EventArgs e)
        {
            this.Host.OnSelectedChanged();
        }

        /// <summary>
        /// Adds the new entity to the host.
        /// </summary>
        /// <param name="state">The state.</param>
        /// <param name="entity">The entity.</param>
        protected virtual void AddToHost(object state, Entity entity)
        {
            // The state is the VisualSource passed to PatternManager.Replace, so it names the
            // visual being replaced.
            var source = (VisualSource)state;
            this.Host.ReplaceVisual(source.Visual, entity, true);

            // ReplaceVisual can install a new panel; the preview toggle is carried over so the
            // handles stay visible after an edit.
            var bp = this.Host.PanelContent as BaseProperties;
            if (bp == null)
            {
                return;
            }

            bp.Geometry.PreviewEnabled = this.PreviewEnabled;
        }

        /// <summary>
        /// Handles the <see cref="IPresentationUnitSettings.LengthUnitsChanged"/> event of the <see cref="IPresentationUnitSettings"/>.
        /// </summary>
        protected virtual void SettingsSource_LengthUnitsChanged(object sender, EventArgs e)
        {
            // An empty property name tells bindings that every property changed, so all lengths
            // redisplay in the new units.
            this.RaisePropertyChanged();
        }

        /// <summary>
        /// Cleans up this view model.
        /// </summary>
        public override void Cleanup()
        {
            // Preview handles are removed first because they live on the visual's canvas, which
            // outlives this panel.
            this.ClearPreviewHandles();
            _host.EditingSource.SettingsSource.LengthUnitsChanged -= this.SettingsSource_LengthUnitsChanged;

            _host.UndoRedo.Undid -= this.UndoRedo_Undid;
            _host.UndoRedo.Redid -= this.UndoRedo_Redid;
        }

        /// <summary>
        /// Gets the host.
        /// </summary>
        public IToolHost Host
        {
            get { return _host; }
        }

        /// <summary>
        /// Gets the visual entity being edited.
        /// </summary>
        public EntityVisual Visual
        {
            get { return _visual; }
        }

        /// <summary>
        /// Gets the length converter to use.
        /// </summary>
        public Quaneren.Core.LengthConverter LengthConverter
        {
            get { return this.Host.EditingSource.SettingsSource.LengthConverter; }
        }

        #region IFocusable

        /// <summary>
        /// Occurs when this instance requests to be focused.
        /// </summary>
        public event EventHandler FocusRequested;

        /// <summary>
        /// Focuses this instance.
        /// </summary>
        public virtual void Focus()
        {
            EventHandler handler = this.FocusRequested;
            if (handler == null)
            {
                return;
            }

            handler(this, new EventArgs());
        }

        /// <summary>
        /// Focuses this instance.
        /// </summary>
        /// <param name="state">The state to store.</param>
        public virtual void Focus(object state)
        {
            EventHandler handler = this.FocusRequested;
            if (handler == null)
            {
                return;
            }

            handler(this, new FocusTargetEventArgs(state));
        }

        #endregion

        /// <summary>
        /// Selects a point.
        /// </summary>
        /// <param name="handle">The handle to select.</param>
        public virtual void SelectPoint(GeometryHandle handle)
        {
        }

        /// <summary>
        /// Gets or sets a flag indicating whether or not the preview should be shown.
        /// </summary>
        public virtual bool PreviewEnabled
        {
            get { return _previewEnabled; }
            set
            {
                // The handles are rebuilt or cleared even when the value is unchanged, so setting
                // true twice calls BuildPreviewHandles twice.
                this.Set(() => this.PreviewEnabled, ref _previewEnabled, value);
                if (value)
                {
                    this.BuildPreviewHandles();
                }
                else
                {
                    this.ClearPreviewHandles();
                }
            }
        }

        /// <summary>
        /// Makes a new preview handle shape.
        /// </summary>
        /// <param name="position">The position.</param>
        /// <param name="size">The size.</param>
        /// <returns>The shape.</returns>
        protected virtual Shape MakePreviewHandleShape(Point2d position, Size size)
        {
            // The negative half-size margin centres the ellipse on the position that the render
            // transform moves it to.
            return new System.Windows.Shapes.Ellipse
            {
                Width = size.Width,
                Height = size.Height,
                Margin = new Thickness(-0.5 * size.Width, -0.5 * size.Height, 0, 0),
                RenderTransform = CanvasManager.MakeMatrixTransform(position),
                SnapsToDevicePixels = true,
                Cursor = Cursors.Hand
            };
        }

        /// <summary>
        /// Adds the preview handle shape.
        /// </summary>
        /// <param name="position">The handle position.</param>
        /// <param name="opacity">The opacity.</param>
        /// <returns>The handle.</returns>
        protected virtual global::System.Collections.Generic.IEnumerable<GeometryHandle> AddPreviewHandle(Point2d position, double opacity)
        {
            // The outer ring is 6 units wider than the handle, leaving a 3-unit white border on
            // each side; both sizes use the default width, so they are always circles.
            var size = new Size(GeometryHandle.DefaultSize.Width + 6.0, GeometryHandle.DefaultSize.Width + 6.0);
            var handleSize = new Size(GeometryHandle.DefaultSize.Width, GeometryHandle.DefaultSize.Width);

            Shape boundaryShape = this.MakePreviewHandleShape(position, size);
            Shape shape = this.MakePreviewHandleShape(position, handleSize);

            boundaryShape.Fill = Brushes.White;
            boundaryShape.Stroke = Brushes.Black;
            boundaryShape.Opacity = opacity;
            boundaryShape.IsHitTestVisible = false;

            // The inner fill follows the path's stroke, so the handle keeps the element's colour
            // when that colour changes.
            shape.SetBinding(Shape.FillProperty, new Binding("Stroke") { Source = this.Visual.Path });
            shape.Opacity = opacity;
            shape.IsHitTestVisible = false;

            // Because this is an iterator, none of these handles or shapes are created until the
            // caller enumerates the result.
            var previewHandle = new PreviewHandle(this.Visual, position, boundaryShape, size);
            var innerHandle = new PreviewHandle(this.Visual, position, shape, handleSize);

            this.Host.CanvasManager.UpdateHandleDisplay(previewHandle);
            this.Host.CanvasManager.UpdateHandleDisplay(innerHandle);

            // The outer shape is added to the canvas first so the inner one draws on top of it.
            this.Visual.Handles.Add(previewHandle);
            this.Visual.Handles.Add(innerHandle);
            this.Visual.CanvasForHandles.Children.Add(boundaryShape);
            this.Visual.CanvasForHandles.Children.Add(shape);

            yield return previewHandle;
            yield return innerHandle;
        }

        /// <summary>
        /// Builds the preview handles.
        /// </summary>
        protected virtual void BuildPreviewHandles()
        {
        }

        /// <summary>
        /// Clears the preview handles.
        /// </summary>
        protected virtual void ClearPreviewHandles()
        {
            // ToList takes a snapshot because handles are removed from the collection inside the
            // loop.
            foreach (var handle in this.Visual.Handles.ToList())
            {
                var previewHandle = handle as PreviewHandle;
                if (previewHandle != null)
                {
                    this.Visual.Handles.Remove(handle);
                    this.Visual.CanvasForHandles.Children.Remove(handle.Shape);
                }

                // Attached handles are cleared for every handle, including those that are not
                // preview handles and stay in place.
                handle.ClearAttachedHandles();
            }
        }
    }
}
