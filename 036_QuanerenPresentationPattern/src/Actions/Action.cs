/*
 * Keyboard and mouse actions for the pattern editor. Each sealed class derives from Action, names
 * itself through Id, lists the input Profiles that trigger it, and does its work in Execute. All
 * but one of them first return early when the editor IsBusy or when CurrentState is not the state
 * they expect. The actions that change geometry hand old and new entities to ReplaceEntities
 * together with an OperationReport subclass, which supplies the undo title, description, icon name
 * and details text. The drag and rotate commits do not track input themselves: they read the
 * entities, start point, center and angle that earlier states recorded, and build transformed
 * entities from them.
 */
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.Plotting;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Pattern.Properties;
using Quaneren.Presentation.Pattern.States;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace Quaneren.Presentation.Pattern.Actions
{
    /// <summary>
    /// Picks a plotting tool for the editing source from Shift plus a letter key.
    /// </summary>
    public sealed class AssignPlottingTool : Action
    {
        private const string Cid = nameof(AssignPlottingTool);

        /// <summary>
        /// Left and right Shift; every profile in the table below receives this array as its
        /// modifier keys, with ModifierKeyState.One.
        /// </summary>
        private static readonly Key[] Modifiers = { Key.LeftShift, Key.RightShift };

        /// <summary>
        /// Serves both as the list of triggers and as the lookup Execute uses, so the profile
        /// carried by ProfileData must match one of these keys. Some keys share a process type and
        /// differ by index: Shift+C gives Cut with the default index, while Shift+A gives Cut with
        /// index 1.
        /// </summary>
        private static readonly Dictionary<Profile, ToolReference> ProfileTypes = new Dictionary<Profile, ToolReference>
        {
            { new ModifierKeyProfile(Cid, System.Windows.Input.Key.M, KeyState.Down, false, Modifiers, ModifierKeyState.One), new ToolReference(ProcessType.Mark) },
            { new ModifierKeyProfile(Cid, System.Windows.Input.Key.B, KeyState.Down, false, Modifiers, ModifierKeyState.One), new ToolReference(ProcessType.Punch, index: 0) },
            { new ModifierKeyProfile(Cid, System.Windows.Input.Key.C, KeyState.Down, false, Modifiers, ModifierKeyState.One), new ToolReference(ProcessType.Cut) },
            { new ModifierKeyProfile(Cid, System.Windows.Input.Key.A, KeyState.Down, false, Modifiers, ModifierKeyState.One), new ToolReference(ProcessType.Cut, index: 1) },
            { new ModifierKeyProfile(Cid, System.Windows.Input.Key.D, KeyState.Down, false, Modifiers, ModifierKeyState.One), new ToolReference(ProcessType.Drill) },
            { new ModifierKeyProfile(Cid, System.Windows.Input.Key.V, KeyState.Down, false, Modifiers, ModifierKeyState.One), new ToolReference(ProcessType.Notch) },
            { new ModifierKeyProfile(Cid, System.Windows.Input.Key.R, KeyState.Down, false, Modifiers, ModifierKeyState.One), new ToolReference(ProcessType.Reference) },
        };

        public AssignPlottingTool(IEditor editor) : base(editor, registerLoaded: false) { }

        public override string Id => Cid;

        /// <summary>
        /// The dictionary keys are exposed directly, so the registered profiles are the very
        /// objects the lookup in Execute is built on.
        /// </summary>
        public override IEnumerable<Profile> Profiles => ProfileTypes.Keys;

        public override void Execute(ProfileData data)
        {
            // A profile missing from the table, or a busy editor, leaves the tool assignment
            // unchanged.
            if (!IsBusy && ProfileTypes.TryGetValue(data.Profile, out var reference))
            {
                EditingSource.AssignPlottingTool(reference);
            }
        }
    }

    /// <summary>
    /// Ctrl plus a digit from 0 to 5: 0 removes seams from the selection, and 1 to 5 apply a seam
    /// preset by position.
    /// </summary>
    public sealed class AddSeamToEntities : Action
    {
        public AddSeamToEntities(IEditor editor) : base(editor, registerLoaded: false) { }

        public override string Id => nameof(AddSeamToEntities);

        public override IEnumerable<Profile> Profiles
        {
            get
            {
                // Each enumeration of Profiles yields new profile objects. Execute never compares
                // against them and reads the pressed digit from the key event instead.
                yield return new ModifierKeyProfile(Id, Key.D0, KeyState.Down, false, new[] { System.Windows.Input.Key.LeftCtrl, System.Windows.Input.Key.RightCtrl }, ModifierKeyState.One);
                yield return new ModifierKeyProfile(Id, Key.D1, KeyState.Down, false, new[] { System.Windows.Input.Key.LeftCtrl, System.Windows.Input.Key.RightCtrl }, ModifierKeyState.One);
                yield return new ModifierKeyProfile(Id, Key.D2, KeyState.Down, false, new[] { System.Windows.Input.Key.LeftCtrl, System.Windows.Input.Key.RightCtrl }, ModifierKeyState.One);
                yield return new ModifierKeyProfile(Id, Key.D3, KeyState.Down, false, new[] { System.Windows.Input.Key.LeftCtrl, System.Windows.Input.Key.RightCtrl }, ModifierKeyState.One);
                yield return new ModifierKeyProfile(Id, Key.D4, KeyState.Down, false, new[] { System.Windows.Input.Key.LeftCtrl, System.Windows.Input.Key.RightCtrl }, ModifierKeyState.One);
                yield return new ModifierKeyProfile(Id, Key.D5, KeyState.Down, false, new[] { System.Windows.Input.Key.LeftCtrl, System.Windows.Input.Key.RightCtrl }, ModifierKeyState.One);
            }
        }

        /// <summary>
        /// Turns a digit key into its number. Only D0 through D5 are registered above, and any
        /// other key throws ArgumentOutOfRangeException.
        /// </summary>
        private static int GetKeyNumber(System.Windows.Input.Key key)
        {
            switch (key)
            {
                case System.Windows.Input.Key.D0: return 0;
                case System.Windows.Input.Key.D1: return 1;
                case System.Windows.Input.Key.D2: return 2;
                case System.Windows.Input.Key.D3: return 3;
                case System.Windows.Input.Key.D4: return 4;
                case System.Windows.Input.Key.D5: return 5;
                default: throw new ArgumentOutOfRangeException(nameof(key));
            }
        }

        public override void Execute(ProfileData data)
        {
            if (IsBusy) { return; }

            // The cast to KeyEventArgs matches the profiles, since every one of them is a key
            // profile.
            var number = GetKeyNumber(((KeyEventArgs)data.EventArgs).Key);
            if (number == 0) // remove seams from selected
            {
                var removeFeature = this.GetFeature<Features.RemoveSeamFromEntities>();
                if (removeFeature.CanExecute())
                {
                    removeFeature.Execute();
                }
            }
            else // apply seam preset to selected
            {
                // Digits are one-based while the preset list is zero-based. Ctrl+3 gives number 3
                // and realIndex 2, which is the third preset.
                var realIndex = number - 1;
                var applyPresetFeature = this.GetFeature<Features.ApplySeamPresetToEntities>();
                // Also stops when the digit points past the end of the list. With two presets
                // defined, Ctrl+3 gives realIndex 2, which is not below Count 2, so nothing
                // happens.
                if (!applyPresetFeature.CanExecute() || realIndex >= ((Core.IPatternEditor)Editor).EditingSource.SeamPresets.Count) { return; }
                applyPresetFeature.Execute(((Core.IPatternEditor)Editor).EditingSource.SeamPresets[realIndex]);
            }

        }
    }

    /// <summary>
    /// Ctrl+B splits selected entities at their corners and replaces each split entity with the
    /// pieces returned for it.
    /// </summary>
    public sealed class BreakAtCorners : Action
    {
        public BreakAtCorners(IEditor editor) : base(editor, registerLoaded: false) { }

        public override string Id => nameof(BreakAtCorners);

        public override IEnumerable<Profile> Profiles
        {
            get
            {
                yield return new ModifierKeyProfile(Id, System.Windows.Input.Key.B, KeyState.Down, false, new[] { System.Windows.Input.Key.LeftCtrl, System.Windows.Input.Key.RightCtrl }, ModifierKeyState.One);
            }
        }

        public override void Execute(ProfileData data)
        {
            if (IsBusy) { return; }

            var removedEntities = new List<Entity>();
            var addedEntities = new List<Entity>();
            // The minimum angle comes from the break-at-corners tool settings and is read once,
            // then used for every entity in the loop.
            var angle = ((Core.IPatternEditor)Editor).EditingSource.SettingsSource.PatternEditorSettings.GetSettings<Tools.Editing.BreakAtCornersToolSettings>().MinimumAngle;
            // Covers real or virtual selected interactive entities. Entity types the tool does not
            // support are skipped.
            foreach (var entity in EntityVisuals.GetRealOrVirtualSelectedInteractive())
            {
                if (!Quaneren.Core.Tools.BreakAtCornersTool.IsSupportedEntityType(entity)) { continue; }
                var breakAt = Quaneren.Core.Tools.BreakAtCornersTool.BreakAtCorners(entity, angle).ToList();
                // An entity for which the tool returns no pieces stays in place and is left out of
                // both lists and the report.
                if (breakAt.Any())
                {
                    removedEntities.Add(entity);
                    addedEntities.AddRange(breakAt);
                }
            }
            // When nothing was split, the method returns before ReplaceEntities, so no report is
            // created.
            if (!removedEntities.Any() || !addedEntities.Any()) { return; }
            // All split entities and their pieces go through a single ReplaceEntities call under
            // one BreakAtCornersReport.
            ReplaceEntities(removedEntities.AsReadOnly(), addedEntities.AsReadOnly(), new BreakAtCornersReport(removedEntities, addedEntities), checkDuplicateIds: false);
        }
    }

    /// <summary>
    /// Escape, or the mouse-down profile with the given button states, abandons a drag-import in
    /// progress.
    /// </summary>
    public sealed class CancelImportingEntities : Action
    {
        public CancelImportingEntities(IEditor editor) : base(editor, registerLoaded: false) { }

        public override string Id => nameof(CancelImportingEntities);

        public override IEnumerable<Profile> Profiles
        {
            get
            {
                yield return new KeyProfile(Id, System.Windows.Input.Key.Escape, KeyState.Down, false);
                yield return new MouseProfile(Id, MouseEvent.MouseDown,
                    MouseButtonState.Released, MouseButtonState.Pressed, MouseButtonState.Released);
            }
        }

        public override void Execute(ProfileData data)
        {
            // Both triggers do nothing unless the state is DragEntitiesImporting.
            if (!(CurrentState is States.DragEntitiesImporting dragImport)) { return; }
            // The preview's render descriptions are disposed before bitmap rendering ends and the
            // editor goes back to idle.
            dragImport.BitmapDescription.RenderDescriptions.ForEach(d => d.DisposeUnsafe());
            Canvas.EndBitmapRendering();
            Idle();
        }
    }

    /// <summary>
    /// A left mouse-up forgets the clicked interactive object. There is no busy or state check
    /// here.
    /// </summary>
    public sealed class ClearInteractiveObject : Action
    {
        public ClearInteractiveObject(IEditor editor) : base(editor, registerLoaded: false) { }

        public override string Id => nameof(ClearInteractiveObject);

        public override IEnumerable<Profile> Profiles
        {
            get { yield return new MouseProfile(Id, MouseEvent.MouseUp, MouseButton.Left); }
        }

        public override void Execute(ProfileData data)
        {
            InteractiveObjectClicked = null;
        }
    }

    /// <summary>
    /// Escape empties the pseudo clipboard. Unlike the other actions, this constructor lets the
    /// caller choose registerLoaded.
    /// </summary>
    public sealed class ClearPseudoClipboard : Action
    {
        public ClearPseudoClipboard(IEditor editor, bool registerLoaded = false) : base(editor, registerLoaded) { }

        public override string Id => nameof(ClearPseudoClipboard);

        public override IEnumerable<Profile> Profiles
        {
            get { yield return new KeyProfile(Id, System.Windows.Input.Key.Escape, KeyState.Down, false); }
        }

        public override void Execute(ProfileData data)
        {
            if (IsBusy) { return; }
            ClearEntitiesFromPseudoClipboard(true);
        }
    }

    public sealed class ClearRelicEntities : Action
    {
        public ClearRelicEntities(IEditor editor) : base(editor, registerLoaded: false) { }

        public override string Id => nameof(ClearRelicEntities);

        public override IEnumerable<Profile> Profiles
        {
            get
            {
                // Ctrl+Q clears relic entities when the editor is not busy.
                yield return new ModifierKeyProfile(Id,
    System.Windows.Input.Key.Q,
    KeyState.Down,
    false,
    new[] { System.Windows.Input.Key.LeftCtrl, System.Windows.Input.Key.RightCtrl
    },
    ModifierKeyState.One);
            }
        }

        public override void Execute(ProfileData data)
        {
            if (IsBusy) { return; }
            this.ClearRelicEntities();
        }
    }

    /// <summary>
    /// Shift plus a left mouse-up ends a Shift drag and commits a move limited to one axis.
    /// </summary>
    public sealed class CommitDraggedEntitiesAlongAxis : Action
    {
        public CommitDraggedEntitiesAlongAxis(IEditor editor) : base(editor, registerLoaded: false) { }

        public override string Id => nameof(CommitDraggedEntitiesAlongAxis);

        public override IEnumerable<Profile> Profiles
        {
            get
            {
                yield return new ModifierMouseProfile(Id,
                    MouseEvent.MouseUp,
                    MouseButton.Left,
                    new[] { System.Windows.Input.Key.LeftShift, System.Windows.Input.Key.RightShift },
                    ModifierKeyState.One);
            }
        }

        /// <summary>
        /// Builds a translation transform and applies it to the result of Clone instead of to the
        /// entity passed in. The entity passed in is then handed to ReplaceEntities as the old one.
        /// </summary>
        private static Entity TransformEntity(Entity entity, Point2d displacement)
        {
            var transform = new Transform2d();
            transform.Translate(displacement);
            var result = (Entity)entity.Clone();
            result.Transform(transform);
            return result;
        }

        public override void Execute(ProfileData data)
        {
            // Execute and CommitChanges switch on the same state. Only the axis-drag case sets
            // IsHandled, and data may be null.
            switch (CurrentState)
            {
                case PreparingToDragEntities _:
                    CommitChanges();
                    break;
                case States.DragEntitiesAlongAxis _:
                    CommitChanges();
                    if (data != null) { data.IsHandled = true; }
                    break;
            }
        }

        private void CommitChanges()
        {
            switch (CurrentState)
            {
                case PreparingToDragEntities prepareDrag:
                    // The button was released before any drag started, so the state moves to
                    // cancel dragging with the same entities and no move is committed.
                    CurrentState = new States.CancelDraggingEntities(prepareDrag.Entities);
                    break;
                case States.DragEntitiesAlongAxis drag:
                    // The axis guide visuals are removed and disposed before the move is computed.
                    Canvas.RemoveRenderDescriptions(drag.GuideRenderDescriptions, isDisposing: true);
                    var prevPoint = drag.PreviousState.StartPoint.ToPoint();
                    var newPoint = InputEventManager.TrackedPoint.ToPoint();
                    // The tracked point is snapped to an axis through the start point, and the
                    // difference is taken in screen space before the viewer turns it into a canvas
                    // vector. For example, start (100,50) and constrained (160,50) give a screen
                    // vector of (60,0), which is then converted to canvas units.
                    var constrained = DragGeometryPointsAlongAxis.GetConstrainedAxisPosition(prevPoint, newPoint);
                    var displacement = Canvas.Viewer.GetCanvasVector(constrained.ToVector2() - prevPoint.ToVector2()).ToPoint2d();
                    // Uses the entities recorded by the preparing state, so old and new lists line
                    // up one to one.
                    var transformedEntities = drag.PreviousState.Entities.Select(entity => TransformEntity(entity, displacement)).ToReadOnly();
                    var report = new CommitDraggedEntitiesAlongAxisReport(drag.PreviousState.Entities, displacement);
                    ReplaceEntities(oldEntities: drag.PreviousState.Entities, newEntities: transformedEntities, report: report, checkDuplicateIds: false);
                    break;
            }
        }
    }

    /// <summary>
    /// Undo report for an axis move. Its details list the entities under a header with the
    /// displacement to three decimals, such as "Displacement: 12.500, 0.000".
    /// </summary>
    public sealed class CommitDraggedEntitiesAlongAxisReport : Quaneren.Presentation.Core.UndoRedo.OperationReport
    {
        public CommitDraggedEntitiesAlongAxisReport(IReadOnlyCollection<Entity> entities, Point2d displacement)
        {
            SetItems(entities);
            var displacementString = $"Displacement: {displacement.X:F3}, {displacement.Y:F3}";
            Details = EntityReportHelpers.BuildEntityIdentificationList(displacementString, entities);
        }

        public override string Title
        {
            // GetTitle chooses between the single-element and multi-element resource strings.
            get { return GetTitle(Resources.MoveElementAxisUndoTitle, Resources.MoveElementsAxisUndoTitle); }
        }

        public override string Description => Resources.MoveElementsAxisUndoDescription;

        public override string ImageName { get; } = "MoveFreely";

        public override string Details { get; }
    }

    /// <summary>
    /// Commits a rotation about the center when Alt is released, or on a left mouse-up with or
    /// without Alt held.
    /// </summary>
    public sealed class CommitRotatedEntitiesAboutCenter : Action
    {
        public CommitRotatedEntitiesAboutCenter(IEditor editor) : base(editor, registerLoaded: false) { }

        public override string Id => nameof(CommitRotatedEntitiesAboutCenter);

        public override IEnumerable<Profile> Profiles
        {
            get
            {
                yield return new KeyProfile(Id, System.Windows.Input.Key.LeftAlt, KeyState.Up, false);
                yield return new KeyProfile(Id, System.Windows.Input.Key.RightAlt, KeyState.Up, false);
                yield return new MouseProfile(Id, MouseEvent.MouseUp, MouseButton.Left);
                yield return new ModifierMouseProfile(Id,
                    MouseEvent.MouseUp,
                    MouseButton.Left,
                    new[] { System.Windows.Input.Key.LeftAlt, System.Windows.Input.Key.RightAlt },
                    ModifierKeyState.One);
            }
        }

        /// <summary>
        /// Moves the center to the origin, rotates, then moves back, so the entity turns about the
        /// center. With center (10,0) and a half turn, point (20,0) becomes (10,0), then (-10,0),
        /// then (0,0). Only the first entity from GetTransformedEntities is kept.
        /// </summary>
        public static Entity RotateEntity(Entity entity, Point2d center, double rotation)
        {
            var xform = new Transform2d();
            xform.Translate(-center);
            xform.Rotate(rotation);
            xform.Translate(center);
            return entity.GetTransformedEntities(xform).First();
        }

        /// <summary>
        /// Only an angle of exactly zero counts as no rotation. Any nonzero angle leads to a
        /// commit.
        /// </summary>
        private static bool HasRotation(States.RotateEntitiesAboutCenter state) => Math.Abs(state.Angle) > 0.0;

        private void CleanupState()
        {
            Canvas.EndBitmapRendering();
            // If the left button is still pressed, the state becomes OperationCanceled instead of
            // None. Selection detection is queued on the canvas only in the None case.
            CurrentState = Mouse.LeftButton != MouseButtonState.Pressed ? new Core.Editors.States.None() : (State)new OperationCanceled(isNotCancelingWithLeftMouseDown: false);
            if (!(CurrentState is OperationCanceled))
            {
                Canvas.QueueDispatch(() => SelectionAssistant.Detect(null));
            }
        }

        public override void Execute(ProfileData data)
        {
            if (!(CurrentState is States.RotateEntitiesAboutCenter state)) { return; }
            // The rotation visuals are removed and disposed in both branches.
            Canvas.RemoveRenderDescriptions(state.RotationVisual.AllRenderDescriptions, isDisposing: true);
            if (!HasRotation(state)) // no movement, so don't push an undo operation
            {
                // With no rotation, all parts of the entities are made visible again and no
                // replacement or report is made.
                ChangeVisibilityOfEntityParts(state.Entities, EntityParts.All, isVisible: true);
                CleanupState();
            }
            else
            {
                // The background photo turns along with the entities only when an image is loaded
                // and the rotate-background setting is on.
                var rotateBackgroundPhoto = BackgroundPhotoEditor.HasImage && EditingSource.SettingsSource.PatternEditorSettings.IsRotatingBackgroundImageInRotateAction;
                var originals = state.Entities;
                var replacements = state.Entities.Select(e => RotateEntity(e, state.Center, state.Angle)).ToReadOnly();
                // Undo passes the recorded BackgroundPhotoRotation, and redo passes -Angle +
                // BackgroundPhotoRotation. For example, a recorded 0.2 with Angle 0.5 gives -0.3
                // for redo. Both callbacks are null when the photo is not rotated.
                var undoAction = rotateBackgroundPhoto ? new System.Action(() => BackgroundPhotoEditor.RotateImage(state.BackgroundPhotoRotation, false)) : null;
                var redoAction = rotateBackgroundPhoto ? new System.Action(() => BackgroundPhotoEditor.RotateImage(-state.Angle + state.BackgroundPhotoRotation, false)) : null;
                var report = new CommitRotatedEntitiesAboutCenterReport(originals, state.Center, state.Angle, undoAction, redoAction);
                ReplaceEntities(originals, replacements, report, checkDuplicateIds: false);
                // Only a committed rotation marks the input as handled, and data may be null.
                if (data != null) { data.IsHandled = true; }
            }
        }
    }

    /// <summary>
    /// Undo report for a rotation. Its details header shows the center to three decimals and the
    /// angle to six, and the optional callbacks are passed to the base report.
    /// </summary>
    public sealed class CommitRotatedEntitiesAboutCenterReport : Quaneren.Presentation.Core.UndoRedo.OperationReport
    {
        public CommitRotatedEntitiesAboutCenterReport(IReadOnlyCollection<Entity> entities, Point2d center, double angle, System.Action undoAction = null, System.Action redoAction = null) : base(undoAction, redoAction)
        {
            SetItems(entities);
            var angleString = $"Center: {center.X:F3}, {center.Y:F3}\nAngle: {angle:F6}";
            Details = EntityReportHelpers.BuildEntityIdentificationList(angleString, entities);
        }

        public override string Title
        {
            get { return GetTitle(Resources.RotateElementCenter, Resources.RotateElementsCenter); }
        }

        public override string Description => Resources.RotateElementsCenterDescription;

        public override string ImageName { get; } = "RotateCCW";

        public override string Details { get; }
    }
}
