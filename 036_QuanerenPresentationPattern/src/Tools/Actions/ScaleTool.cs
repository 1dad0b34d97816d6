/*
 * Replaces the selected entities with scaled copies, using an X and a Y factor applied either
 * about the origin or about each entity's own bounds centre. The constructor seeds the backing
 * fields from persisted settings, and Cleanup writes them back. Every property setter updates its
 * field and calls RebuildVisualPreview, which caches the scaled copies made by GetScaledEntities,
 * ScaleEntity and TransformEntity in that order; Accept reuses that cache or recomputes it. A
 * target arc length can drive the factors: it comes from the single selected continuous entity, or
 * from a "length entity" the user clicks among several selected ones, which hover and dash effects
 * on the canvas mark.
 */
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using Quaneren.Core.Patterns;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.Rendering.Parameters;
using Quaneren.Presentation.Pattern.Actions;
using Quaneren.Presentation.Pattern.Parameters;
using Quaneren.Presentation.Pattern.States;
using Quaneren.Presentation.Pattern.Tools.Selectors;
using SharpDX.Direct2D1;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace Quaneren.Presentation.Pattern.Tools.Actions
{
    [System.Reflection.Obfuscation(Exclude = true)]
    public sealed class ScaleTool : EditingTool
    {
        /// <summary>
        /// Entity whose arc length feeds NewElementLength when several entities are selected; only
        /// a ContinuousEntity is ever assigned, and null means GetSelectedEntityForLength falls
        /// back to the single selected entity.
        /// </summary>
        private Quaneren.Core.Entities.Entity _lengthEntity = null;
        /// <summary>
        /// Holds the render descriptions currently drawn with the hover dash pattern, so
        /// ClearStrokeEffect can restore and empty exactly those.
        /// </summary>
        private readonly RenderDescriptions _renderDescriptionsHovered = new RenderDescriptions();
        /// <summary>
        /// Same role as the hover collection, but for the dashed outline of the chosen length
        /// entity.
        /// </summary>
        private readonly RenderDescriptions _renderDescriptionsSelected = new RenderDescriptions();
        /// <summary>
        /// Hides the base Settings with the tool-specific type; it is the source and the
        /// destination of the persisted field values.
        /// </summary>
        public new ScaleToolSettings Settings { get; }

        public ScaleTool(IEditor editor) : base(editor, "https://help.vendor.example/docs/patternsmith-11/pattern-editor/design-tab/action-tools/scale/", EditingToolFlags.ChangePanelContent | EditingToolFlags.ChangePanelContentToThis | EditingToolFlags.DeselectUnusableEntityTypes | EditingToolFlags.AllowEntitySelection | EditingToolFlags.DimUnusableEntityTypes, int.MaxValue, SelectionVisibilityFlags.GeometryPointsExceptHandles)
        {
            Settings = this.GetSettings<ScaleToolSettings>(true);

            // The press handler only records a ButtonPressed state; the release handler acts only
            // when that state is present, so both registrations are needed for a click to select a
            // length entity.
            ProfileManager.AddProfiles(SelectLengthEntityPressedProfiles, new Action<ProfileData>(SelectLengthEntityPressed));
            ProfileManager.AddProfiles(SelectLengthEntityReleasedProfiles, new Action<ProfileData>(SelectLengthEntityReleased));
            // Unsubscribed in Cleanup; a new delegate over the same method and target compares
            // equal, so the removal matches this subscription.
            this.SelectionAssistant.ClosestEntityChanged += new EventHandler(this.SelectionAssistant_ClosestEntityChanged);
            this.SelectionAssistant.InstallDefaultSelectionActions(this);

            // Display no selection center point.
            SelectionCenterPoint.IsEnabled = false;

            InstallAction(new Quaneren.Presentation.Pattern.Actions.CutEntities(editor, false));
            InstallAction(new Quaneren.Presentation.Pattern.Actions.CopyEntities(editor, false));
            InstallAction(new Quaneren.Presentation.Pattern.Actions.PasteEntities(editor, false));
            InstallAction(new Quaneren.Presentation.Pattern.Actions.ClearPseudoClipboard(editor, false));
            InstallAction(new RemoveEntities(editor));
            InstallAction(new BreakAtCorners(editor));
            InstallAction(new FlipEntitiesHorizontal(editor));
            InstallAction(new FlipEntitiesVertical(editor));

            // Fields are written directly rather than through the properties, so no preview
            // rebuild or change notification fires for each one; a single rebuild follows.
            _isRelativeScaling = Settings.IsRelativeScaling;
            _factorX = Settings.FactorX;
            _factorY = Settings.FactorY;
            _linkScaleFactors = Settings.LinkScaleFactors;
            _isShowingPreview = Settings.IsShowingPreview;
            _isAutomaticallyClosing = Settings.IsAutomaticallyClosing;

            RebuildVisualPreview();
        }

        public override void Cleanup()
        {
            // Effects are cleared before the base cleanup so the hovered and selected geometry get
            // their normal stroke and full opacity back.
            ClearHoveredEffect();
            ClearSelectedEffect();
            this.SelectionAssistant.ClosestEntityChanged -= new EventHandler(this.SelectionAssistant_ClosestEntityChanged);

            // Persisting the current values here means the next instance of the tool starts from
            // these values in its constructor.
            Settings.IsRelativeScaling = _isRelativeScaling;
            Settings.FactorX = _factorX;
            Settings.FactorY = _factorY;
            Settings.LinkScaleFactors = _linkScaleFactors;
            Settings.IsShowingPreview = _isShowingPreview;
            Settings.IsAutomaticallyClosing = _isAutomaticallyClosing;

            base.Cleanup();
        }

        #region Properties
        public override string Name => Quaneren.Presentation.Core.Properties.Resources.ScaleTool;

        public override string Description => Quaneren.Presentation.Core.Properties.Resources.ScaleToolDescription;

        public override string ImageName => "Scale";

        protected override bool IsEntityTypeUsable(Quaneren.Core.Entities.Entity entity)
        {
            // All types of entities.
            return true;
        }

        /// <inheritdoc/>
        public override SelectionAssistantConfiguration GetSelectionAssistantConfiguration()
        {
            // The detection range is borrowed from the selector tool's settings, so hover
            // detection here uses the same distance as that tool.
            var settings = this.GetSettings<SelectorToolSettings>(true);
            return new SelectionAssistantConfiguration
            {
                AssistantMode = SelectionAssistantMode.DetectionOnly,
                EntityDetectionRange = settings.EntityDetectionRange,

                FilterFunction = IsEntityTypeUsable,
                DetectInteractivePoints = false,
            };
        }

        /// <summary>
        /// Resizes the elements according to the factor relative to the element’s midpoint.
        /// </summary>
        public bool IsRelativeScaling
        {
            get => _isRelativeScaling;
            set
            {
                Set(() => IsRelativeScaling, ref _isRelativeScaling, value);
                // No AcceptCommand refresh is needed because CanAccept does not depend on the
                // scaling mode, but the preview must move its geometry.
                RebuildVisualPreview();
            }
        }
        private bool _isRelativeScaling;

        /// <summary>
        /// The label for <see cref="FactorX"/>. Null when <see cref="LinkScaleFactors"/> is true.
        /// </summary>
        public string FactorXLabel => _linkScaleFactors ? null : Quaneren.Presentation.Core.Properties.Resources.XColonLabel;

        /// <summary>
        /// The factor of the scaling along the X axis.
        /// </summary>
        public double FactorX
        {
            get => _factorX;
            set
            {
                Set(() => FactorX, ref _factorX, value);

                if (GetSelectedEntityForLength() is Quaneren.Core.Entities.ContinuousEntity entity)
                {
                    // Written through the field, not the NewElementLength setter, because that
                    // setter would overwrite both factors. Example: an arc length of 40 with a
                    // factor of 1.5 gives 60.
                    Set(() => NewElementLength, ref _newElementLength, entity.GetArcLength() * _factorX);
                }

                AcceptCommand.RaiseCanExecuteChanged();
                RebuildVisualPreview();
            }
        }
        private double _factorX;

        /// <summary>
        /// The factor of the scaling along the Y axis.
        /// </summary>
        public double FactorY
        {
            get => _factorY;
            set
            {
                // The Y factor does not touch NewElementLength, which always follows the X factor.
                Set(() => FactorY, ref _factorY, value);
                AcceptCommand.RaiseCanExecuteChanged();
                RebuildVisualPreview();
            }
        }
        private double _factorY;

        private double GetFactorYForScaling()
        {
            // When linked, the Y value is ignored. Example: X 2, Y 0.5, linked gives a scale of 2
            // by 2, which is also what the report records.
            return _linkScaleFactors ? _factorX : _factorY;
        }

        /// <summary>
        /// A value indicating whether the X and Y scaling share the same factor.
        /// </summary>
        public bool LinkScaleFactors
        {
            get => _linkScaleFactors;
            set
            {
                Set(() => LinkScaleFactors, ref _linkScaleFactors, value);
                AcceptCommand.RaiseCanExecuteChanged();
                RaisePropertyChanged(() => FactorXLabel);
                // GetFactorYForScaling switches between the two factors with this flag, so the
                // preview changes even when neither factor does.
                RebuildVisualPreview();

                // Unselect the length entity if we unticked "link scale factors".
                if (!_linkScaleFactors && _lengthEntity is not null)
                {
                    ClearLengthEntity();
                }
            }
        }
        private bool _linkScaleFactors;
        #endregion

        #region New element length
        #region New element length user interaction
        /// <summary>
        /// This is true for a single selected entity of any type; if that entity is not continuous,
        /// ElementLength still reads 0.
        /// </summary>
        public bool IsNewElementLengthEnabled => this.GetSelectedEntities<Entity>().Count() == 1 || _lengthEntity is not null;

        /// <summary>
        /// Gets the element from which to obtain its length.
        /// </summary>
        /// <returns>The <see cref="ContinuousEntity"/>.</returns>
        private Quaneren.Core.Entities.ContinuousEntity GetSelectedEntityForLength()
        {
            // Priority order: an explicitly chosen length entity first, then the sole selected
            // entity if it is continuous, otherwise null.
            if (_lengthEntity is Quaneren.Core.Entities.ContinuousEntity lengthEntity)
            {
                return lengthEntity;
            }

            var selectedEntities = this.GetSelectedEntities<Entity>().ToList();
            // With zero or more than one selected entities, or a single non-continuous one, this
            // returns null.
            return selectedEntities.Count != 1 || selectedEntities[0] is not Quaneren.Core.Entities.ContinuousEntity entity ? null : entity;
        }

        /// <summary>
        /// Gets the length of the selected element or 0 if there is no selected element.
        /// </summary>
        public double ElementLength => GetSelectedEntityForLength()?.GetArcLength() ?? 0;

        /// <summary>
        /// Gets or sets the length of the element.
        /// </summary>
        public double NewElementLength
        {
            get => _newElementLength;
            set
            {
                // The value is stored even when no entity can be measured; in that case the
                // factors stay as they are.
                Set(() => NewElementLength, ref _newElementLength, value);

                if (GetSelectedEntityForLength() is not Quaneren.Core.Entities.ContinuousEntity entity)
                {
                    return;
                }

                // Example: an arc length of 50 and a typed length of 75 give a ratio of 1.5.
                var ratio = value / entity.GetArcLength();

                // Both factors are written through their fields to avoid the FactorX setter
                // recomputing NewElementLength. Equal factors give the same result whether or not
                // they are linked.
                Set(() => FactorX, ref _factorX, ratio);
                Set(() => FactorY, ref _factorY, ratio);
                AcceptCommand.RaiseCanExecuteChanged();
                RebuildVisualPreview();
            }
        }
        private double _newElementLength;
        #endregion

        #region New element length rendering
        private void ClearStrokeEffect(RenderDescriptions renderDescriptions)
        {
            // Returning early avoids queueing an empty canvas request.
            if (!renderDescriptions.Any())
            {
                return;
            }

            // The reset and the Clear run inside the canvas callback, so the collection is emptied
            // only when the canvas executes the request.
            Canvas.RequestChanges(new LocalFunctionParameter(() =>
                                                                                                {
                                                                                                    renderDescriptions.AllGeometry(e =>
                                                                                                    {
                                                                                                        e.ClearStrokeStyle();
                                                                                                        e.Opacity = 1f;
                                                                                                    });
                                                                                                    renderDescriptions.Clear();
                                                                                                }));
        }

        private void ClearHoveredEffect() => ClearStrokeEffect(_renderDescriptionsHovered);
        private void ClearSelectedEffect() => ClearStrokeEffect(_renderDescriptionsSelected);

        private void ShowHoveredEffect()
        {
            // Clearing the previous hover first means at most the current closest entity carries
            // the hover style after this call.
            ClearHoveredEffect();

            if (SelectionAssistant.ClosestEntity is not Quaneren.Core.Entities.ContinuousEntity || !EntityVisuals.ContainsKey(SelectionAssistant.ClosestEntity))
            {
                return;
            }

            var newRenderDescriptions = new RenderDescriptions(EntityVisuals[SelectionAssistant.ClosestEntity].EntityRenderDescriptions);

            // Perimeter visuals of the entity are added so the dashed stroke covers them as well
            // as the entity itself.
            if (PerimeterVisuals.TryGetValue(SelectionAssistant.ClosestEntity, out var visuals))
            {
                newRenderDescriptions.AddRange(visuals.SelectMany(i => i.Value.EntityRenderDescriptions));
            }

            Canvas.RequestChanges(new LocalFunctionParameter(() =>
            {
                var dashStyle = new StrokeStyleProperties
                {
                    DashStyle = DashStyle.Custom,
                };

                newRenderDescriptions.AllGeometry(e =>
                {
                    e.StrokeStyle = new StrokeStyle(ResourceManager.Direct2DFactory, dashStyle, [2, 1]); // On 2 off 1
                    // The reduced preview opacity tells the hover style apart from the selected
                    // style, which is drawn at full opacity.
                    e.Opacity = PreviewOpacity;
                });

                _renderDescriptionsHovered.AddRange(newRenderDescriptions);
            }));
        }
        #endregion

        #region Select associated length entity

        private void SelectionAssistant_ClosestEntityChanged(object sender, EventArgs e)
        {
            // While busy, hover changes are ignored and whatever effect is shown stays as it is.
            if (IsBusy)
            {
                return;
            }

            var closestEntity = SelectionAssistant.ClosestEntity;

            if (closestEntity is null || !EntityVisuals.ContainsKey(closestEntity))
            {
                ClearHoveredEffect();
                return;
            }

            // Only an entity that is already part of the selection can become the length entity,
            // so only those get a hover effect.
            if (!EntityVisuals[closestEntity].IsSelected)
            {
                ClearHoveredEffect();
                return;
            }

            // Identity is compared by PersistentId, not by reference, so hovering the current
            // length entity shows no hover effect.
            if (_lengthEntity is not null && _lengthEntity.PersistentId == closestEntity.PersistentId)
            {
                ClearHoveredEffect();
                return;
            }

            var selectedEntities = this.GetSelectedEntities<Entity>().ToList();

            if (selectedEntities.Count < 2)
            {
                // No hover effect if either no entities are selected or only one entity is selected (obviously because it wouldn’t make sense).
                ClearHoveredEffect();
                return;
            }

            ShowHoveredEffect();
        }

        /// <summary>
        /// Called when unlinking the factors, when clicking empty space, when clicking outside the
        /// selection, and when clicking the current length entity again.
        /// </summary>
        private void ClearLengthEntity()
        {
            _lengthEntity = null;
            // The field is written directly, as in Editor_SelectedChanged, so the factors stay
            // unchanged. It then holds the single selected element's length times the X factor,
            // or 0 when no element remains to measure.
            Set(() => NewElementLength, ref _newElementLength, (GetSelectedEntityForLength()?.GetArcLength() ?? 0) * _factorX);
            RaisePropertyChanged(() => ElementLength);
            RaisePropertyChanged(() => IsNewElementLengthEnabled);
            ClearSelectedEffect();
        }
        private void ShowSelectedEffect()
        {
            // If the length entity has no visual, both effects are cleared instead of styling
            // nothing.
            if (_lengthEntity is null || !EntityVisuals.ContainsKey(_lengthEntity))
            {
                ClearHoveredEffect();
                ClearSelectedEffect();
                return;
            }


            var newRenderDescriptions = new RenderDescriptions(EntityVisuals[_lengthEntity].EntityRenderDescriptions);

            if (PerimeterVisuals.TryGetValue(_lengthEntity, out var visuals))
            {
                newRenderDescriptions.AddRange(visuals.SelectMany(i => i.Value.EntityRenderDescriptions));
            }

            // Clearing both effects here drops any hover style on the same entity before the
            // selected style is applied.
            ClearHoveredEffect();
            ClearSelectedEffect();

            Canvas.RequestChanges(new LocalFunctionParameter(() =>
            {
                var dashStyle = new StrokeStyleProperties
                {
                    DashStyle = DashStyle.Dash,
                };

                newRenderDescriptions.AllGeometry(e =>
                {
                    e.StrokeStyle = new StrokeStyle(ResourceManager.Direct2DFactory, dashStyle);
                    e.Opacity = 1f;
                });

                _renderDescriptionsSelected.AddRange(newRenderDescriptions);
            }));
        }

        /// <summary>
        /// Decides the outcome of a completed click. Nothing under the cursor clears the choice.
        /// With a single selection nothing changes, because that entity already supplies the
        /// length. An entity outside the selection clears the choice. A non-continuous entity is
        /// ignored. Clicking the current length entity toggles it off. Any other case makes the
        /// entity the new length entity.
        /// </summary>
        private void SelectAsLengthEntity()
        {
            if (SelectionAssistant.ClosestEntity is null)
            {
                ClearLengthEntity();
                Idle();
                return;
            }

            var selectedEntities = this.GetSelectedEntities<Entity>().ToList();

            if (selectedEntities.Count == 1)
            {
                Idle();
                return;
            }

            if (!selectedEntities.Contains(SelectionAssistant.ClosestEntity))
            {
                ClearLengthEntity();
                Idle();
                return;
            }

            if (SelectionAssistant.ClosestEntity is not ContinuousEntity closestEntity)
            {
                Idle();
                return;
            }

            if (_lengthEntity is not null && _lengthEntity.PersistentId == SelectionAssistant.ClosestEntity.PersistentId)
            {
                ClearLengthEntity();
                // After the toggle-off, the entity is still hovered, so the hover style is
                // restored on it.
                ShowHoveredEffect();
                Canvas.QueueDispatch(Idle);
                return;
            }

            _lengthEntity = closestEntity;

            ShowSelectedEffect();

            // Notifications and the length update are deferred until after Idle. Example: an arc
            // length of 20 with an X factor of 2 gives 40.
            Canvas.QueueDispatch(() =>
            {
                Idle();

                RaisePropertyChanged(() => ElementLength);
                RaisePropertyChanged(() => IsNewElementLengthEnabled);

                Set(() => NewElementLength, ref _newElementLength, closestEntity.GetArcLength() * _factorX);

                // The setter clears the length entity only when unlinking, so the new choice is
                // kept; it also rebuilds the preview with the X factor applied to both axes.
                LinkScaleFactors = true;
            });
        }

        private void SelectLengthEntityPressed(ProfileData data)
        {
            if (IsBusy)
            {
                return;
            }

            if (SelectionAssistant.ClosestEntity is null)
            {
                // Pressing on empty space drops the length entity at once, without waiting for the
                // release.
                if (_lengthEntity is not null)
                {
                    ClearLengthEntity();
                }

                return;
            }

            if (!EntityVisuals.ContainsKey(SelectionAssistant.ClosestEntity)) { return; }

            // This state is the only one the release handler reacts to.
            CurrentState = new ButtonPressed(true);
        }

        public IEnumerable<Profile> SelectLengthEntityPressedProfiles
        {
            get
            {
                yield return new MouseProfile("SelectLengthEntityPressed", MouseEvent.MouseDown, MouseButtonState.Pressed, MouseButtonState.Released);
            }
        }

        private void SelectLengthEntityReleased(ProfileData data)
        {
            // A release without a matching press on an entity leaves the current state untouched.
            switch (CurrentState)
            {
                case ButtonPressed:
                    SelectAsLengthEntity();
                    break;
            }
        }

        public IEnumerable<Profile> SelectLengthEntityReleasedProfiles
        {
            get
            {
                yield return new MouseProfile("SelectLengthEntityReleased", MouseEvent.MouseUp, MouseButton.Left);
                // Extra profiles let a left-button release count under each listed modifier key
                // state, not only with no modifiers.
                yield return new ModifierMouseProfile("SelectLengthEntityReleased", MouseEvent.MouseUp, MouseButton.Left, ModifierMouseProfile.AllModifiers, ModifierKeyState.One);
                yield return new ModifierMouseProfile("SelectLengthEntityReleased", MouseEvent.MouseUp, MouseButton.Left, ModifierMouseProfile.AllModifiers, ModifierKeyState.Two);
                yield return new ModifierMouseProfile("SelectLengthEntityReleased", MouseEvent.MouseUp, MouseButton.Left, ModifierMouseProfile.AllModifiers, ModifierKeyState.Three);
            }
        }
        #endregion
        #endregion

        /// <summary>
        /// A selection change can alter the single entity being measured, so its length is
        /// recomputed as arc length times the X factor, or 0. The field is written directly, so the
        /// factors stay unchanged.
        /// </summary>
        protected override void Editor_SelectedChanged(object sender, EventArgs e)
        {
            base.Editor_SelectedChanged(sender, e);
            RaisePropertyChanged(() => ElementLength);
            RaisePropertyChanged(() => IsNewElementLengthEnabled);
            if (GetSelectedEntityForLength() is ContinuousEntity entity)
            {
                Set(() => NewElementLength, ref _newElementLength, entity.GetArcLength() * _factorX);
            }
            else
            {
                Set(() => NewElementLength, ref _newElementLength, 0d);
            }
        }

        /// <summary>
        /// In absolute mode the scale is about the origin. In relative mode it is about the centre.
        /// Example: centre (10,10) and factor 2 move (12,10) to (2,0), then (4,0), then (14,10).
        /// The centre defaults to the bounds centre of the entity.
        /// </summary>
        private static Quaneren.Core.Entities.Entity TransformEntity(Quaneren.Core.Entities.Entity entity, bool isRelativeScaling, double factorX, double factorY, Point2d? center = null)
        {
            // Create a transform.
            var transform = new Transform2d();

            if (!isRelativeScaling)
            {
                transform.Scale(factorX, factorY);
            }
            else
            {
                center ??= entity.GetBounds().Center;

                transform.Translate(-center.Value);
                transform.Scale(factorX, factorY);
                transform.Translate(center.Value);
            }

            // Clone the entity.
            var scaledEntity = entity.Clone();

            // Transform the entity, return if we failed.
            if (!scaledEntity.Transform(transform))
            {
                return null;
            }

            return scaledEntity;
        }

        private static Quaneren.Core.Entities.Entity ScaleEntity(Quaneren.Core.Entities.Entity entity, bool isRelativeScaling, double factorX, double factorY)
        {
            // Compares the effective factors with a 1e-6 tolerance. Example: 2 and 2.0000005 count
            // as linked, so circles and arcs fall through to the general arm.
            var linked = Math.Abs(factorX - factorY) <= 1e-6;
            // The first matching arm wins. A circle under unequal factors becomes an ellipse with
            // radii radius times X and radius times Y (for example, 5 with factors 2 and 1 gives
            // 10 and 5), built directly without TransformEntity and without fiducial secondary
            // layers. An arc under unequal factors is first converted to a spline, then scaled.
            // Barcodes, text, fonts that keep their aspect ratio, and points use X on both axes;
            // points scale about their point-bounds centre.
            return entity switch
            {
                //// Special case only if we are not linked, since the radius can't be set to x and y respectively.
                //// A circle becomes an ellipse with the scaled radii.
                CircleEntity circleEntity when !linked => new EllipseEntity(circleEntity.Layer,
                                                                                  circleEntity.SecondaryLayers.Where(l => l is not FiducialLayer).ToList().AsReadOnly(),
                                                                                  new Ellipse2d(isRelativeScaling ? circleEntity.Center : (circleEntity.Center * new Point2d(factorX, factorY)), circleEntity.Radius * factorX, circleEntity.Radius * factorY, 0, 0),
                                                                                  circleEntity.Seam,
                                                                                  circleEntity.DynamicEntities,
                                                                                  circleEntity.ExtensionStyles,
                                                                                  circleEntity.Order,
                                                                                  circleEntity.PersistentId,
                                                                                  circleEntity.PartTemplateId,
                                                                                  circleEntity.ExcludeFromPerimeter),

                //// An arc is scaled as a spline when the factors differ.
                ArcEntity { } arcEntity when !linked => TransformEntity(new SplineEntity(arcEntity.Layer,
                                                                                        arcEntity.SecondaryLayers,
                                                                                        arcEntity.GetSpline(new PositiveDouble(0.01)),
                                                                                        arcEntity.Seam,
                                                                                        arcEntity.DynamicEntities,
                                                                                        arcEntity.ExtensionStyles,
                                                                                        arcEntity.Order,
                                                                                        arcEntity.PersistentId,
                                                                                        arcEntity.PartTemplateId,
                                                                                        arcEntity.ExcludeFromPerimeter), isRelativeScaling, factorX, factorY),

                // Special cases where both factors are equal.
                //// Anything involving absolute length can’t be non-uniform scaled (well it could but it could result in unreasonably large or small lengths).
                BarcodeEntity => TransformEntity(entity, isRelativeScaling, factorX, factorX),
                TextEntity => TransformEntity(entity, isRelativeScaling, factorX, factorX),
                FontEntity { MaintainAspectRatio: true } => TransformEntity(entity, isRelativeScaling, factorX, factorX),
                //// Points just shouldn't be scaled.
                PointEntity pointEntity => TransformEntity(entity, isRelativeScaling, factorX, factorX, pointEntity.GetPointBounds().Center),

                // Non-special cases.
                _ => TransformEntity(entity, isRelativeScaling, factorX, factorY),
            };
        }

        /// <summary>
        /// Gets the scaled entities of the input entities.
        /// </summary>
        /// <param name="entities">The entities to scale.</param>
        private IEnumerable<Quaneren.Core.Entities.Entity> GetScaledEntities(IEnumerable<Quaneren.Core.Entities.Entity> entities)
        {
            // Resolved once per call, so every entity uses the same Y factor.
            var factorY = GetFactorYForScaling();

            // The query is lazy; callers materialise it. Dropped nulls mean the result can hold
            // fewer entities than the input.
            return entities.Select(e => ScaleEntity(e, _isRelativeScaling, _factorX, factorY)).Where(e => e is not null);
        }

        /// <inheritdoc/>
        protected override void RebuildVisualPreview()
        {
            // The cache is reset first, so when no preview is built, Accept computes the copies
            // itself.
            GeneratedEntityCache = null;

            if (!IsInitialized) { return; }

            // A preview appears only when it is enabled and CanAccept passes; otherwise any
            // existing preview is destroyed.
            if (IsShowingPreview && CanAccept())
            {
                GeneratedEntityCache = GetScaledEntities(this.GetSelectedEntities<Entity>()).ToReadOnly();
                Canvas.RequestChanges(new RebuildVisualPreviewParameter(GetVisualDataSource(), GeneratedEntityCache, PreviewBuildOptions, true));
            }
            else
            {
                Canvas.RequestChanges(new DestroyVisualPreviewParameter());
            }
        }

        /// <summary>
        /// Geometry points are checked for hiding only in relative mode, where
        /// ShouldVisualPreviewGeometryPointBeHidden decides for each point.
        /// </summary>
        protected override bool CheckHidingVisualPreviewGeometryPoints => IsRelativeScaling;

        protected override bool ShouldVisualPreviewGeometryPointBeHidden(Quaneren.Core.Entities.Entity entity, GeometryPoint geometryPoint)
        {
            switch (entity)
            {
                case CircleEntity:
                case EllipseEntity:
                case FontEntity:
                case TextEntity:
                case RectangleEntity:
                    // For these entity types, only their centre point is hidden; all other points,
                    // and every point of other types, stay visible.
                    return (geometryPoint.PointType == GeometryPointType.Center);
            }

            return false;
        }

        /// <inheritdoc/>
        protected override void Accept(ProfileData data = null)
        {
            if (!CanAccept()) { return; }

            var selectedEntities = this.GetSelectedEntities<Entity>().ToReadOnly();
            // The cache holds the same scaled copies when the preview was built; otherwise they
            // are recomputed from the current selection.
            var scaledEntities = GeneratedEntityCache ?? GetScaledEntities(selectedEntities).ToReadOnly();

            // If every transform failed, nothing is replaced.
            if (scaledEntities.Count == 0) { return; }

            // The report records the originals, the copies, the mode, the X factor and the
            // effective Y factor.
            var report = new ScaleToolReport(selectedEntities, scaledEntities, _isRelativeScaling, _factorX, GetFactorYForScaling());
            ReplaceEntities(selectedEntities, scaledEntities, report);
        }

        /// <inheritdoc/>
        protected override bool CanAccept()
        {
            // Accepting is refused while busy or with an empty selection.
            if (IsBusy || !this.GetSelectedEntities<Entity>().Any()) { return false; }

            // A factor within 0.001 of zero would collapse the geometry, so it is rejected on
            // either axis.
            var xIsEqual = (Math.Abs(_factorX) <= 0.001);
            var xIsDefault = Math.Abs(_factorX - 1) < 0.001;
            if (_linkScaleFactors)
            {
                // When linked, a factor within 0.001 of 1 leaves the geometry unchanged, so it is
                // refused. Example: linked X 1.0005 is refused.
                if (xIsEqual || xIsDefault) { return false; }
            }
            else
            {
                var yIsEqual = (Math.Abs(_factorY) <= 0.001);
                if (xIsEqual || yIsEqual) { return false; }

                var yIsDefault = Math.Abs(_factorY - 1) < 0.001;
                // When unlinked, one factor near 1 is allowed as long as the other differs.
                // Example: X 1.0005 with Y 2 is accepted; both near 1 is refused.
                if (xIsDefault && yIsDefault) { return false; }
            }

            return true;
        }

        protected override IEnumerable<object> GetHelpTextItems()
        {
            // The help lists only the Tab and Esc keys.
            yield return new HelpTextItem("Tab", Quaneren.Presentation.Pattern.Properties.Resources.FocusPropertiesHelpText);
            yield return new HelpTextItem("Esc", Quaneren.Presentation.Pattern.Properties.Resources.ActivateSelectorHelpText);
        }
    }
}
