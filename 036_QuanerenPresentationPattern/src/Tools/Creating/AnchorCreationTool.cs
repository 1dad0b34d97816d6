/*
 * Lets the user add anchors to continuous entities, preview them, and remove them again. The
 * selection assistant reports the entity under the cursor. Its change handler refreshes the
 * element length, the command states, the cursor, the highlight and the preview.
 * RebuildVisualPreview does not draw directly: it sends a parameter through Canvas.RequestChanges,
 * and Canvas_ChangesRequested then clears and rebuilds the render descriptions, which are geometry
 * for each anchor primitive plus optional distance labels. A left-button release runs Accept,
 * which either puts the anchor on the entity (as a dynamic entity or as separate primitives) or
 * removes an anchor that is already there. Option values are copied from the settings object into
 * fields in the constructor and written back in Cleanup.
 */
using GalaSoft.MvvmLight.CommandWpf;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Anchors;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using Quaneren.Core.Plotting;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Quaneren.Presentation.Pattern.Elements.Shared;
using Quaneren.Presentation.Pattern.Parameters;
using SharpDX;
using SharpDX.Direct2D1;
using SharpDX.DirectWrite;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Quaneren.Presentation.Pattern.Tools.Guides;
using Quaneren.Presentation.Core.Converters;
using Quaneren.Presentation.Core.Validation;
using Geometry = SharpDX.Direct2D1.Geometry;

namespace Quaneren.Presentation.Pattern.Tools.Creating
{
    public sealed class AnchorCreationTool : EditingTool
    {
        /// <summary>
        /// The order here matters: _anchorStyle must be set before RefreshProcessToolAvailability
        /// reads it, and AvailableToolItems must be filled before SelectedToolItem is assigned,
        /// because that assignment queries AvailableToolItems.
        /// </summary>
        public AnchorCreationTool(IEditor editor)
            : base(editor,
            @"https://help.example/docs/patternsmith-11/pattern-editor/design-tab/create-tools/anchors/",
            EditingToolFlags.ChangePanelContent |
            EditingToolFlags.ChangePanelContentToThis |
            EditingToolFlags.DeselectAllEntities |
            EditingToolFlags.DimUnusableEntityTypes,
            maximumSelectedCount: int.MaxValue,
            selectionFlags: SelectionVisibilityFlags.GeometryPointsExceptHandles)
        {
            Settings = GetSettings<AnchorCreationToolSettings>(true);
            // Unsubscribed in Cleanup; the handler drives cursor, highlight and preview while the
            // tool is active.
            SelectionAssistant.ClosestEntityChanged += SelectionAssistant_ClosestEntityChanged;
            // Binds the left-button-release profile to AddRemoveAnchors, so one click either adds
            // or removes an anchor.
            ProfileManager.AddProfiles(AddRemoveAnchorsProfiles, AddRemoveAnchors);
            // Assigns the backing fields rather than the properties, which skips the setters'
            // preview rebuilds, value clamping and negative-value rejection while the tool is
            // still being built.
            _anchorStyle = Settings.AnchorStyle;
            _radius = Settings.Radius;
            _length = Settings.Length;
            _distanceFromStart = Settings.DistanceFromStart;
            _distanceFromEnd = Settings.DistanceFromEnd;
            _count = Settings.Count;
            _createAsElements = Settings.CreateAsElements;
            _isLabelsVisible = Settings.IsLabelsVisible;
            {
                // Merges the process types allowed by every anchor style, without duplicates, so
                // the tool item list is built once; a later style change only toggles IsEnabled on
                // these items.
                List<ProcessType> processTypes = Anchor.CompatibilityMap.Values
                    .SelectMany(l => l).Distinct().ToList();
                _toolItems = EditingSource.ToolCollection
                    .Where(t => processTypes.Contains(t.ProcessType))
                    .Select(MakeProcessToolItem).ToList();
                // Fills AvailableToolItems; without it the FirstOrDefault call below would run on
                // a null collection.
                RefreshProcessToolAvailability();
                _selectedToolReference = Settings.SelectedToolReference;
                _selectedTool = Settings.SelectedTool;
                // Goes through the SelectedTool setter, so the tool reference, preview and check
                // marks are refreshed; if the saved tool is not among the enabled items, null is
                // assigned and _selectedTool is cleared.
                SelectedToolItem = AvailableToolItems.FirstOrDefault(i => i.Tool == _selectedTool);
            }
        }

        /// <summary>
        /// A plain object with no data, usable only as a reference-identity key.
        /// </summary>
        public static readonly object AnchorCreationValidationKey = new object();

        public override void Cleanup()
        {
            // Turns off the highlight set by the closest-entity handler, so no entity stays
            // highlighted after the tool closes.
            _lastVisual?.SetSelectionState(false, SelectionStateRenderOption.Render);
            _lastVisual = null;
            // A parameter with no anchor makes the handler only clear the preview descriptions.
            Canvas.RequestChanges(new RebuildAnchorPreviewParameter());
            SelectionAssistant.ClosestEntityChanged -= SelectionAssistant_ClosestEntityChanged;
            // Persists the current option values so the next instance's constructor restores them.
            Settings.AnchorStyle = _anchorStyle;
            Settings.SelectedToolReference = _selectedToolReference;
            Settings.Length = _length;
            Settings.Radius = _radius;
            Settings.DistanceFromStart = _distanceFromStart;
            Settings.DistanceFromEnd = _distanceFromEnd;
            Settings.Count = _count;
            Settings.CreateAsElements = _createAsElements;
            Settings.IsLabelsVisible = _isLabelsVisible;
            base.Cleanup();
        }

