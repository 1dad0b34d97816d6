/*
 * Draws one template control as a hit-testable visual whose brush and stroke width follow its
 * availability state. The constructor places the control's bounds in canvas space and copies the
 * render descriptions it is given. SetVisualState repaints those descriptions: the brush is chosen
 * by control kind, a disabled palette is used for the disabled state, and stroke widths are set
 * per state. It then re-renders the canvas unless told not to. With builds a sibling visual that
 * keeps the current state, hit-test flag and transform, while swapping in new descriptions or a
 * new parent.
 */
using System;
using Quaneren.Core.Geometry;
using Quaneren.Core.Plotting;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.Visuals;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Plugin.Templates.UI.Presentation.Editor;
using Plugin.Templates.UI.Settings;
using Plugin.Templates.UI.TemplateEditing;
using SharpDX;
using Templates.Engine;
using Templates.Engine.Controls;
using Templates.Engine.Controls.Constraints;
using Templates.Engine.Controls.Enhancers;
using Templates.Engine.Controls.Adjusters;
using Templates.Engine.Controls.Expanders;
using Templates.Engine.Controls.Extenders;
using Templates.Engine.Controls.Modifiers;

namespace Plugin.Templates.UI.Presentation.Visuals
{
    public sealed class ControlVisual : VisibilityToggleVisual, IAvailabilityStateVisual, IHitTestableVisual
    {
        /// <summary>
        /// Stroke widths in element units, used only for the Active and Enabled states; Normal and
        /// Disabled defer to the view's stroke width.
        /// </summary>
        private const float ActiveControlStrokeThickness = 4;
        private const float AvailableControlStrokeThickness = 3;

        public ControlVisual(
            IEditor editor,
            ToolMap toolMap,
            TemplatePattern parent,
            global::Templates.Engine.Controls.Control control,
            IResourceLifetimeManager lifetimeManager,
            Matrix3x2 transform,
            RenderDescriptions renderDescriptions,
            VisualAvailabilityState state = VisualAvailabilityState.Normal,
            bool isHitTestable = true) : base(lifetimeManager, toolMap, transform, true)
        {
            Editor = editor;
            Parent = parent;
            Control = control;
            State = state;
            IsHitTestable = isHitTestable;

            // Control.GetBounds gives bounds relative to the parent pattern, so they are shifted
            // by the pattern's location to land in canvas space. For example, a parent at (10, 20)
            // moves a control box starting at (0, 5) to (10, 25).
            var transformation = new Transform2d();
            transformation.Translate(((Quaneren.Core.Pattern)parent).Location);
            Bounds = Control.GetBounds(parent).Transform(transformation).ToRectangleF();

            // The descriptions are added to the inherited collection rather than stored as they
            // are, so SetVisualState and With work on this visual's own RenderDescriptions.
            foreach (var description in renderDescriptions)
            {
                RenderDescriptions.Add(description);
            }
        }

        public TemplatePattern Parent { get; }

        /// <inheritdoc />
        public VisualAvailabilityState State { get; private set; }

        public IEditor Editor { get; }

        public global::Templates.Engine.Controls.Control Control { get; }

        public override Canvas Canvas => Editor.Canvas;

        /// <summary>
        /// Any element that is not a control gets -1. Controls always get the normal (not disabled)
        /// palette here.
        /// </summary>
        public override int GetBrushIndex<T>(T element)
        {
            if (!(element is Control control)) return -1;
            return GetBrushIndex(control, false);
        }

