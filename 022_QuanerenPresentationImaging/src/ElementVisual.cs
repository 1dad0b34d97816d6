using System;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.Visuals;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Extensions;
using JetBrains.Annotations;
using SharpDX;

namespace Quaneren.Presentation.Imaging
{
    /// <summary>
    /// An abstract base class for all <see cref="ElementVisual"/> implementations.
    /// </summary>
    public abstract class ElementVisual : VisibilityToggleVisual, IAvailabilityStateVisual, IHitTestableVisual, ISelectableVisual
    {
        /// <summary>
        /// Value that controls culling for some visuals.
        /// </summary>
        protected const float CullZoomFactor = 10f;
        #region Private Variables
        /// <summary>
        /// Backing field for IsSelected; it is changed only through SetSelectionState, so the state
        /// update, render and change event always go together.
        /// </summary>
        private bool _isSelected;
        #endregion

        #region Constructor(s)
        /// <summary>
        /// Constructs a new <see cref="ElementVisual"/>.
        /// </summary>
        /// <param name="element">The associated element.</param>
        /// <param name="editor">The editor associated with this object.</param>
        /// <param name="lifetimeManager">The lifetime manager associated with this object's lifecycle.</param>
        /// <param name="transform">An affine transform that will be applied to subsequent vector and point coordinates.</param>
        /// <param name="isVisible"><c>true</c> if this <see cref="ElementVisual"/> will be visible; otherwise, <c>false</c>.</param>
        protected ElementVisual(Element element, [NotNull] IEditor editor, [NotNull] IResourceLifetimeManager lifetimeManager, Matrix3x2 transform, bool isVisible = true)
            : base(lifetimeManager, editor.ToolMap, transform, isVisible)
        {
            // Element is stored as given and is not checked for null, so ElementAs and
            // TransformedLocation depend on the caller passing a real element.
            Element = element;
            // Editor is dereferenced in the base constructor call to get ToolMap, so a null editor
            // fails before this line runs.
            Editor = editor;
        }

        /// <summary>
        /// Constructs a new <see cref="ElementVisual"/>.
        /// </summary>
        /// <param name="element">The associated element.</param>
        /// <param name="editor">The editor associated with this object.</param>
        /// <param name="visual">The associated visual resource.</param>
        /// <param name="transform">An affine transform that will be applied to subsequent vector and point coordinates.</param>
        /// <param name="isVisible"><c>true</c> if this <see cref="ElementVisual"/> will be visible; otherwise, <c>false</c>.</param>
        protected ElementVisual(Element element, [NotNull] IEditor editor, [NotNull] VisualResource visual, Matrix3x2 transform, bool isVisible = true)
            : base(editor.ToolMap, visual, transform, isVisible)
        {
            // Same as the first constructor, except the base receives an existing visual resource
            // instead of a lifetime manager.
            Element = element;
            Editor = editor;
        }