        public override string Name => Core.Properties.Resources.AnchorTool;

        public override string Description => Core.Properties.Resources.AnchorToolDescription;

        public override string ImageName => @"Anchor";

        public AnchorCreationToolSettings Settings { get; }

        /// <summary>
        /// Half of the default font padding, e.g. a padding of 4 gives 2; used to nudge labels away
        /// from their marks.
        /// </summary>
        public float DisplacementPadding => DefaultFontPadding / 2f;

        /// <summary>
        /// Arc length of the hovered continuous entity, or 0 when nothing is hovered.
        /// </summary>
        public double ElementLength => _elementLength;

        public double EntityDetectionRange => 100d;

        #region Common

        /// <summary>
        /// Only continuous entities can take anchors; the same predicate filters the selection
        /// assistant's detection.
        /// </summary>
        protected override bool IsEntityTypeUsable(Entity entity) => entity is ContinuousEntity;

        #endregion Common

        #region Selection Assistant

        /// <summary>
        /// Detection only, with no interactive points, and the assistant may not change the cursor
        /// because the closest-entity handler picks add or remove cursors itself.
        /// </summary>
        public override SelectionAssistantConfiguration GetSelectionAssistantConfiguration()
            => new SelectionAssistantConfiguration
            {
                AssistantMode = SelectionAssistantMode.DetectionOnly,
                DetectInteractivePoints = false,
                EntityDetectionRange = EntityDetectionRange,
                FilterFunction = IsEntityTypeUsable,
                IsCursorChangesAllowed = false
            };

        #region Selection Assistant Events

        private void SelectionAssistant_ClosestEntityChanged(object sender, EventArgs e)
        {
            // Hover changes are ignored while the tool is busy.
            if (IsBusy) return;
            {
                ContinuousEntity closestEntity = SelectionAssistant.ClosestEntity as ContinuousEntity;
                Set(() => ElementLength, ref _elementLength, closestEntity?.GetArcLength() ?? 0d);
                // Both commands depend on the closest entity, so their enabled state is
                // re-queried.
                AcceptCommand.RaiseCanExecuteChanged();
                RemoveAnchorCommand.RaiseCanExecuteChanged();
                RebuildVisualPreview();
                // The previous entity is unhighlighted before the new one is highlighted;
                // otherwise the old highlight would stay.
                _lastVisual?.SetSelectionState(false, SelectionStateRenderOption.Render);
                _lastVisual = null;
                if (closestEntity == null) { SetCursor(String.Empty); return; }
                // An entity that already carries an anchor shows the remove cursor, because a
                // click on it removes the anchor in Accept.
                SetCursor(closestEntity.DynamicEntities.Any(de => de is Anchor)
                    ? NormalGuideTool.RemoveGuideCursorName
                    : NormalGuideTool.AddGuideCursorName);
                // The visual can be null; _lastVisual then stays null and nothing is highlighted.
                EntityVisual visual = GetEntityVisual(closestEntity);
                visual?.SetSelectionState(true, SelectionStateRenderOption.Render);
                _lastVisual = visual;
            }
        }

        #endregion Selection Assistant Events

        #endregion Selection Assistant

        #region Profiles

        /// <summary>
        /// The profile data is ignored; Accept decides from the hovered entity whether to add or
        /// remove.
        /// </summary>
        private void AddRemoveAnchors(ProfileData data) => Accept();

        public IEnumerable<Profile> AddRemoveAnchorsProfiles
        {
            get
            {
                yield return new MouseProfile(id: @"AddRemoveAnchors", mouseEvent: MouseEvent.MouseUp, changedButton: MouseButton.Left);
            }
        }

        #endregion Profiles

        #region Actions

        #region Anchor Preview

        /// <summary>
        /// Returns early when nothing is shown, so the canvas is not called. The list and the text
        /// map are cleared together so they stay in sync.
        /// </summary>
        private void ClearAnchorPreviewRenderDescriptions()
        {
            if (!_renderDescriptions.Any()) return;
            Canvas.RemoveRenderDescriptions(_renderDescriptions);
            _renderDescriptions.Clear();
            _renderDescriptionsTextMap.Clear();
        }

        /// <summary>
        /// Builds one primitive's geometry with the identity transform and returns null if no
        /// geometry exists, which the caller skips. The brush is chosen from the tool that the tool
        /// map assigns to the primitive's layer.
        /// </summary>
        private RenderDescription BuildAnchorPrimitiveRenderDescription(Entity entity, ToolMap toolMap)
        {
            Geometry geometry = GeometryBuilders.Get(entity, toolMap, Matrix3x2.Identity);
            if (geometry == null) return null;
            int brush = Editor.Brushes.Tools[toolMap[entity.Layer]];
            return new RenderDescription(new GeometryElement(geometry, brush))
            {
                ZOrder = PatternRenderingZOrders.Notch
            };
        }

