/*
 * Lets the user choose which perimeter entity is the start element, and draws marks on it. On
 * construction and after each completed change, the tool groups the pattern into continuous cycles
 * and dims every entity that cannot be picked. It finds the current start as the entity whose
 * Order equals Entity.PerimeterStartOrder, and marks its start point, a direction arrow at its
 * midpoint and its end point. A mouse press over a usable entity enters a ButtonPressed state. The
 * matching release writes order -1 to the old start and order 0 to the clicked entity in one
 * undoable replacement. ClearStartElementCommand only writes order -1, and the tool never accepts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Input;
using SharpDX;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Cycles;
using Quaneren.Core.Geometry;
using Quaneren.Core.Serialization;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Builders;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Pattern.States;

namespace Quaneren.Presentation.Pattern.Tools.Optimizing
{
    [Obfuscation(Exclude = true)]
    public class PerimeterStartSelectionTool : EditingTool
    {
        private const string              HelpUriFragment = "https://help.vendor.example/docs/patternsmith-11/pattern-editor/cut-ready-tab?section=start-elements";
        /// <summary>
        /// Cached continuous-cycle grouping of the pattern, rebuilt in the constructor and in
        /// Editor_ChangesCompleted. IsEntityTypeUsable reads it to decide which entities may be
        /// picked.
        /// </summary>
        private       EntityGroupResult   _perimeterGroupResult;
        /// <summary>
        /// Start-point mark; _renderDescription2 is the direction arrow and _renderDescription3 the
        /// end-point mark.
        /// </summary>
        private readonly RenderDescription _renderDescription1;
        private readonly RenderDescription _renderDescription2;
        private readonly RenderDescription _renderDescription3;
        /// <summary>
        /// Created lazily by ClearStartElementCommand so the same instance can be told to re-query
        /// CanExecute.
        /// </summary>
        private          RelayCommand      _clearStartElementCommand;
        /// <summary>
        /// Identity key under which the three marks are added to the canvas, so Cleanup removes
        /// exactly this set.
        /// </summary>
        private readonly object            _collectionKey = new object();


        public PerimeterStartSelectionTool(IEditor editor) :
            base(editor, HelpUriFragment, EditingToolFlags.ChangePanelContent |
                                          EditingToolFlags.ChangePanelContentToThis |
                                          EditingToolFlags.AllowEntitySelection, int.MaxValue,
                 SelectionVisibilityFlags.AllExceptSnapPoints)
        {
            // The grouping must exist before DimUnusableEntityTypes, because dimming asks
            // IsEntityTypeUsable, which reads this result.
            this._perimeterGroupResult = EditingSource.EditablePattern.GetGroupedEntities(groupsToCreate: CycleGroups.Continuous);
            DimUnusableEntityTypes();
           
            this.ProfileManager.AddProfiles(this.ChangeStartElementPressedProfiles, this.ChangeStartElementPressed);
            this.ProfileManager.AddProfiles(this.ChangeStartElementReleasedProfiles, this.ChangeStartElementReleased);

            // Geometry and notch point groups are hidden while the tool runs; Cleanup adds them
            // back.
            this.Canvas.RemoveRenderingGroups(PatternRenderingGroups.GeometryPoints, PatternRenderingGroups.NotchPoints);

            // Closed triangle whose last point repeats the first. Its base sits at x = -0.35·size
            // with y = ±0.5·size and its tip at (0.35·size, 0), so it points along +x. Rotating it
            // by the tangent angle therefore aligns it with the entity's direction.
            var triangle = new Poly2d(new[]{new Point2d(DirectionArrowSize * -0.35, DirectionArrowSize * 0.5),
                                            new Point2d(DirectionArrowSize *  0.35, 0),
                                            new Point2d(DirectionArrowSize * -0.35, DirectionArrowSize * -0.5),
                                            new Point2d(DirectionArrowSize * -0.35, DirectionArrowSize *  0.5),});

            var normalElementBrush = Brushes.Common[PatternBrush.DisplayLine];
            var pointBrush = Brushes.Common[PatternBrush.GeometryPoint];

            // The marks are built at the origin; UpdateVisual places them through translation
            // matrices in MultipleRenders rather than by rebuilding them.
            this._renderDescription1 = GeometryPointBuilder.BuildStartGeometryPoint(this.Editor, Point2d.Zero, normalElementBrush, false);
            this._renderDescription1.RenderingGroup = null;
            this._renderDescription1.ZOrder         = PatternRenderingZOrders.Mark;

            var normalElement = new GeometryElement(PolylineBuilder.Make(triangle),
                                                    normalElementBrush,
                                                    BasicElementFlags.None,
                                                    GeometryDrawMethod.Filled,
                                                    1f,
                                                    strokeWidthOptions: GeometryStrokeWidthOptions.UseStrokeWidthFromView);
            // The arrow starts hidden and only becomes visible once UpdateVisual finds a start
            // entity.
            this._renderDescription2 = new RenderDescription(normalElement)
            {
                IsVisible = false,
                ZOrder = PatternRenderingZOrders.Mark
            };

            this._renderDescription3 = GeometryPointBuilder.BuildEndGeometryPoint(this.Editor, Point2d.Zero, normalElementBrush, pointBrush, false);
            this._renderDescription3.RenderingGroup = null;
            this._renderDescription3.ZOrder         = PatternRenderingZOrders.Mark;

            this.Canvas.AddRenderDescriptions(new[] { this._renderDescription1, this._renderDescription2, this._renderDescription3 },
                                              RenderDescriptionFlags.None,
                                              this._collectionKey);

            // Positions the marks at once when a start element already exists.
            if (this.CurrentStartEntity is not null)
            {
                this.UpdateVisual();
            }
        }

        public override void Cleanup()
        {
            // Removal comes before base.Cleanup, undoing what the constructor added to the canvas.
            this.Canvas.RemoveRenderDescriptions(this._collectionKey);
            this.Canvas.AddRenderingGroups(PatternRenderingGroups.GeometryPoints, PatternRenderingGroups.NotchPoints);

            base.Cleanup();
        }

        public override string Name => Quaneren.Presentation.Core.Properties.Resources.StartElement;
        public override string Description => Quaneren.Presentation.Core.Properties.Resources.StartElementToolDescription;
        public override string ImageName => "PerimeterStart";

        /// <summary>
        /// Recomputed on every access by scanning all entities. It returns the first match, or null
        /// when there is no match or the match is not a ContinuousEntity.
        /// </summary>
        public ContinuousEntity CurrentStartEntity => EditingSource.EditablePattern.Entities.FirstOrDefault(e => e.Order == Entity.PerimeterStartOrder) as ContinuousEntity;

        /// <summary>
        /// Returns an empty string when there is no start entity or its type is not listed. Both
        /// Bezier entity kinds share one label.
        /// </summary>
        private string GetEntityTypeName()
        {
            var entity = this.CurrentStartEntity;
            if (entity is null)
            {
                return "";
            }

            return entity switch
                {  
                    LineEntity             => Properties.Resources.Line,
                    PolyEntity             => Properties.Resources.Polyline,
                    SplineEntity           => Properties.Resources.Spline,
                    BezierEntity           => Properties.Resources.Bezier,
                    BezierGroupEntity      => Properties.Resources.Bezier,
                    ArcEntity              => Properties.Resources.Arc,
                    CircleEntity           => Properties.Resources.Circle,
                    EllipseEntity          => Quaneren.Presentation.Core.Properties.Resources.Ellipse,
                    _                      => ""
                };
        }

        public string CurrentStartEntityType   => this.GetEntityTypeName();
        /// <summary>
        /// Reports 0 when no start entity exists.
        /// </summary>
        public double CurrentStartEntityLength => this.CurrentStartEntity?.GetArcLength() ?? 0;

        public bool HasPerimeter       => this._perimeterGroupResult.Perimeter.Any();
        public bool HasClosedPerimeter => this._perimeterGroupResult.PerimeterIsClosed;

        /// <summary>
        /// An entity is pickable only if the grouping exists, the entity lies on the perimeter, and
        /// References(CurrentStartEntity) is false for it. This rule drives both the dimming and
        /// the hover filter.
        /// </summary>
        protected override bool IsEntityTypeUsable(Entity entity)
        {
            return this._perimeterGroupResult is not null &&
                   this._perimeterGroupResult.Perimeter.Contains(entity) &&
                   !entity.References(this.CurrentStartEntity);
        }

        public override SelectionAssistantConfiguration GetSelectionAssistantConfiguration()
        {
            // Hover detection only, within a range of 30.0, filtered by the same usability rule
            // and ignoring interactive points.
            return new SelectionAssistantConfiguration
            {
                AssistantMode          = SelectionAssistantMode.DetectionOnly,
                EntityDetectionRange   = 30.0,
                FilterFunction         = this.IsEntityTypeUsable,
                DetectInteractivePoints= false
            };
        }

        /// <summary>
        /// Either places all three marks or hides all three together, then renders once.
        /// </summary>
        private void UpdateVisual()
        {
            var isVisible = this.CurrentStartEntity is not null;
            if (isVisible)
            {
                var localLength=this.CurrentStartEntity.GetArcLength();
                // The arrow sits at half the arc length; for example, an entity 10 long puts it at
                // distance 5 along the curve.
                var localPosition = this.CurrentStartEntity.GetPointAtDistance(localLength / 2);
                this._renderDescription1.Element.MultipleRenders = new [] { Matrix3x2.Translation(this.CurrentStartEntity.Start.ToVector2()) }.ToList();
                // With SharpDX row-vector matrices the rotation applies first and the translation
                // second, so the triangle turns about its own origin before it moves to the
                // midpoint.
                this._renderDescription2.Element.MultipleRenders = new[] {Matrix3x2.Rotation((float)EntityHelpers.GetTangentAngle(this.CurrentStartEntity, localPosition))*Matrix3x2.Translation(localPosition.ToVector2()) }.ToList();
                this._renderDescription3.Element.MultipleRenders = new [] { Matrix3x2.Translation(this.CurrentStartEntity.End.ToVector2())  }.ToList();
            }
            else
            {
                // Clearing the transforms leaves nothing to draw even if the visibility is set
                // elsewhere.
                this._renderDescription1.Element.MultipleRenders = null;
                this._renderDescription2.Element.MultipleRenders = null;
                this._renderDescription3.Element.MultipleRenders = null;
            }
            this._renderDescription1.IsVisible = isVisible;
            this._renderDescription2.IsVisible = isVisible;
            this._renderDescription3.IsVisible = isVisible;
            this.Canvas.Render();
        }

        protected override void RebuildVisualPreview()
        {
            // Skips updates before the base tool is initialized.
            if (!this.IsInitialized)
            {
                return;
            }

            this.UpdateVisual();
        }

        // ------------------------------------------------------------ EVENT HANDLER 


        private void ChangeStartElementPressed(ProfileData data)
        {
            // Ignores the press while busy, when nothing is under the cursor, or when the hovered
            // entity has no visual in EntityVisuals.
            if (this.IsBusy || this.SelectionAssistant.ClosestEntity is null || !this.EntityVisuals.ContainsKey(SelectionAssistant.ClosestEntity))
            {
                return;
            }
            // ButtonPressed marks that a valid press happened; ChangeStartElementReleased acts
            // only in this state.
            this.CurrentState = new ButtonPressed(true);
        }
        public IEnumerable<Profile> ChangeStartElementPressedProfiles
        {
            get
            {
                yield return new MouseProfile("ChangeStartElementPressed",
                                              MouseEvent.MouseDown, MouseButtonState.Pressed, MouseButtonState.Released);
            }
        }

        /// <summary>
        /// Re-checked on release because the hovered entity may have changed since the press.
        /// </summary>
        private bool CanChangeStartElement()
        {
            return this.SelectionAssistant.ClosestEntity is not null &&
                   this.EntityVisuals.ContainsKey(SelectionAssistant.ClosestEntity);
        }

        private void ChangeStartElementReleased(ProfileData data)
        {
            // Releases without a preceding valid press are ignored.
            if (this.CurrentState is not ButtonPressed)
            {
                return;
            }

            // The pressed state ends before the validity check, so a release over nothing still
            // returns the tool to idle.
            this.Idle();

            if (!this.CanChangeStartElement())
            {
                return;
            }

            // The old and new lists are paired by index, with each original followed by its
            // replacement.
            var entitiesOld = new List<Entity>();
            var entitiesNew = new List<Entity>();

            // The previous start is demoted first, so only the newly clicked entity carries order
            // 0 afterwards.
            if (this.CurrentStartEntity is not null)
            {
                entitiesOld.Add(this.CurrentStartEntity);
                entitiesNew.Add(this.CurrentStartEntity.With(order: -1));
            }

            entitiesOld.Add(this.SelectionAssistant.ClosestEntity);
            entitiesNew.Add(this.SelectionAssistant.ClosestEntity.With(order: 0));

            // Both replacements go through a single call with one report, so they undo as one
            // step.
            this.ReplaceEntities(entitiesOld.AsReadOnly(), entitiesNew.AsReadOnly(),
                                 new PerimeterStartSelectionToolReport(PerimeterStartSelectionToolReportAction.Changed, entitiesOld, entitiesNew));
        }

        /// <summary>
        /// A plain left release plus three modifier variants, so the release still completes the
        /// change while modifier keys are held.
        /// </summary>
        public IEnumerable<Profile> ChangeStartElementReleasedProfiles
        {
            get
            {
                yield return new MouseProfile("ChangeStartElementReleased",
                                              MouseEvent.MouseUp, MouseButton.Left);
                yield return new ModifierMouseProfile("ChangeStartElementReleased",
                                                      MouseEvent.MouseUp, MouseButton.Left, ModifierMouseProfile.AllModifiers,
                                                      ModifierKeyState.One);
                yield return new ModifierMouseProfile("ChangeStartElementReleased",
                                                      MouseEvent.MouseUp, MouseButton.Left, ModifierMouseProfile.AllModifiers,
                                                      ModifierKeyState.Two);
                yield return new ModifierMouseProfile("ChangeStartElementReleased",
                                                      MouseEvent.MouseUp, MouseButton.Left, ModifierMouseProfile.AllModifiers,
                                                      ModifierKeyState.Three);
            }
        }


        private void ClearStartElement()
        {
            // Does nothing when there is no start element, matching the command's CanExecute.
            if (!this.CanClearStartElement())
            {
                return;
            }

            var entityOld = this.CurrentStartEntity;
            // Writing order -1 removes the start role, since CurrentStartEntity then no longer
            // finds a match.
            var entityNew = this.CurrentStartEntity.With(order: -1);

            this.ReplaceEntity(entityOld, entityNew,  new PerimeterStartSelectionToolReport(PerimeterStartSelectionToolReportAction.Cleared, new[] { entityOld }, new[] { entityNew }));
        }

        private bool CanClearStartElement()
        {
            return this.CurrentStartEntity is not null;
        }

        /// <summary>
        /// CanExecute depends on CurrentStartEntity, which only changes through edits;
        /// Editor_ChangesCompleted raises CanExecuteChanged for that reason.
        /// </summary>
        public RelayCommand ClearStartElementCommand => this._clearStartElementCommand ?? (this._clearStartElementCommand = new RelayCommand(this.ClearStartElement, this.CanClearStartElement));

        protected override void Editor_ChangesCompleted(object sender, ChangesCompletedEventArgs e)
        {
            // Regroups first because edits may change the perimeter, and dimming and the bound
            // properties depend on it.
            this._perimeterGroupResult = EditingSource.EditablePattern.GetGroupedEntities(groupsToCreate: CycleGroups.Continuous);
            DimUnusableEntityTypes();

            this.RaisePropertyChanged(() => this.CurrentStartEntityType);
            this.RaisePropertyChanged(() => this.CurrentStartEntityLength);

            this.ClearStartElementCommand.RaiseCanExecuteChanged();

            base.Editor_ChangesCompleted(sender, e);
        }

       

        /// <summary>
        /// Left empty on purpose: every change is committed at once through ReplaceEntities, so
        /// there is nothing to accept.
        /// </summary>
        protected override void Accept(ProfileData data = null)
        {
        }

        protected override bool CanAccept()
        {
            return false;
        }

        protected override IEnumerable<object> GetHelpTextItems()
        {
            yield return new HelpTextItem("LMB",          Properties.Resources.PerimeterStartToolHelpTextForLmb);
            yield return new HelpTextItem("Tab",          Properties.Resources.FocusPropertiesHelpText);
            yield return new HelpTextItem("Esc",          Properties.Resources.ActivateSelectorHelpText);
        }
    }
}