        /// <summary>
        /// Constructs a new <see cref="ElementVisual"/>.
        /// </summary>
        /// <param name="element">The associated element.</param>
        /// <param name="editor">The editor associated with this object.</param>
        /// <param name="builder">The visual builder used to construct this visual.</param>
        /// <param name="isVisible"><c>true</c> if this <see cref="ElementVisual"/> will be visible; otherwise, <c>false</c>.</param>
        protected ElementVisual(Element element, [NotNull] IEditor editor, [NotNull] VisualBuilder builder, bool isVisible = true)
            : base(builder, isVisible)
        {
            // This overload takes its transform and tool map from the builder, so Editor is never
            // dereferenced during construction here.
            Element = element;
            Editor = editor;
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Gets the associated <see cref="Element"/>.
        /// </summary>
        public Element Element { get; }
        /// <summary>
        /// Gets type of <see cref="ElementPerimeterType"/>.
        /// </summary>
        public abstract ElementPerimeterType PerimeterType { get; }

        /// <summary>
        /// Elements are not entities, so they get -1, meaning no brush index; the descriptions of
        /// an element visual carry their own brushes.
        /// </summary>
        public override int GetBrushIndex<T>(T element) => -1;
        /// <summary>
        /// Gets the associated <see cref="Canvas"/>.
        /// </summary>
        public override Canvas Canvas => Editor.Canvas;
        /// <summary>
        /// Gets the associated <see cref="IEditor"/>.
        /// </summary>
        protected IEditor Editor { get; }
        /// <summary>
        /// Gets the hover <see cref="System.Windows.Input.Cursor"/>.
        /// </summary>
        public virtual System.Windows.Input.Cursor HoverCursor => System.Windows.Input.Cursors.Hand;
        /// <summary>
        /// Gets the availability state of this <see cref="ElementVisual"/>.
        /// </summary>
        public VisualAvailabilityState State { get; protected set; }
        /// <summary>
        /// Gets whether this <see cref="ElementVisual"/> is selected.
        /// </summary>
        public bool IsSelected
        {
            // Returns only the stored flag; the availability State can differ because subclasses
            // may override SetVisualState.
            get => _isSelected;
            // The setter always renders the canvas, because it uses the default render option of
            // SetSelectionState.
            set => SetSelectionState(value);
        }
        /// <summary>
        /// Gets the location of the <see cref="Element"/> transformed by the visual's transform.
        /// </summary>
        public Point2d TransformedLocation => Matrix3x2.TransformPoint(Transform, Element.Location.ToVector2()).ToPoint2d();
        #endregion

        #region Events
        /// <summary>
        /// Occurs when the value of the <see cref="IsSelected"/> property changes.
        /// </summary>
        public event EventHandler IsSelectedChanged; 
        #endregion

        #region Private Methods
        /// <summary>
        /// Invokes the <see cref="IsSelectedChanged"/> event. 
        /// </summary>
        private void OnIsSelectedChanged()
        {
            // A fresh EventArgs is raised each time; handlers run after any canvas render
            // requested by SetSelectionState.
            IsSelectedChanged?.Invoke(this, new EventArgs());
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Sets the availability state of this <see cref="ElementVisual"/>.
        /// </summary>
        /// <param name="state">The new visual availability state to set.</param>
        /// <param name="renderOption">Specifies whether to render the screen.</param>
        public virtual bool SetVisualState(VisualAvailabilityState state, SelectionStateRenderOption renderOption = SelectionStateRenderOption.Render)
        {
            // Returns false when nothing changes, so overrides can skip redraw work. The
            // renderOption parameter is ignored in this base implementation.
            if (State == state)
            {
                return false;
            }
            State = state;
            return true;
        }

        /// <summary>
        /// Sets whether this <see cref="ElementVisual"/> is selected.
        /// </summary>
        public void SetSelectionState(bool state, SelectionStateRenderOption renderOption = SelectionStateRenderOption.Render)
        {
            // A repeated value is a no-op: no state change, no render and no event.
            if (_isSelected == state)
            {
                return;
            }
            _isSelected = state;
            // Selection is shown through the availability state, so selected maps to Selected and
            // deselected maps to Normal.
            SetVisualState(state ? VisualAvailabilityState.Selected : VisualAvailabilityState.Normal);
            // Both valid options raise IsSelectedChanged, and the canvas render only ever happens
            // before the event. An undefined enum value throws after the field and state are
            // already updated.
            switch (renderOption)
            {
                case SelectionStateRenderOption.Render:
                    Editor.Canvas.Render();
                    OnIsSelectedChanged();
                    break;
                case SelectionStateRenderOption.DoNotRender:
                    OnIsSelectedChanged();
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(renderOption), renderOption, null);
            }
        }

        /// <summary>
        /// Toggles whether this <see cref="ElementVisual"/> is selected.
        /// </summary>
        public void ToggleSelectionState(SelectionStateRenderOption renderOption = SelectionStateRenderOption.Render)
        {
            // Passes the render option through, so bulk toggles can use DoNotRender and then
            // render once at the end.
            SetSelectionState(!_isSelected, renderOption);
        }

        /// <summary>
        /// Gets the hit testable <see cref="RectangularBounds"/>.
        /// </summary>
        public virtual RectangularBounds GetHitTestableBounds() => Bounds.ToRectangularBounds();

        /// <summary>
        /// Gets the <see cref="Element"/> as <typeparamref name="T"/>.
        /// </summary>
        public T ElementAs<T>() where T : Element => Element as T;
        #endregion
    }
}