        /// <summary>
        /// Point used for the label and for measuring: the bounds center for point and circle
        /// anchors, the line midpoint for line anchors; any other style throws.
        /// </summary>
        private static Point2d GetAnchorPrimitivePosition(Anchor anchor, Entity primitive)
        {
            switch (anchor.EntityType)
            {
                case AnchorEntityType.Point:
                case AnchorEntityType.Circle: return primitive.GetBounds().Center;
                case AnchorEntityType.Line: return ((LineEntity)primitive).Geometry.Center();
                default: throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Settings shared by every label: anchor rendering group, anchor Z order and per-primitive
        /// antialiasing.
        /// </summary>
        private static RenderDescription BuildTextRenderDescription(RenderElement element) => new RenderDescription(element)
        {
            RenderingGroup = PatternRenderingGroups.Anchors,
            ZOrder = PatternRenderingZOrders.Anchor,
            AntialiasMode = AntialiasMode.PerPrimitive
        };

        /// <summary>
        /// The label's world position goes into a translation matrix; the alignments and the
        /// view-space displacement then offset it on screen.
        /// </summary>
        private RenderDescription BuildTextRenderDescription(string text, int brush, Vector2 position, Vector2 viewSpaceDisplacement, TextElementHorizontalAlignment horizontalAlignment, TextElementVerticalAlignment verticalAlignment)
            => BuildTextRenderDescription(new TextElement(Editor.Canvas, Matrix3x2.Translation(position), text, Editor.DefaultFontFamily, Editor.DefaultFontSize, brush, BasicElementFlags.Scaled | BasicElementFlags.TranslationVectorOnly)
            {
                HorizontalAlignment = horizontalAlignment,
                VerticalAlignment = verticalAlignment,
                ViewSpaceDisplacement = viewSpaceDisplacement
            });

        /// <summary>
        /// Initial screen offset of a label. Points on a non-Notch layer move by padding on both
        /// axes, e.g. (2, 2) for a padding of 2. Notch points and circles move vertically only.
        /// Lines get zero, because ReviseLineAnchorPosition replaces it.
        /// </summary>
        private Vector2 GetViewSpaceDisplacementFromAnchorStyle(Anchor anchor, ToolMap toolMap)
        {
            switch (anchor.EntityType)
            {
                case AnchorEntityType.Point:
                    {
                        var isVMark = toolMap[anchor.Layer].ProcessType == ProcessType.Notch;
                        if (!isVMark) return new Vector2(DisplacementPadding, DisplacementPadding);
                        return new Vector2(0f, DisplacementPadding);
                    }

                case AnchorEntityType.Circle:
                    {
                        return new Vector2(0f, DisplacementPadding);
                    }

                case AnchorEntityType.Line:
                    {
                        return new Vector2(0f, 0f);
                    }

                default: throw new ArgumentOutOfRangeException(nameof(anchor.EntityType), anchor.EntityType, null);
            }
        }

        /// <summary>
        /// Initial label alignment per style. Points on a non-Notch layer are centered above the
        /// mark, other points and circles are left-aligned, and lines are vertically centered.
        /// </summary>
        private (TextElementHorizontalAlignment, TextElementVerticalAlignment) GetTextAlignmentFromAnchorStyle(Anchor anchor, ToolMap toolMap)
        {
            switch (anchor.EntityType)
            {
                case AnchorEntityType.Point:
                    {
                        var isVMark = toolMap[anchor.Layer].ProcessType == ProcessType.Notch;
                        if (!isVMark)
                            return (TextElementHorizontalAlignment.Center, TextElementVerticalAlignment.Bottom);
                        return (TextElementHorizontalAlignment.Left, TextElementVerticalAlignment.Bottom);
                    }

                case AnchorEntityType.Circle:
                    {
                        return (TextElementHorizontalAlignment.Left, TextElementVerticalAlignment.Bottom);
                    }

                case AnchorEntityType.Line:
                    {
                        return (TextElementHorizontalAlignment.Left, TextElementVerticalAlignment.Center);
                    }

                default: throw new ArgumentOutOfRangeException(nameof(anchor.EntityType), anchor.EntityType, null);
            }
        }

        /// <summary>
        /// Places a label by comparing half the mark's diagonal, scaled into view units, with half
        /// the text's diagonal plus padding. For Notch points the text value is doubled first.
        /// Example: 2×2 bounds at scale 10 gives about 14.1, and 30×12 text with padding 4 gives
        /// about 20.2. The mark is smaller, so the label is shifted by the anchor radius and a
        /// point label becomes left-aligned.
        /// </summary>
        private void RevisePointOrCircleAnchorPosition(RenderDescription renderDescription, Anchor anchor, Entity primitive, ToolMap toolMap)
        {
            var text = (TextElement)renderDescription.Element;
            RectangularBounds bounds = primitive.GetBounds();
            RectangleF rectangle = text.LayoutRectangle;
            // The mark's size is multiplied by the viewer scale factor so it can be compared with
            // the text layout size; zooming can therefore flip the choice.
            var halfMarkDiagonalInClientSpace = Math.Sqrt(bounds.Width * bounds.Width + bounds.Height * bounds.Height) / 2 * Canvas.Viewer.ScaleFactor;
            var halfTextDiagonal = Math.Sqrt(rectangle.Width * rectangle.Width + rectangle.Height * rectangle.Height) / 2 + DefaultFontPadding;
            var newTextPosition = bounds.Center;
            bool isVMark = toolMap[anchor.Layer].ProcessType == ProcessType.Notch;
            if (anchor.EntityType == AnchorEntityType.Point && isVMark)
            {
                halfTextDiagonal *= 2;
            }

            // The mark is too small to hold the label, so the label is moved off it by the radius
            // along y.
            if (halfMarkDiagonalInClientSpace < halfTextDiagonal)
            {
                newTextPosition += new Point2d(0d, anchor.Radius);

                if(anchor.EntityType == AnchorEntityType.Point)
                {
                    text.ViewSpaceDisplacement = new Vector2(0, DisplacementPadding);
                    text.HorizontalAlignment = TextElementHorizontalAlignment.Left;
                }
            }
            else
            {
                // The mark is large enough, so only point labels get an adjusted alignment; circle
                // labels keep their initial settings.
                if(anchor.EntityType == AnchorEntityType.Point)
                {
                    if(isVMark)
                    {
                        text.ViewSpaceDisplacement = new Vector2(DisplacementPadding, DisplacementPadding);
                        text.HorizontalAlignment = TextElementHorizontalAlignment.Center;
                    }

                    else
                    {
                        text.ViewSpaceDisplacement = new Vector2(0, DisplacementPadding);
                        text.HorizontalAlignment = TextElementHorizontalAlignment.Left;
                    }
                }
            }

            // The translation always restarts from the bounds center, which overrides the position
            // given when the text element was built.
            text.Transform = Matrix3x2.Translation(newTextPosition.ToVector2());
        }

        /// <summary>
        /// Offsets a line anchor's label, which starts at the line's B end, along the reversed line
        /// direction V, using the text's layout size and the font padding.
        /// </summary>
        private void ReviseLineAnchorPosition(RenderDescription renderDescription, Entity primitive)
        {
            var line = (LineEntity)primitive;
            var text = (TextElement)renderDescription.Element;
            text.ViewSpaceDisplacement = TextPlacementHelpers.GetViewSpaceDisplacementVector(text.LayoutRectangle, -line.Geometry.V, DefaultFontPadding);
        }

        /// <summary>
        /// Case order matters: the guarded case catches non-Notch points first, and those keep
        /// their initial placement. Notch points and circles take the size-based placement, and
        /// lines take the direction-based placement.
        /// </summary>
        private void ReviseAnchorPosition(RenderDescription renderDescription, Anchor anchor, Entity primitive, ToolMap toolMap)
        {
            switch (anchor.EntityType)
            {
                case AnchorEntityType.Point when toolMap[anchor.Layer].ProcessType != ProcessType.Notch:
                    break;
                case AnchorEntityType.Point:
                case AnchorEntityType.Circle:
                    {
                        RevisePointOrCircleAnchorPosition(renderDescription, anchor, primitive, toolMap);
                    }; break;
                case AnchorEntityType.Line:
                    {
                        ReviseLineAnchorPosition(renderDescription, primitive);
                        break;
                    }
            }
        }

        /// <summary>
        /// For each entity and each primitive the anchor produces, adds a geometry description and,
        /// when labels are on, a distance label. Each label is also recorded in a map keyed by its
        /// primitive for later revision. Everything is added to the canvas in one call at the end.
        /// </summary>
        private void BuildAnchorPreviewRenderDescriptions(RebuildAnchorPreviewParameter parameter)
        {
            foreach (ContinuousEntity entity in parameter.Entities)
            {
                foreach (Entity primitive in parameter.Anchor.GetAnchorPrimitives(entity))
                {
                    RenderDescription renderDescription = BuildAnchorPrimitiveRenderDescription(primitive, parameter.ToolMap);
                    if (renderDescription == null) continue;
                    _renderDescriptions.Add(renderDescription);
                    if (parameter.IsLabelsVisible)
                    {
                        // The label value is the distance along the entity to the curve point
                        // closest to the primitive's position, formatted for the current length
                        // units and followed by the unit label.
                        var position = GetAnchorPrimitivePosition(parameter.Anchor, primitive);
                        var referencePoint = entity.ClosestCurvePoint(position);
                        var distance = entity.GetNotchDistance(referencePoint);
                        var text = distance.ToString(LengthUnitsConverter.GetFormat()) + " " + parameter.UnitSettings.LengthUnitsLabel;
                        int brush = Editor.Brushes.Common[PatternBrush.MeasureText];
                        var viewSpaceDisplacement = GetViewSpaceDisplacementFromAnchorStyle(parameter.Anchor, parameter.ToolMap);
                        var (horizontalAlignment, verticalAlignment) = GetTextAlignmentFromAnchorStyle(parameter.Anchor, parameter.ToolMap);
                        // Line labels start at the line's B end instead of its midpoint.
                        if (parameter.Anchor.EntityType == AnchorEntityType.Line)
                            position = ((LineEntity)primitive).B;
                        RenderDescription textDescription = BuildTextRenderDescription(text, brush, position.ToVector2(), viewSpaceDisplacement, horizontalAlignment, verticalAlignment);
                        ReviseAnchorPosition(textDescription, parameter.Anchor, primitive, parameter.ToolMap);
                        _renderDescriptions.Add(textDescription);
                        // Dictionary.Add throws if the same primitive object is returned twice by
                        // GetAnchorPrimitives.
                        _renderDescriptionsTextMap.Add(primitive, textDescription);
                    }
                }
            }
            // Skips the canvas call when no primitive produced geometry.
            if (!_renderDescriptions.Any()) return;
            Canvas.AddRenderDescriptions(_renderDescriptions);
        }

        /// <summary>
        /// Always clears first so previews never pile up; a parameter without an anchor only
        /// clears.
        /// </summary>
        private void RebuildAnchorPreviewRenderDescriptions(RebuildAnchorPreviewParameter parameter)
        {
            ClearAnchorPreviewRenderDescriptions();
            if (parameter.Anchor != null) BuildAnchorPreviewRenderDescriptions(parameter);
        }

        /// <summary>
        /// Re-runs the placement of labels that are already shown. Only point and circle placement
        /// reads the viewer scale factor, so non-Notch points and lines return without changes.
        /// </summary>
        private void ReviseAnchorPosition(ReviseAnchorPositionParameter parameter)
        {
            switch (parameter.Anchor.EntityType)
            {
                case AnchorEntityType.Point when parameter.ToolMap[parameter.Anchor.Layer].ProcessType != ProcessType.Notch:
                    return;
                case AnchorEntityType.Point:
                case AnchorEntityType.Circle:
                    {
                        foreach (KeyValuePair<Entity, RenderDescription> kp in _renderDescriptionsTextMap)
                        {
                            RevisePointOrCircleAnchorPosition(kp.Value, parameter.Anchor, kp.Key, parameter.ToolMap);
                        }
                    }; break;
                case AnchorEntityType.Line:
                    {
                        return;
                    }
            }
        }

        #endregion Anchor Preview

        #region Ingoing Requests

        /// <summary>
        /// Handles the two preview parameter types; any other parameter is ignored here.
        /// </summary>
        protected override void Canvas_ChangesRequested(object sender, Core.Rendering.Actions.ChangesRequested e)
        {
            switch (e.Parameter)
            {
                case RebuildAnchorPreviewParameter parameter:
                    {
                        RebuildAnchorPreviewRenderDescriptions(parameter);
                    }; break;
                case ReviseAnchorPositionParameter parameter:
                    {
                        ReviseAnchorPosition(parameter);
                        break;
                    }
            }
        }

        #endregion Ingoing Requests

        #region Overrides

        protected override void Editor_ChangesCompleted(object sender, ChangesCompletedEventArgs e)
        {
            base.Editor_ChangesCompleted(sender, e);
            // A finished edit can change which entity is closest or whether it has an anchor, so
            // detection runs again.
            SelectionAssistant.Detect();
        }

        protected override void Viewer_ViewChanged(object sender, EventArgs e)
        {
            base.Viewer_ViewChanged(sender, e);
            SelectionAssistant.Detect();
        }

        protected override void Editor_CurrentStateChanged(object sender, StateEventArgs e)
        {
            // BeginInvoke queues detection on the canvas dispatcher, so it runs after the current
            // state change has been handled rather than during it.
            Canvas.Dispatcher.BeginInvoke((System.Action)(() => SelectionAssistant.Detect()));
        }

        /// <summary>
        /// Builds the anchor from the layer of the selected tool and the current option values;
        /// start and end distances are wrapped as non-negative values with a 1e-05 argument, radius
        /// and length as positive values.
        /// </summary>
        private Anchor GetAnchor()
            => new Anchor(EditingSource.ToolMap.GetLayer(_selectedTool), _anchorStyle, _count,
                new PositiveDouble(_radius), new PositiveDouble(_length),
                new NonnegativeDouble(_distanceFromStart, 1e-05), new NonnegativeDouble(_distanceFromEnd, 1e-05));

        /// <summary>
        /// A preview is shown only when the hovered entity has no anchor and the anchor fits. For
        /// example, with an arc length of 10, distances 3 and 6 fit (9 &lt; 10), but 4 and 6 do not
        /// (10 is not less than 10). In every other case an empty parameter clears the preview.
        /// </summary>
        protected override void RebuildVisualPreview()
        {
            ContinuousEntity entity = SelectionAssistant.ClosestEntity as ContinuousEntity;
            bool isAnchorAbsent = entity != null
                && !entity.DynamicEntities.Any(e => e is Anchor);
            bool anchorWillBeFit = entity != null && DistanceFromStart + DistanceFromEnd < entity.GetArcLength();
            RebuildAnchorPreviewParameter param = isAnchorAbsent && anchorWillBeFit
                ? new RebuildAnchorPreviewParameter(new[] { entity }, GetAnchor(), EditingSource.ToolMap, EditingSource.SettingsSource, _isLabelsVisible)
                : new RebuildAnchorPreviewParameter();
            Canvas.RequestChanges(param);
        }
        #endregion

        #endregion Actions

        #region Active Object Properties

        #region Anchor style

        #region Combo box wiring

        /// <summary>
        /// The order here is the order shown in the style combo box.
        /// </summary>
        private static IEnumerable<AnchorEntityTypeItem> GetAnchorEntityTypeItems()
        {
            yield return new AnchorEntityTypeItem(AnchorEntityType.Point);
            yield return new AnchorEntityTypeItem(AnchorEntityType.Circle);
            yield return new AnchorEntityTypeItem(AnchorEntityType.Line);
        }

        /// <summary>
        /// Built on first access and cached in _anchorEntityTypesItems.
        /// </summary>
        public ReadOnlyCollection<AnchorEntityTypeItem> AnchorEntityTypeItems => _anchorEntityTypesItems ?? (_anchorEntityTypesItems = GetAnchorEntityTypeItems().ToList().AsReadOnly());

        public AnchorEntityTypeItem SelectedAnchorEntityTypeItem
        {
            // Finds the item matching the current style; setting it forwards to AnchorStyle so all
            // the style side effects run.
            get { return AnchorEntityTypeItems.First(i => i.EntityType == _anchorStyle); }
            set { AnchorStyle = value.EntityType; }
        }

        #endregion Combo box wiring

        public AnchorEntityType AnchorStyle
        {
            get { return _anchorStyle; }
            set
            {
                // Availability is refreshed right after the style changes, so the enabled check
                // below sees the new style.
                Set(() => AnchorStyle, ref _anchorStyle, value);
                RaisePropertyChanged(() => SelectedAnchorEntityTypeItem);
                RefreshProcessToolAvailability();
                RaisePropertyChanged(() => LengthPanelVisibility);
                RaisePropertyChanged(() => RadiusPanelVisibility);
                // A new style can disable the current tool; the first enabled tool is then chosen
                // instead, or none if the style enables no tool at all.
                if (SelectedToolItem == null || !SelectedToolItem.IsEnabled)
                {
                    // AvailableToolItems holds only enabled items, so this takes its first item,
                    // or null when none exists.
                    SelectedTool = AvailableToolItems.FirstOrDefault(i => i.IsEnabled)?.Tool;
                    // Clears every check mark, then checks only the newly selected item.
                    foreach (ProcessToolItem item in _toolItems) item.IsChecked = false;
                    if (SelectedToolItem != null) SelectedToolItem.IsChecked = true;
                    RaisePropertyChanged(() => SelectedTool);
                    RaisePropertyChanged(() => SelectedToolItem);
                }
                RebuildVisualPreview();
            }
        }

        #endregion Anchor style

        #region Tool

        #region Combo box wiring

        /// <summary>
        /// Bound to each item's apply command; selecting the item forwards to SelectedTool.
        /// </summary>
        private void ApplyPlottingTool(ProcessToolItem item)
        {
            SelectedToolItem = item;
            RaisePropertyChanged(() => SelectedToolItem);
        }

        private ProcessToolItem MakeProcessToolItem(Tool tool)
            => new ProcessToolItem(tool)
            {
                ApplyCommand = new RelayCommand<ProcessToolItem>(ApplyPlottingTool)
            };

        /// <summary>
        /// Replaced by RefreshProcessToolAvailability with the items enabled for the current style.
        /// </summary>
        public IReadOnlyCollection<ProcessToolItem> AvailableToolItems { get; private set; }

        public ProcessToolItem SelectedToolItem
        {
            // Matched by reference; gives null when the selected tool is not among the enabled
            // items.
            get { return AvailableToolItems.FirstOrDefault(i => ReferenceEquals(i.Tool, SelectedTool)); }
            set { SelectedTool = value?.Tool; }
        }

        #endregion Combo box wiring

        public Tool SelectedTool
        {
            get { return _selectedTool; }
            set
            {
                Set(() => SelectedTool, ref _selectedTool, value);
                // A null tool, or a tool with no layer in the tool map, is stored but keeps the
                // old reference, preview and check marks.
                if (value == null) return;
                if (EditingSource.ToolMap.GetLayer(value) == null) return;
                // The reference is stored as process type plus index in the tool collection, and
                // Cleanup saves it to settings.
                _selectedToolReference = new ToolReference(value.ProcessType, EditingSource.SettingsSource.ToolCollection.GetToolIndex(value));
                RebuildVisualPreview();
                foreach (ProcessToolItem item in _toolItems) item.IsChecked = false;
                if (SelectedToolItem != null) SelectedToolItem.IsChecked = true;
            }
        }

        /// <summary>
        /// Enables each item whose process type the compatibility map allows for the current style,
        /// rebuilds the enabled list, and notifies bindings of both the list and the selection.
        /// </summary>
        private void RefreshProcessToolAvailability()
        {
            foreach (ProcessToolItem item in _toolItems)
                item.IsEnabled = Anchor.CompatibilityMap[_anchorStyle].Contains(item.Tool.ProcessType);
            AvailableToolItems = _toolItems.Where(t => t.IsEnabled).ToList();
            RaisePropertyChanged(() => AvailableToolItems);
            RaisePropertyChanged(() => SelectedToolItem);
        }

        #endregion Tool

        #region Properties

        #region Length

        #region Length Panel Visibility

        /// <summary>
        /// Length applies only to line anchors and radius only to other styles; these visibilities
        /// also decide which of the two CanAccept checks.
        /// </summary>
        public Visibility LengthPanelVisibility
            => _anchorStyle == AnchorEntityType.Line ? Visibility.Visible : Visibility.Collapsed;

        #endregion Length Panel Visibility

        public double Length
        {
            get { return _length; }
            set
            {
                // Values below 0.0195 are raised to 0.0195, e.g. entering 0 stores 0.0195, so the
                // length stays positive.
                Set(() => Length, ref _length, value < 0.0195 ? 0.0195 : value);
                RebuildVisualPreview();
            }
        }

        #endregion Length

        #region Radius

        #region Radius Panel Visibility

        public Visibility RadiusPanelVisibility
            => _anchorStyle != AnchorEntityType.Line ? Visibility.Visible : Visibility.Collapsed;

        #endregion Radius Panel Visibility

        public double Radius
        {
            get { return _radius; }
            set
            {
                // Same lower bound as Length, e.g. entering -1 stores 0.0195.
                Set(() => Radius, ref _radius, value < 0.0195 ? 0.0195 : value);
                RebuildVisualPreview();
            }
        }

        #endregion Radius

        #region Distance From Start

        public double DistanceFromStart
        {
            get { return _distanceFromStart; }
            set
            {
                // Negative input is rejected. Raising PropertyChanged with the unchanged value
                // makes bound controls read the old value back.
                if (value < 0d)
                {
                    RaisePropertyChanged(() => DistanceFromStart);
                    return;
                }

                Set(() => DistanceFromStart, ref _distanceFromStart, value);
                RebuildVisualPreview();
            }
        }

        #endregion Distance From Start

        #region Distance From End

        public double DistanceFromEnd
        {
            get { return _distanceFromEnd; }
            set
            {
                if (value < 0d)
                {
                    RaisePropertyChanged(() => DistanceFromEnd);
                    return;
                }

                Set(() => DistanceFromEnd, ref _distanceFromEnd, value);
                RebuildVisualPreview();
            }
        }

        #endregion Distance From End

        #region Count

        public int Count
        {
            get { return _count; }
            set
            {
                // Counts below 1 are rejected the same way, so at least one anchor is requested.
                if (value < 1)
                {
                    RaisePropertyChanged(() => Count);
                    return;
                }

                Set(() => Count, ref _count, value);
                RebuildVisualPreview();
            }
        }

        #endregion Count

        #region Create As Elements

        public bool CreateAsElements
        {
            get { return _createAsElements; }
            // Only read when accepting, since the preview looks the same either way, so no rebuild
            // is needed.
            set { Set(() => CreateAsElements, ref _createAsElements, value); }
        }

        #endregion Create As Elements

        #region Show Labels

        public bool IsLabelsVisible
        {
            get { return _isLabelsVisible; }
            // Labels are part of the preview, so toggling them rebuilds it.
            set { Set(() => IsLabelsVisible, ref _isLabelsVisible, value); RebuildVisualPreview(); }
        }

        #endregion Show Labels

        #endregion Properties

        #endregion Active Object Properties

        #region Accepting

        /// <summary>
        /// True only when the hovered entity is continuous, has no anchor, and the distances leave
        /// room on it, which is the same fit test RebuildVisualPreview uses.
        /// </summary>
        private bool IsDetectedEntityAnchorAbsent()
        {
            return SelectionAssistant.ClosestEntity is ContinuousEntity closestEntity
                    && !closestEntity.DynamicEntities.Any(de => de is Anchor)
                    && (DistanceFromStart + DistanceFromEnd < closestEntity.GetArcLength());
        }

        /// <summary>
        /// Requires a hovered continuous entity that belongs to the editable pattern, a stored tool
        /// reference, non-negative distances, and a positive length or radius for the visible
        /// panel. The add-or-remove choice is left to Accept.
        /// </summary>
        protected override bool CanAccept() =>
            SelectionAssistant.ClosestEntity is ContinuousEntity closestEntity
            && EditingSource.EditablePattern.Entities.Contains(closestEntity) && _selectedToolReference != null
            && DistanceFromEnd >= 0d && DistanceFromStart >= 0d
            && (LengthPanelVisibility != Visibility.Visible || Length > 0d)
            && (RadiusPanelVisibility != Visibility.Visible || Radius > 0d);

        /// <summary>
        /// Returns a copy of the entity whose dynamic entities keep everything except existing
        /// anchors, with the new anchor appended last, so an entity carries at most one anchor.
        /// </summary>
        public static Entity GetEntityWithAnchor(ContinuousEntity entity, Anchor anchor)
            => entity.With(dynamicEntities: entity.DynamicEntities
                .Where(e => !(e is Anchor)).Concat(new[] { anchor })
                .ToList().AsReadOnly());

        /// <summary>
        /// Returns a copy of the entity with every anchor removed from its dynamic entities; other
        /// dynamic entities stay in order.
        /// </summary>
        public static Entity GetEntityWithoutAnchor(ContinuousEntity entity)
            => entity.With(dynamicEntities: entity.DynamicEntities.Where(e => !(e is Anchor))
                .ToList().AsReadOnly());

        protected override void Accept(ProfileData data = null)
        {
            if (!CanAccept()) return;
            // Clicking an entity that already has an anchor removes it instead of adding a second
            // one.
            if (!(SelectionAssistant.ClosestEntity is ContinuousEntity closestEntity) || closestEntity.DynamicEntities.Any(e => e is Anchor))
            {
                RemoveAnchorFromDetectedEntity();
                return;
            }

            Anchor anchor = GetAnchor();
            if (CreateAsElements)
            {
                // When creating as elements, the anchor's primitives are added as standalone
                // entities and the hovered entity itself is not given an anchor.
                ReadOnlyCollection<Entity> primitives = anchor.GetAnchorPrimitives(closestEntity).ToList().AsReadOnly();
                AddEntities(primitives, new AnchorCreationToolReport(primitives, anchor));
                RemoveAnchorFromDetectedEntity();
            }
            else
            {
                // Otherwise the entity is replaced by a copy carrying the anchor, and the report
                // records both lists and the anchor.
                ReadOnlyCollection<Entity> originalList = new List<Entity> { closestEntity }.AsReadOnly();
                ReadOnlyCollection<Entity> newList = originalList.Select(e => GetEntityWithAnchor((ContinuousEntity)e, anchor)).ToList().AsReadOnly();
                AnchorCreationToolReport report = new AnchorCreationToolReport(originalList, newList, anchor);
                ReplaceEntities(originalList, newList, report);
            }
        }

        private void RemoveAnchorFromDetectedEntity()
        {
            // Nothing happens unless the hovered entity is continuous and carries an anchor.
            if (!(SelectionAssistant.ClosestEntity is ContinuousEntity closestEntity) || !closestEntity.DynamicEntities.Any(e => e is Anchor))
            {
                return;
            }

            ReadOnlyCollection<Entity> originalList = new List<Entity> { closestEntity }.AsReadOnly();
            // The entity is swapped for a copy without anchors, and the change is recorded in a
            // RemoveAnchorReport.
            ReadOnlyCollection<Entity> newList = originalList.Select(AnchorProperties.GetEntityWithoutAnchor).ToList().AsReadOnly();
            RemoveAnchorReport report = new RemoveAnchorReport(originalList, newList);
            ReplaceEntities(originalList, newList, report);
        }

        #region Remove anchor command

        /// <summary>
        /// Enabled whenever an entity is hovered unless it could take a new anchor. This includes
        /// an anchorless entity that is too short, for which the command then changes nothing.
        /// </summary>
        private bool CanRemoveAnchor() => SelectionAssistant.ClosestEntity != null && !IsDetectedEntityAnchorAbsent();

        /// <summary>
        /// Created on first access and cached in _removeAnchorCommand.
        /// </summary>
        public RelayCommand RemoveAnchorCommand => _removeAnchorCommand ?? (_removeAnchorCommand = new RelayCommand(RemoveAnchorFromDetectedEntity, CanRemoveAnchor));

        #endregion Remove anchor command

        public override void UpdateFromContextMenuClose()
        {
            // The cursor may have moved while the context menu was open, so the closest entity is
            // detected again.
            SelectionAssistant.Detect();
        }

        #endregion Accepting

        #region Helping

        /// <summary>
        /// Help lines shown for the left mouse button, Tab and Esc.
        /// </summary>
        protected override IEnumerable<object> GetHelpTextItems()
        {
            yield return new HelpTextItem(@"LMB", Pattern.Properties.Resources.AnchorCreationToolHelpTextForLmb);
            yield return new HelpTextItem(@"Tab", Pattern.Properties.Resources.FocusPropertiesHelpText);
            yield return new HelpTextItem(@"Esc", Pattern.Properties.Resources.ActivateSelectorHelpText);
        }

        #endregion Helping

        #region Data members

        #region Selection Assistant Members

        /// <summary>
        /// The entity visual highlighted by the hover handler, kept so it can be unhighlighted on
        /// the next change or in Cleanup.
        /// </summary>
        private EntityVisual _lastVisual;
        private double _elementLength;

        #endregion Selection Assistant Members

        #region Anchor preview

        /// <summary>
        /// Every preview description currently on the canvas, both geometry and labels, so one call
        /// can remove them all.
        /// </summary>
        private readonly List<RenderDescription> _renderDescriptions = new List<RenderDescription>();
        /// <summary>
        /// Maps each anchor primitive to its label description; it is used to re-run point and
        /// circle label placement without rebuilding.
        /// </summary>
        private readonly Dictionary<Entity, RenderDescription> _renderDescriptionsTextMap = new Dictionary<Entity, RenderDescription>();

        #endregion Anchor preview


        #region Active Object Properties

        private ReadOnlyCollection<AnchorEntityTypeItem> _anchorEntityTypesItems;
        private AnchorEntityType _anchorStyle;
        /// <summary>
        /// Persisted tool identity; while it is null, CanAccept returns false.
        /// </summary>
        private ToolReference _selectedToolReference;
        /// <summary>
        /// Built once in the constructor from tools of any anchor-compatible process type; only the
        /// items' flags change afterwards.
        /// </summary>
        private readonly IReadOnlyCollection<ProcessToolItem> _toolItems;
        private Tool _selectedTool;
        private double _length;
        private double _radius;
        private double _distanceFromStart;
        private double _distanceFromEnd;
        private int _count;
        private bool _createAsElements;
        private bool _isLabelsVisible;

        #endregion Active Object Properties

        #region Removing

        /// <summary>
        /// Backing field for RemoveAnchorCommand, created on first access.
        /// </summary>
        private RelayCommand _removeAnchorCommand;

        #endregion Removing

        #endregion Data members
    }
}
