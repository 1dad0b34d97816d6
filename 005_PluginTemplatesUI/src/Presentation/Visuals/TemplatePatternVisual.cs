/*
 * Builds and tracks the canvas visual for one template pattern in a template definition. The
 * abstract builder creates the render descriptions for the pattern: perimeter, entities,
 * centermark, template points and control visuals. It either builds them from the pattern or
 * copies them from an existing visual, then grows the bounds to cover every control. The sealed
 * visual adds selection and variables-applied state on top of that. It shows the centermark and
 * template points only while the pattern is selected, and it includes the original entity visuals
 * in its render set only while variables are applied. Flags from the helper are set after the
 * builder has already run.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Quaneren.Core.Entities.Extensions;
using Quaneren.Core.Geometry;
using Quaneren.Core.Nesting;
using Quaneren.Core.Plotting;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.Visuals;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.Rendering.Extensions;
using GalaSoft.MvvmLight;
using Plugin.Templates.UI.Presentation.Editor;
using Plugin.Templates.UI.Presentation.Visuals;
using Plugin.Templates.UI.TemplateEditing;
using SharpDX;
using Templates.Engine;
using Templates.Engine.Variables;

namespace Plugin.Templates.UI.Presentation.Visuals
{
    /// <summary>
    /// Defines a view-specific class that contains additional information
    /// about a template pattern available in a template definition.
    /// </summary>
    public sealed class TemplatePatternVisual : TemplatePatternVisualBuilder, ISelectableVisual
    {
        /// <summary>
        /// Changed only through SetSelectionState, which returns early on an unchanged value so no
        /// redraw or event happens.
        /// </summary>
        private bool _isSelected;
        /// <summary>
        /// Read by AllRenderDescriptions: while false, the original entity visuals are left out of
        /// the enumerated set. It stays false while the builder constructor runs.
        /// </summary>
        private bool _variablesApplied;
        /// <summary>
        /// Initializes a new instance of the <see cref="TemplatePatternVisual"/> class.
        /// </summary>
        public TemplatePatternVisual(IEditor editor, IResourceLifetimeManager lifetimeManager, TemplateDefinition templateDefinition, TemplatePattern pattern,
            EntityVisualDictionary originalEntities, TemplatePatternVisualHelper helper)
            : base(editor, lifetimeManager, templateDefinition, pattern, originalEntities ?? new EntityVisualDictionary(), 
                  helper.ShowSeams, helper.ScaleFactor)
        {
            // Both flags must be set before SetVisibility or SetSelectionStateVisuals run, because
            // those read IsSelected.
            _isSelected = helper.IsSelected;
            _variablesApplied = helper.VariablesApplied;
            if (!helper.IsVisible)
            {
                // A hidden pattern still shows its centermark if the helper marks it selected,
                // because SetVisibility resets the centermark from IsSelected.
                SetVisibility(false);
            }
            else
            {
                SetSelectionStateVisuals(_isSelected);
            }
        }
        /// <summary>
        /// Copies its visuals from an existing builder instead of rebuilding them; hit-testability
        /// is inherited from that source visual.
        /// </summary>
        public TemplatePatternVisual(IEditor editor, TemplateDefinition templateDefinition, TemplatePattern pattern, TemplatePatternBaseVisualBuilder visual,
            EntityVisualDictionary originalEntities, TemplatePatternVisualHelper helper)
            : base(editor, templateDefinition, pattern, visual, originalEntities ?? new EntityVisualDictionary(), helper.ShowSeams)
        {
            _isSelected = helper.IsSelected;
            _variablesApplied = helper.VariablesApplied;
            IsHitTestable = visual.IsHitTestable;
            if (!helper.IsVisible)
            {
                SetVisibility(false);
            }
            else
            {
                SetSelectionStateVisuals(_isSelected);
            }
        }

        /// <summary>
        /// A lazy iterator, so VariablesApplied and every collection are read each time it is
        /// enumerated, not once. The order is: own descriptions, entities, originals (when
        /// variables are applied), controls, then template points.
        /// </summary>
        public override IEnumerable<RenderDescription> AllRenderDescriptions
        {
            get
            {
                foreach ( RenderDescription base_desc in this.RenderDescriptions )
                    yield return base_desc;

                foreach (var vis in this.EntityVisuals.Values)
                {
                    var rds = vis.RenderDescriptions;

                    foreach ( RenderDescription rd in rds )
                        yield return rd;
                }
                if (this.VariablesApplied)
                {
                    foreach (var vis in this.OriginalEntityVisuals.Values)
                    {
                        var rds = vis.RenderDescriptions;

                        foreach ( RenderDescription rd in rds )
                            yield return rd;

                    }
                }
                foreach (var rd in this.ControlVisuals.GetAllRenderDescriptions())
                    yield return rd;

                foreach (var pointVisual in this.TemplatePointVisuals.Values)
                {
                    var rds = pointVisual.RenderDescriptions;
                    foreach (var rd in rds)
                        yield return rd;
                }
            }
        }

        /// <summary>
        /// Applies one visibility state to every visual in the sequence; an empty sequence does
        /// nothing.
        /// </summary>
        private static void SetVisualVisibility(IEnumerable<VisibilityToggleVisual> visuals, bool state)
        {
            foreach (VisibilityToggleVisual visual in visuals)
            {
                visual.SetVisibility(state);
            }
        }

        public override void SetVisibility(bool show)
        {

            // Every description, including original entities when variables are applied, is then
            // moved to the HiddenPattern rendering group when hidden, or back to no group when
            // shown.
            base.SetVisibility(show);

            this.AllRenderDescriptions.ForEach(r => r.RenderingGroup = show ? null : TemplateRenderingGroups.HiddenPattern);
            // The centermark tracks selection rather than the show argument, so it stays visible
            // on a hidden but selected pattern.
            CentermarkDescription.IsVisible = this.IsSelected;
        }

        /// <summary>
        /// Pattern fills always use the transparent brush.
        /// </summary>
        public override int CurrentFillBrushIndex =>
            this.Editor.Brushes.Common[TemplateBrush.Transparent];

        /// <summary>
        /// With Render, the canvas is redrawn before IsSelectedChanged fires. With DoNotRender,
        /// only the event fires, so several changes can share one later redraw. For any other
        /// option value, the state and visuals are already updated when the exception is thrown.
        /// </summary>
        public void SetSelectionState(bool state, SelectionStateRenderOption renderOption = SelectionStateRenderOption.Render)
        {
            if (_isSelected == state) return;

            _isSelected = state;
            SetSelectionStateVisuals(state);

            switch (renderOption)
            {
                case SelectionStateRenderOption.Render:
                    this.Editor.Canvas.Render();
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
        /// Shows the centermark and each template point visual when selected, and hides them
        /// otherwise.
        /// </summary>
        private void SetSelectionStateVisuals(bool state)
        {
            CentermarkDescription.IsVisible = state; 
            SetVisualVisibility(TemplatePointVisuals.Values, state);
        }

        public void ToggleSelectionState(SelectionStateRenderOption renderOption = SelectionStateRenderOption.Render)
        {
            SetSelectionState(!_isSelected, renderOption);
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            // The setter always uses the Render option, so each assignment that changes the value
            // redraws the canvas.
            set { SetSelectionState(value); }
        }
        
        public event EventHandler IsSelectedChanged;

        private void OnIsSelectedChanged()
        {
            IsSelectedChanged?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// Only raises VariablesAppliedChanged; it neither redraws nor adds or removes any render
        /// description itself.
        /// </summary>
        public void SetVariableState(bool state)
        {
            if (_variablesApplied == state) return;
            _variablesApplied = state;
            OnVariablesAppliedChanged();
        }

        public void ToggleVariableState()
        {
            SetVariableState(!_variablesApplied);
        }

        public bool VariablesApplied
        {
            get { return _variablesApplied; }
            set { SetVariableState(value); }
        }

        public event EventHandler VariablesAppliedChanged;

        private void OnVariablesAppliedChanged()
        {
            VariablesAppliedChanged?.Invoke(this, new EventArgs());
        }
    }
    /// <summary>
    /// Defines a class for building an <see cref="TemplatePatternVisual"/> object
    /// </summary>
    public abstract class TemplatePatternVisualBuilder : TemplatePatternBaseVisualBuilder
    {
        /// <summary>
        /// Editor and Pattern are assigned first because Canvas, the brush overrides, Location and
        /// PerimeterType all read them during the build steps below.
        /// </summary>
        protected TemplatePatternVisualBuilder(IEditor editor, IResourceLifetimeManager lifetimeManager, TemplateDefinition templateDefinition,
            TemplatePattern pattern, EntityVisualDictionary originalEntities, bool showSeams, float scaleFactor)
            : base(lifetimeManager, new TemplatesVisualDependencyContainer(templateDefinition), GetTransform(pattern))
        {
            this.Editor = editor ?? throw new ArgumentNullException(nameof(editor));
            this.Pattern = pattern ?? throw new ArgumentNullException(nameof(pattern));
            
            this.OriginalEntityVisuals = originalEntities;

            // Original entity descriptions are added here directly. AllRenderDescriptions cannot
            // supply them at this point, because the derived _variablesApplied is still false
            // while this constructor runs.
            foreach (var v in OriginalEntityVisuals)
            {
                Canvas.AddRenderDescriptions(v.Value.RenderDescriptions);
            }

            // The perimeter with notches is computed once and shared by the perimeter and entity
            // builds.
            Quaneren.Core.Nesting.Pattern.PerimeterResult perimeter = pattern.GetPerimeterWithNotches();

            BuildPerimeterDescriptions(perimeter);
            BuildEntityDescriptions(editor, perimeter, pattern, showSeams);
            BuildCentermarkDescription(new Size2F(6f, 6f), editor.Brushes.Common[TemplateBrush.Centermark], -1);
            BuildTemplatePoints(editor, lifetimeManager, templateDefinition.ToolMap, pattern.TemplatePoints);

            TemplateDefinition templateDef = templateDefinition;
            // The template's basic data and global variables are merged, and the result is passed
            // to the control visuals.
            VariableCollection combinedVariables =
                VariableCollection.GetCombinedVariables(templateDef.Template.BasicData, templateDef.Template.GlobalVariables);
            ControlVisuals = new ControlVisualCollection(editor, lifetimeManager,
                templateDefinition.ToolMap, combinedVariables, 
                pattern, editor.Brushes.Controls, scaleFactor, true, true, true);
            // Must run after ControlVisuals is created; it widens Bounds so a point over a control
            // outside the perimeter still falls inside this visual's bounds.
            IncludeControlBounds();
        }

        /// <summary>
        /// Reuses the control visuals of the given visual under this pattern's transform, then adds
        /// everything to the canvas in one pass.
        /// </summary>
        protected TemplatePatternVisualBuilder(IEditor editor, TemplateDefinition templateDefinition, TemplatePattern pattern,
            TemplatePatternBaseVisualBuilder visual, EntityVisualDictionary originalEntities, bool showSeams)
            : base(new TemplatesVisualDependencyContainer(templateDefinition), visual, GetTransform(pattern))
        {
            // The pattern is checked before it is passed to the ControlVisualCollection copy
            // below.
            if (pattern == null) throw new ArgumentNullException(nameof(pattern));

            ControlVisuals = new ControlVisualCollection(visual.ControlVisuals, this.Transform, pattern);
            this.Editor = editor ?? throw new ArgumentNullException(nameof(editor));
            this.Pattern = pattern;

            this.OriginalEntityVisuals = originalEntities;
            
            foreach (var v in OriginalEntityVisuals)
            {
                this.Editor.Canvas.AddRenderDescriptions(v.Value.RenderDescriptions);
            }

            // Only entities that are seams of this pattern are affected; their descriptions are
            // shown or hidden according to showSeams.
            this.EntityVisuals.ForEach(
                v => 
                {
                    if (v.Key.IsSeamEntity(pattern))
                        v.Value.RenderDescriptions.ForEach(r => r.IsVisible = showSeams);
                });

            // Runs while _variablesApplied is still false, so original entity descriptions are not
            // added twice.
            AddAllRenderDescriptionsToCanvas();
            IncludeControlBounds();
        }

        /// <summary>
        /// Rotates about the origin first and then moves to Location. Under SharpDX's row-vector
        /// order, a rotation of π/2 radians and a location of (10,0) take point (1,0) to (0,1) and
        /// then to (10,1).
        /// </summary>
        private static Matrix3x2 GetTransform(TemplatePattern pattern)
        {
            return Matrix3x2.Rotation((float)pattern.Rotation) * Matrix3x2.Translation(pattern.Location.ToVector2());
        }

        public IEditor Editor { get; }

        public override Canvas Canvas => Editor.Canvas;
        
        protected override int BoxPerimeterBrushIndex => Editor.Brushes.Common[TemplateBrush.BoxPerimeter];
        
        public TemplatePattern Pattern { get; }
        
        protected override Point2d Location => Pattern.Location;
        
        protected override Quaneren.Core.PerimeterType PerimeterType => Pattern.PerimeterType;

        public EntityVisualDictionary OriginalEntityVisuals { get; protected set; }

        protected override Poly2d GetBoxPerimeter() => Pattern.GetNestingBoxPerimeter();

        /// <summary>
        /// Returns -1 when the entity's layer has no tool in the tool map, or when that tool has no
        /// brush in the editor.
        /// </summary>
        protected override int GetToolBrushIndex(Quaneren.Core.Entities.Entity entity)
        {
            if (!ToolMap.ContainsKey(entity.Layer)) return -1;

            Tool tool = ToolMap[entity.Layer];
            if (!Editor.Brushes.Tools.ContainsKey(tool)) return -1;

            return Editor.Brushes.Tools[tool];
        }

        private void AddAllRenderDescriptionsToCanvas()
        {
            Canvas.AddRenderDescriptions(AllRenderDescriptions);
        }

        /// <summary>
        /// Unions the current Bounds with each control visual's bounds in turn.
        /// </summary>
        private void IncludeControlBounds()
        {
            foreach (ControlVisual controlVisual in ControlVisuals.GetAllVisuals())
            {
                Bounds = Bounds.Union(controlVisual.Bounds);
            }
        }
    }
}