        /// <summary>
        /// The checks run in order and the first match wins, so a control matching several types
        /// gets the earlier brush. Any control type not listed throws instead of falling back to a
        /// default brush.
        /// </summary>
        private int GetBrushIndex(Control control, bool disabled)
        {
            TemplateBrush brushKind;
            if (control is Extender extender)
            {
                // An undetermined-path extender takes this brush whatever its ControlType, since
                // this check comes before the distance test.
                if (extender.IsUndeterminedPathExtender)
                {
                    brushKind = TemplateBrush.UndeterminedDirectionExtender;
                }
                else
                {
                    brushKind = extender.ControlType == ControlPositionerType.Distance ? TemplateBrush.ConstrainingDirectionExtender : TemplateBrush.DirectionExtender;
                }
            }
            else if (control is AngleConstraint)
            {
                brushKind = TemplateBrush.AngleConstraint;
            }
            else if (control is DirectionalConstraint)
            {
                brushKind = TemplateBrush.DirectionalConstraint;
            }
            else if (control is Adjuster)
            {
                brushKind = TemplateBrush.Adjuster;
            }
            else if (control is Expander)
            {
                brushKind = TemplateBrush.Expander;
            }
            else if (control is Enhancer)
            {
                brushKind = TemplateBrush.Enhancer;
            }
            else if (control is Modifier)
            {
                brushKind = TemplateBrush.Modifier;
            }
            else
            {
                throw new ArgumentOutOfRangeException($"Control type {control.GetType()} is unknown.");
            }


            // The same TemplateBrush key indexes either the disabled palette or the normal one, so
            // each control kind has a brush in both.
            return disabled ? Editor.Brushes.DisabledControls[brushKind] : Editor.Brushes.Controls[brushKind];
        }

        /// <summary>
        /// Returns false and changes nothing when the state is unchanged. Otherwise it returns true
        /// after updating every geometry and text element; other element types keep their brushes.
        /// </summary>
        public bool SetVisualState(VisualAvailabilityState state, SelectionStateRenderOption renderOption = SelectionStateRenderOption.Render)
        {
            if (State == state) return false;

            // State is stored before the elements are updated, so the brush lookups below already
            // see the new state.
            State = state;

            foreach (var description in RenderDescriptions)
            {
                switch (description.Element)
                {
                    case GeometryElement geometry:
                        geometry.Brush = GetBrushIndex(Control, state == VisualAvailabilityState.Disabled);

                        // Normal and Disabled switch back to the view's stroke width. Active (4)
                        // and Enabled (3) set a fixed width that is scaled with the element, so
                        // the active control stands out most.
                        switch (state)
                        {
                            case VisualAvailabilityState.Normal:
                            case VisualAvailabilityState.Disabled:
                                geometry.StrokeWidthOptions = GeometryStrokeWidthOptions.UseStrokeWidthFromView;
                                break;
                            case VisualAvailabilityState.Active:
                                geometry.StrokeWidth = ActiveControlStrokeThickness;
                                geometry.StrokeWidthOptions = GeometryStrokeWidthOptions.UseStrokeWidthFromElementScaled;
                                break;
                            case VisualAvailabilityState.Enabled:
                                geometry.StrokeWidth = AvailableControlStrokeThickness;
                                geometry.StrokeWidthOptions = GeometryStrokeWidthOptions.UseStrokeWidthFromElementScaled;
                                break;
                            default:
                                throw new ArgumentOutOfRangeException(nameof(state), state, null);
                        }

                        break;
                    case TextElement text:
                        text.Brush = GetBrushIndex(Control, state == VisualAvailabilityState.Disabled);
                        break;
                }
            }

            // DoNotRender lets a caller change many visuals and render the canvas once at the end.
            // Any unknown option throws after the elements have already been changed.
            switch (renderOption)
            {
                case SelectionStateRenderOption.Render:
                    Editor.Canvas.Render();
                    break;
                case SelectionStateRenderOption.DoNotRender:
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(renderOption), renderOption, null);
            }


            return true;
        }

        /// <summary>
        /// A null argument keeps the current value. Bounds are recomputed in the constructor, so
        /// passing another parent moves the new visual to that pattern's location.
        /// </summary>
        public ControlVisual With(RenderDescriptions descriptions = null, TemplatePattern parent = null)
        {
            var visual = new ControlVisual(Editor, ToolMap, parent ?? Parent, Control, LifetimeManager, Transform,
                descriptions ?? RenderDescriptions, State, IsHitTestable);

            return visual;
        }
    }
}
