/*
 * Builds and owns one ControlVisual for each control of a template pattern, held in five
 * dictionaries by control family: two-point controls, adjusters, expanders, enhancers and
 * modifiers. The main constructor fills them in a fixed order through the private Build methods.
 * Each Build method translates by the pattern's location and takes render descriptions from
 * ControlVisualBuilder, drawn with a brush from the brush map. The copy constructor instead
 * remakes every visual of an existing collection under a new transform and pattern. GetAllVisuals
 * walks the dictionaries in one order, which ForEach, the IsHitTestable setter and Dispose all go
 * through.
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
using Quaneren.Core.Plotting;
using Templates.Engine;
using Templates.Engine.Controls;
using Templates.Engine.Controls.Adjusters;
using Templates.Engine.Controls.Constraints;
using Templates.Engine.Controls.Enhancers;
using Templates.Engine.Controls.Expanders;
using Templates.Engine.Controls.Extenders;
using Templates.Engine.Controls.Modifiers;
using Templates.Engine.Utilities;
using Templates.Engine.Variables;
using Plugin.Templates.UI.Presentation.Editor;
using Plugin.Templates.UI.TemplateEditing;

namespace Plugin.Templates.UI.Presentation.Visuals
{
    public class ControlVisualCollection : IDisposable
    {
        /// <summary>
        /// Backing value for IsHitTestable. The private constructor writes it directly because no
        /// visuals exist yet to receive the flag.
        /// </summary>
        private bool _isHitTestable;

        /// <summary>
        /// Holds extenders, directional constraints and angle constraints, keyed by the control
        /// instance itself. FromControl sends every TwoPointControl here.
        /// </summary>
        private readonly Dictionary<Control, ControlVisual> _twoPointControls = new Dictionary<Control, ControlVisual>();
        /// <summary>
        /// Each family dictionary is filled with Add, so a control appearing twice in one family
        /// throws ArgumentException during construction.
        /// </summary>
        private readonly Dictionary<Control, ControlVisual> _expanders = new Dictionary<Control, ControlVisual>();
        private readonly Dictionary<Control, ControlVisual> _adjusters = new Dictionary<Control, ControlVisual>();
        private readonly Dictionary<Control, ControlVisual> _enhancers = new Dictionary<Control, ControlVisual>();
        private readonly Dictionary<Control, ControlVisual> _modifiers = new Dictionary<Control, ControlVisual>();

        #region ctor
        /// <summary>
        /// Builds visuals for every control of the pattern. Brushes and the hit-test flag are set
        /// first through the private constructor, then each family is added in turn: two-point
        /// controls, adjusters, expanders, enhancers, modifiers.
        /// </summary>
        public ControlVisualCollection(IEditor editor, IResourceLifetimeManager manager,
            ToolMap toolMap, VariableCollection variables, TemplatePattern pattern, BrushMap<TemplateBrush> brushes,
            float scaleFactor, bool isVisible, bool isHitTestable, bool isPatternVisible)
            : this(brushes, isHitTestable)
        {
            this.BuildTwoPointControlVisuals(editor, manager, toolMap, pattern, brushes, scaleFactor, isVisible, isHitTestable);
            this.BuildAdjusterVisuals(editor, manager, toolMap, pattern, brushes, scaleFactor, isVisible, isHitTestable);
            this.BuildExpanderVisuals(editor, manager, toolMap, pattern, brushes, scaleFactor, isVisible, isHitTestable);
            this.BuildEnhancerVisuals(editor, manager, toolMap, variables, pattern, brushes, scaleFactor, isVisible, isHitTestable);
            this.BuildModifierVisuals(editor, manager, toolMap, pattern, brushes, scaleFactor, isVisible, isHitTestable);

            // Runs only after all five families are built, so every render description of every
            // visual moves to the HiddenPattern rendering group when the pattern is hidden.
            if (!isPatternVisible) this.ForEach(c => c.RenderDescriptions.ForEach(r => r.RenderingGroup = TemplateRenderingGroups.HiddenPattern));
            // Assigning through the setter pushes the flag to every built visual, on top of the
            // value each visual was constructed with.
            this.IsHitTestable = isHitTestable;
        }


        /// <summary>
        /// Copy constructor. Each source visual is recreated with With, passing render descriptions
        /// built from the source visual's descriptions and the given transform, plus the new
        /// pattern. Keys are the same Control instances, so FromControl answers for the source's
        /// controls. The source collection and its visuals are left untouched and are not disposed
        /// here.
        /// </summary>
        public ControlVisualCollection(ControlVisualCollection collection, Matrix3x2 transform, TemplatePattern newPattern)
            : this(collection.Brushes, collection.IsHitTestable)
        {
            foreach (KeyValuePair<Control, ControlVisual> pair in collection._expanders)
            {
                ControlVisual visual = pair.Value;
                _expanders.Add(pair.Key, visual.With(new RenderDescriptions(visual.RenderDescriptions, transform), newPattern));
            }
            foreach (KeyValuePair<Control, ControlVisual> pair in collection._twoPointControls)
            {
                ControlVisual visual = pair.Value;
                _twoPointControls.Add(pair.Key, visual.With(new RenderDescriptions(visual.RenderDescriptions, transform), newPattern));
            }
            foreach (KeyValuePair<Control, ControlVisual> pair in collection._adjusters)
            {
                ControlVisual visual = pair.Value;
                _adjusters.Add(pair.Key, visual.With(new RenderDescriptions(visual.RenderDescriptions, transform), newPattern));
            }
            foreach (KeyValuePair<Control, ControlVisual> pair in collection._enhancers)
            {
                ControlVisual visual = pair.Value;
                _enhancers.Add(pair.Key, visual.With(new RenderDescriptions(visual.RenderDescriptions, transform), newPattern));
            }
            foreach (KeyValuePair<Control, ControlVisual> pair in collection._modifiers)
            {
                ControlVisual visual = pair.Value;
                _modifiers.Add(pair.Key, visual.With(new RenderDescriptions(visual.RenderDescriptions, transform), newPattern));
            }
        }

        /// <summary>
        /// Shared by both public constructors. It sets the field rather than the property because
        /// the dictionaries are still empty at this point.
        /// </summary>
        private ControlVisualCollection(BrushMap<TemplateBrush> brushes, bool isHitTestable)
        {
            this.Brushes = brushes;
            _isHitTestable = isHitTestable;
        }
        #endregion

        public bool IsHitTestable
        {
            get { return _isHitTestable; }
            set
            {
                // The getter reports only this last assigned value; it does not read back the
                // visuals' own flags.
                _isHitTestable = value;
                // Propagates to every visual in all five dictionaries through GetAllVisuals.
                this.ForEach(c => c.IsHitTestable = value);
            }
        }

        /// <summary>
        /// Kept so the copy constructor can pass the same brush map to the new collection.
        /// </summary>
        public BrushMap<TemplateBrush> Brushes { get; set; }

        /// <summary>
        /// Returns the live dictionary, so changes a caller makes alter this collection. Adjusters,
        /// enhancers and modifiers have no such accessor and are reached only through FromControl
        /// or GetAllVisuals.
        /// </summary>
        public Dictionary<Control, ControlVisual> TwoPointControls
        {
            get { return _twoPointControls; }
        }

        public Dictionary<Control, ControlVisual> Expanders
        {
            get { return _expanders; }
        }

        /// <summary>
        /// Chooses the dictionary by runtime type, testing TwoPointControl first. A control of a
        /// known family that was never built into this collection fails in the dictionary indexer
        /// with KeyNotFoundException. Only a control matching none of the five families reaches the
        /// ArgumentException.
        /// </summary>
        public ControlVisual FromControl(Control control)
        {
            if (control is TwoPointControl) return _twoPointControls[control];
            if (control is Adjuster) return _adjusters[control];
            if (control is Expander) return _expanders[control];
            if (control is Enhancer) return _enhancers[control];
            if (control is Modifier) return _modifiers[control];
            throw new ArgumentException("Control does not exist in the collection.");
        }

        /// <summary>
        /// Lazily flattens the render descriptions of every visual, in GetAllVisuals order.
        /// </summary>
        public IEnumerable<RenderDescription> GetAllRenderDescriptions()
        {
            return this.GetAllVisuals().SelectMany(c => c.RenderDescriptions);
        }

        /// <summary>
        /// Lazy iterator over the families in a fixed order: two-point controls, adjusters,
        /// expanders, enhancers, modifiers. Adding to or removing from a dictionary while it is
        /// being enumerated throws InvalidOperationException.
        /// </summary>
        public IEnumerable<ControlVisual> GetAllVisuals()
        {
            foreach (ControlVisual visual in _twoPointControls.Values) yield return visual;
            foreach (ControlVisual visual in _adjusters.Values) yield return visual;
            foreach (ControlVisual visual in _expanders.Values) yield return visual;
            foreach (ControlVisual visual in _enhancers.Values) yield return visual;
            foreach (ControlVisual visual in _modifiers.Values) yield return visual;
        }

        public void ForEach(Action<ControlVisual> action)
        {
            foreach (ControlVisual visual in this.GetAllVisuals())
            {
                action(visual);
            }
        }

        #region PRIVATE METHODS
        /// <summary>
        /// Adds extenders, then directional constraints, then angle constraints, all into
        /// _twoPointControls and all under one translation.
        /// </summary>
        private void BuildTwoPointControlVisuals(IEditor editor, IResourceLifetimeManager lifetimeManager,
            ToolMap toolMap, TemplatePattern pattern, BrushMap<TemplateBrush> brushes, float scaleFactor, bool isVisible, bool isHitTestable)
        {
            // Supplies settings and generation dependencies. Here it is used for extenders and
            // angle constraints, but not for directional constraints.
            ControlVisualGenerationContainer generationContainer = editor.GetVisualDependencies();

            TwoPointControlCollection controls = pattern.Controls.TwoPointControls;
            // Moves visuals from pattern space to canvas space. For example, a pattern at location
            // (10, 20) yields a translation of (10, 20).
            Matrix3x2 transform = Matrix3x2.Translation(pattern.Location.ToVector2());

            foreach (Extender extender in controls.GetExtenders())
            {
                // Undetermined-path takes precedence over distance. An extender that is both
                // undetermined-path and of Distance type gets the UndeterminedDirectionExtender
                // brush. Only extenders that are neither get the plain Extender brush.
                int brushIndex =
                    extender.IsUndeterminedPathExtender
                        ? brushes[TemplateBrush.UndeterminedDirectionExtender]
                        : extender.ControlType == ControlPositionerType.Distance
                            ? brushes[TemplateBrush.DistanceExtender]
                            : brushes[TemplateBrush.Extender];
                // The label comes from the editor's settings through GetControlLabel and is baked
                // into the render descriptions.
                RenderDescriptions renderDescriptions = ControlVisualBuilder.BuildExtenderRenderDescriptions(
                    generationContainer, extender, pattern, scaleFactor, transform,
                    ControlVisualBuilder.GetControlLabel(generationContainer.Settings, extender), brushIndex);
                _twoPointControls.Add(extender, new ControlVisual(editor, toolMap,
                                                                  pattern, extender, lifetimeManager, transform, renderDescriptions, VisualAvailabilityState.Normal, isHitTestable));
                // Visibility is applied after the visual is stored, looked up again by the same
                // key.
                _twoPointControls[extender].SetVisibility(isVisible);
            }

            foreach (DirectionalConstraint directionalConstraint in controls.GetDirectionalConstraints())
            {
                RenderDescriptions renderDescriptions = ControlVisualBuilder.
                    BuildDirectionalConstraintRenderDescriptions(transform, directionalConstraint, pattern, brushes[TemplateBrush.DirectionalConstraint]);
                _twoPointControls.Add(directionalConstraint, new ControlVisual(editor, toolMap,
                                                                               pattern, directionalConstraint, lifetimeManager, transform, renderDescriptions, VisualAvailabilityState.Normal, isHitTestable));
                _twoPointControls[directionalConstraint].SetVisibility(isVisible);
            }

            foreach (AngleConstraint angleConstraint in controls.GetAngleConstraints())
            {
                RenderDescriptions renderDescriptions = ControlVisualBuilder.
                    BuildAngleConstraintRenderDescriptions(generationContainer, transform, angleConstraint, pattern, scaleFactor, brushes[TemplateBrush.AngleConstraint]);
                _twoPointControls.Add(angleConstraint, new ControlVisual(editor, toolMap,
                                                                         pattern, angleConstraint, lifetimeManager, transform, renderDescriptions, VisualAvailabilityState.Normal, isHitTestable));
                _twoPointControls[angleConstraint].SetVisibility(isVisible);
            }
        }

        private void BuildAdjusterVisuals(IEditor editor, IResourceLifetimeManager lifetimeManager,
            ToolMap toolMap, TemplatePattern pattern, BrushMap<TemplateBrush> brushes, float scaleFactor, bool isVisible, bool isHitTestable)
        {
            ControlVisualGenerationContainer generationContainer = editor.GetVisualDependencies();

            Matrix3x2 transform = Matrix3x2.Translation(pattern.Location.ToVector2());
            // Each adjuster gets a builder chosen from ControlVisualBuilder, all drawn with the
            // single Adjuster brush.
            foreach (Adjuster adjuster in pattern.Controls.Adjusters)
            {
                // The builder is looked up by the adjuster's exact runtime type, not by a base
                // type.
                Func<ControlVisualGenerationContainer, Adjuster, TemplatePattern, Matrix3x2, int, float, RenderDescriptions> renderer =
                    ControlVisualBuilder.AdjusterVisualBuilders[adjuster.GetType()];
                RenderDescriptions renderDescriptions = renderer(generationContainer, adjuster, pattern, transform, brushes[TemplateBrush.Adjuster], scaleFactor);
                _adjusters.Add(adjuster, new ControlVisual(editor, toolMap,
                                                           pattern, adjuster, lifetimeManager, transform, renderDescriptions, VisualAvailabilityState.Normal, isHitTestable));
                _adjusters[adjuster].SetVisibility(isVisible);
            }
        }

        private void BuildEnhancerVisuals(IEditor editor, IResourceLifetimeManager lifetimeManager,
            ToolMap toolMap, VariableCollection variables, TemplatePattern pattern, BrushMap<TemplateBrush> brushes,
            float scaleFactor, bool isVisible, bool isHitTestable)
        {
            ControlVisualGenerationContainer generationContainer = editor.GetVisualDependencies();

            Matrix3x2 transform = Matrix3x2.Translation(pattern.Location.ToVector2());
            // Same flow as adjusters, except this is the only family whose builders also receive
            // the VariableCollection.
            foreach (Enhancer enhancer in pattern.Controls.Enhancers)
            {
                // Looked up by the enhancer's exact runtime type.
                Func<ControlVisualGenerationContainer, VariableCollection, Enhancer, TemplatePattern, Matrix3x2, int, float, RenderDescriptions> renderer =
                    ControlVisualBuilder.EnhancerVisualBuilders[enhancer.GetType()];
                RenderDescriptions renderDescriptions = renderer(generationContainer, variables, enhancer, pattern, transform, brushes[TemplateBrush.Enhancer], scaleFactor);
                _enhancers.Add(enhancer, new ControlVisual(editor, toolMap,
                                                           pattern, enhancer, lifetimeManager, transform, renderDescriptions, VisualAvailabilityState.Normal, isHitTestable));
                _enhancers[enhancer].SetVisibility(isVisible);
            }
        }

        private void BuildExpanderVisuals(IEditor editor, IResourceLifetimeManager lifetimeManager,
            ToolMap toolMap, TemplatePattern pattern, BrushMap<TemplateBrush> brushes, float scaleFactor, bool isVisible, bool isHitTestable)
        {
            ControlVisualGenerationContainer generationContainer = editor.GetVisualDependencies();

            Matrix3x2 transform = Matrix3x2.Translation(pattern.Location.ToVector2());
            // Expanders all share one builder method instead of a per-type builder table.
            foreach (Expander expander in pattern.Controls.Expanders)
            {
                RenderDescriptions renderDescriptions = ControlVisualBuilder
                    .BuildExpanderRenderDescriptions(generationContainer, expander, pattern, transform, scaleFactor, brushes[TemplateBrush.Expander]);
                _expanders.Add(expander, new ControlVisual(editor, toolMap,
                                                           pattern, expander, lifetimeManager, transform, renderDescriptions, VisualAvailabilityState.Normal, isHitTestable));
                _expanders[expander].SetVisibility(isVisible);
            }
        }

        private void BuildModifierVisuals(IEditor editor, IResourceLifetimeManager lifetimeManager,
            ToolMap toolMap, TemplatePattern pattern, BrushMap<TemplateBrush> brushes, float scaleFactor, bool isVisible, bool isHitTestable)
        {
            ControlVisualGenerationContainer generationContainer = editor.GetVisualDependencies();

            Matrix3x2 transform = Matrix3x2.Translation(pattern.Location.ToVector2());
            // Builders are chosen by the modifier's exact runtime type and all use the Modifier
            // brush.
            foreach (Modifier modifier in pattern.Controls.Modifiers)
            {
                Func<ControlVisualGenerationContainer, Modifier, TemplatePattern, Matrix3x2, int, float, RenderDescriptions> renderer =
                    ControlVisualBuilder.ModifierVisualBuilders[modifier.GetType()];
                RenderDescriptions renderDescriptions = renderer(generationContainer, modifier, pattern, transform, brushes[TemplateBrush.Modifier], scaleFactor);
                _modifiers.Add(modifier, new ControlVisual(editor, toolMap,
                                                           pattern, modifier, lifetimeManager, transform, renderDescriptions, VisualAvailabilityState.Normal, isHitTestable));
                _modifiers[modifier].SetVisibility(isVisible);
            }
        }
        #endregion

        /// <summary>
        /// Visuals are disposed before the dictionaries are cleared, since clearing first would
        /// leave ForEach nothing to walk. Brushes and the hit-test flag are kept, and the emptied
        /// collection enumerates nothing afterwards.
        /// </summary>
        public void Dispose()
        {
            this.ForEach(c => c.Dispose());
            _adjusters.Clear();
            _expanders.Clear();
            _twoPointControls.Clear();
            _enhancers.Clear();
            _modifiers.Clear();
        }
    }
}
