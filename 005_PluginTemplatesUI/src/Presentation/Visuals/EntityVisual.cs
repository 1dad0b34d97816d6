/*
 * EntityVisual draws one Entity in the editor. It stores its render descriptions and grows its
 * bounds to cover each element. Its brush comes from the tool mapped to the entity's layer, and it
 * switches to the disabled-tool brush and a different stroke width as the availability state
 * changes. EntityVisualDictionary keys visuals by entity, can share existing visuals or remake
 * them under a new transform, and disposes all of them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using SharpDX;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.Visuals;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Quaneren.Core.Entities;
using Quaneren.Core.Plotting;
using Plugin.Templates.UI.TemplateEditing;


namespace Plugin.Templates.UI.Presentation.Visuals
{
    public sealed class EntityVisual : VisibilityToggleVisual,
        IAvailabilityStateVisual, IHitTestableVisual
    {
        /// <summary>
        /// Stroke widths used together with UseStrokeWidthFromElementScaled for the Active and
        /// Enabled states.
        /// </summary>
        private const float ActiveEntityStrokeThickness = 3f;
        private const float AvailableEntityStrokeThickness = 1.5f;

        /// <summary>
        /// Adds each render description in order and unions each element's bounds into Bounds.
        /// </summary>
        public EntityVisual(IEditor editor, Entity entity, IResourceLifetimeManager lifetimeManager,
            Matrix3x2 transform, IEnumerable<RenderDescription> renderDescriptions, ToolMap toolMap, bool isHitTestable = true)
            : base(lifetimeManager, toolMap, transform, true)
        {
            this.Editor = editor;
            this.Entity = entity;
            this.IsHitTestable = isHitTestable;

            foreach (RenderDescription renderDescription in renderDescriptions)
            {
                this.RenderDescriptions.Add(renderDescription);
                this.Bounds = this.Bounds.Union(renderDescription.Element.Bounds, 1);
            }
        }

        /// <summary>
        /// Copy constructor. The base takes the resource visual and the new transform, while State
        /// and the hit-test flag are carried over from the resource.
        /// </summary>
        public EntityVisual(IEditor editor, Entity entity, EntityVisual resource, Matrix3x2 transform, ToolMap toolMap)
            : base(toolMap, resource, transform, true)
        {
            this.Editor = editor;
            this.Entity = entity;
            this.State = resource.State;
            this.IsHitTestable = resource.IsHitTestable;
        }

        public VisualAvailabilityState State { get; private set; }

        public IEditor Editor { get; private set; }

        public Entity Entity { get; private set; }

        public override Canvas Canvas
        {
            get { return this.Editor.Canvas; }
        }

        /// <summary>
        /// Returns -1 for any element that is not an Entity. Otherwise it returns the normal,
        /// non-disabled tool brush.
        /// </summary>
        public override int GetBrushIndex<T>(T element)
        {
            var entity = element as Entity;
            if (entity == null) return -1;

            return this.GetToolBrushIndex(entity, false);
        }

        /// <summary>
        /// Returns -1 when the entity's layer has no tool in the ToolMap, or when that tool has no
        /// entry in the chosen brush map. Disabled selects DisabledTools; otherwise Tools is used.
        /// </summary>
        private int GetToolBrushIndex(Entity entity, bool disabled)
        {
            if (!this.ToolMap.ContainsKey(entity.Layer)) return -1;

            Tool tool = this.ToolMap[entity.Layer];
            if (disabled)
            {
                if (!this.Editor.Brushes.DisabledTools.ContainsKey(tool)) return -1;
                return this.Editor.Brushes.DisabledTools[tool];
            }
            else
            {
                if (!this.Editor.Brushes.Tools.ContainsKey(tool)) return -1;
                return this.Editor.Brushes.Tools[tool];
            }
        }


        /// <summary>
        /// Returns false and changes nothing, including no redraw, when the state is unchanged.
        /// Otherwise it reassigns brush and stroke on every GeometryElement, skipping other element
        /// types, and returns true whether or not it renders.
        /// </summary>
        public bool SetVisualState(VisualAvailabilityState state, SelectionStateRenderOption renderOption = SelectionStateRenderOption.Render)
        {
            if (this.State == state)
                return false;

            this.State = state;
            foreach (RenderDescription description in this.RenderDescriptions)
            {
                var element = description.Element as GeometryElement;
                if (element == null) continue;
                // Only the Disabled state uses the disabled-tool brush; every other state uses the
                // normal tool brush.
                element.Brush = this.GetToolBrushIndex(this.Entity, state == VisualAvailabilityState.Disabled);

                switch (state)
                {
                    case VisualAvailabilityState.Normal:
                    case VisualAvailabilityState.Disabled:
                        // Normal and Disabled go back to the view's stroke width. StrokeWidth
                        // keeps whatever value an earlier state set.
                        element.StrokeWidthOptions = GeometryStrokeWidthOptions.UseStrokeWidthFromView;
                        break;
                    case VisualAvailabilityState.Active:
                        element.StrokeWidth = ActiveEntityStrokeThickness;
                        element.StrokeWidthOptions = GeometryStrokeWidthOptions.UseStrokeWidthFromElementScaled;
                        break;
                    case VisualAvailabilityState.Enabled:
                        // Make available entity stroke thin
                        element.StrokeWidth = AvailableEntityStrokeThickness;
                        element.StrokeWidthOptions = GeometryStrokeWidthOptions.UseStrokeWidthFromElementScaled;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException("state", state, null);
                }
            }

            // With DoNotRender the canvas is not redrawn, so the caller must render for the change
            // to appear.
            switch (renderOption)
            {
                case SelectionStateRenderOption.Render:
                    this.Editor.Canvas.Render();
                    break;
                case SelectionStateRenderOption.DoNotRender:
                    return true;
                default:
                    throw new ArgumentOutOfRangeException("renderOption", renderOption, null);
            }

            return true;
        }

        /// <summary>
        /// Overrides the brush on every geometry element without changing State. A later
        /// SetVisualState call with a different state replaces this brush with the tool brush.
        /// </summary>
        public void SetBrush(int brush)
        {
            foreach (RenderDescription description in this.RenderDescriptions)
            {
                RenderElement element = description.Element;
                if (element == null) continue;
                var geometryElement = element as GeometryElement;
                if (geometryElement != null) geometryElement.Brush = brush;
            }
        }
    }


    /// <summary>
    /// Maps each Entity to its visual, which lets the dictionary supply render descriptions and
    /// dispose every visual together.
    /// </summary>
    public class EntityVisualDictionary : Dictionary<Entity, EntityVisual>, IDisposable
    {
        public EntityVisualDictionary()
        {
        }

        /// <summary>
        /// Holds the same visual instances as the source, keyed by each visual's Entity, not
        /// copies. Disposing either dictionary disposes those shared visuals.
        /// </summary>
        public EntityVisualDictionary(EntityVisualDictionary dictionary)
        {
            this.AddRange(dictionary.Values);
        }

        /// <summary>
        /// Creates new visuals through the EntityVisual copy constructor with the given transform,
        /// keeping the source's keys.
        /// </summary>
        public EntityVisualDictionary(EntityVisualDictionary dictionary, Matrix3x2 transform)
        {
            foreach (KeyValuePair<Entity, EntityVisual> pair in dictionary)
            {
                EntityVisual visual = pair.Value;
                this.Add(pair.Key,
                    new EntityVisual(visual.Editor, visual.Entity, visual, transform, visual.ToolMap));
            }
        }

        /// <summary>
        /// Uses Add, so an entity already present throws ArgumentException.
        /// </summary>
        public void AddRange(IEnumerable<EntityVisual> visuals)
        {
            foreach (EntityVisual visual in visuals)
            {
                this.Add(visual.Entity, visual);
            }
        }

        public IEnumerable<RenderDescription> GetRenderDescriptions()
        {
            return this.Values.SelectMany(value => value.RenderDescriptions);
        }

        /// <summary>
        /// Disposes each visual but leaves the entries in the dictionary.
        /// </summary>
        public void Dispose()
        {
            foreach (EntityVisual value in this.Values) value.Dispose();
        }
    }
}
