/*
 * An editing tool that sets the pattern origin from a left click, from a snapped point, or at the
 * pattern's center through a command. It draws two dashed crosshair lines on the overlay that
 * follow the pointer. When the modifier flags are exactly Ctrl, the snap controller is enabled and
 * the lines follow the snap target instead, and a Ctrl click uses that target as the new origin.
 * The constructor wires up the lines, input profiles and view events, and Cleanup undoes all of
 * this before calling the base cleanup. The shared state is the two line transforms and whether
 * the snap controller has a mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Quaneren.Presentation.Pattern.Snapping;
using Quaneren.Presentation.Pattern.States;
using GalaSoft.MvvmLight.CommandWpf;

namespace Quaneren.Presentation.Pattern.Tools.Coordinates
{
    public sealed class OriginTool : EditingTool
    {
        /// <summary>
        /// The lines reach this far past both canvas edges. For a canvas 600 high, the vertical
        /// line's Y2 is 640, and its -20 top margin makes it span from -20 to 620.
        /// </summary>
        private const double TargetLineOffscreenOffset = 20.0;

        private readonly Line _verticalTargetLine;
        private readonly Line _horizontalTargetLine;

        /// <summary>
        /// The lines are positioned by moving these transforms, so SetPosition never has to rewrite
        /// their endpoints.
        /// </summary>
        private readonly TranslateTransform _verticalTargetLineTransform = new TranslateTransform();
        private readonly TranslateTransform _horizontalTargetLineTransform = new TranslateTransform();

        /// <summary>
        /// Created on the first read of CenterOriginCommand.
        /// </summary>
        private RelayCommand _centerOriginCommand;

        public OriginTool(IEditor editor)
            : base(editor,
                   "https://help.quaneren.com/docs/patternsmith-11/pattern-editor/design-tab/edit-tools/origin/",
                   EditingToolFlags.ChangePanelContent | EditingToolFlags.ChangePanelContentToThis | EditingToolFlags.DeselectAllEntities)
        {
            Settings = GetSettings<OriginToolSettings>();

            SnapController.LimitsChanged += SnapController_LimitsChanged;

            _verticalTargetLine = BuildTargetLineShape(_verticalTargetLineTransform);
            _horizontalTargetLine = BuildTargetLineShape(_horizontalTargetLineTransform);

            UpdateTargetLineViewSize();

            // NOTE: The view size has to be updated before setting the target line positions.
            if (Canvas.IsMouseOver)
            {
                // If the mouse is not over the canvas, the lines stay at offset 0 and hidden until
                // focus or mouse-enter shows and places them.
                SetPosition(InputEventManager.TrackedPoint);
            }

            Overlay.Children.Add(_verticalTargetLine);
            Overlay.Children.Add(_horizontalTargetLine);


            // Pointer moves without Ctrl are routed to MoveTargetLines, and moves with Ctrl are
            // routed to SnapTargetLines.
            ProfileManager.AddProfiles(MoveTargetLinesProfiles, MoveTargetLines);
            ProfileManager.AddProfiles(SnapTargetLinesProfiles, SnapTargetLines);

            // A plain left-button release sets the origin at the pointer, and a release with Ctrl
            // sets it at the snap target.
            ProfileManager.AddProfiles(SetOriginProfiles, SetOrigin);
            ProfileManager.AddProfiles(SetOriginWithSnappingProfiles, SetOriginWithSnapping);


            View.SizeChanged += View_SizeChanged;
            View.MouseLeave += View_MouseLeave;
            View.MouseEnter += View_MouseEnter;

            // Read from settings here and written back in Cleanup, so the choice carries over
            // between tool sessions.
            IsAutomaticallyClosing = Settings.IsAutomaticallyClosing;

            SetCursor(Cursors.Cross);
        }


        /// <summary>
        /// Reverses what the constructor set up: it disables snapping, unsubscribes the events and
        /// removes the overlay lines. The base cleanup runs last.
        /// </summary>
        public override void Cleanup()
        {
            SnapController.Disable();

            SnapController.LimitsChanged -= SnapController_LimitsChanged;

            // NOTE: We store the value, even if the last origin tool was closed by other means than the close button.
            Settings.IsAutomaticallyClosing = IsAutomaticallyClosing;

            View.SizeChanged -= View_SizeChanged;
            View.MouseLeave -= View_MouseLeave;
            View.MouseEnter -= View_MouseEnter;

            Overlay.Children.Remove(_verticalTargetLine);
            Overlay.Children.Remove(_horizontalTargetLine);

            base.Cleanup();
        }


        public override string Name => Quaneren.Presentation.Core.Properties.Resources.OriginTool;
        public override string Description => Quaneren.Presentation.Core.Properties.Resources.OriginToolDescription;
        public override string ImageName => "Origin";


        public OriginToolSettings Settings { get; }


        // NOTE: Stop the 'Preview'-box from showing up.
        public override Visibility IsShowingPreviewVisibility => Visibility.Collapsed;


        /// <summary>
        /// The stroke is bound to the editor's OriginLineStrokeBrush, so the line color follows
        /// that property. The line is 1 unit thick with 3-on, 3-off dashes. It is not hit-test
        /// visible, so clicks reach the canvas below it.
        /// </summary>
        private Line BuildTargetLineShape(Transform transform)
        {
            Line shape = new Line { RenderTransform = transform, Stretch = Stretch.Uniform };

            shape.SetBinding(Shape.StrokeProperty, new Binding("OriginLineStrokeBrush") { Source = Editor });

            shape.StrokeThickness = 1.0;
            shape.StrokeDashCap = PenLineCap.Square;
            shape.StrokeDashArray = new DoubleCollection(new[] { 3.0, 3.0 });
            shape.StrokeStartLineCap = PenLineCap.Square;
            shape.StrokeEndLineCap = PenLineCap.Square;

            shape.SnapsToDevicePixels = true;
            shape.UseLayoutRounding = false;

            shape.IsHitTestVisible = false;

            // The starting visibility matches whether the pointer is over the canvas.
            shape.Visibility = Canvas.IsMouseOver ? Visibility.Visible : Visibility.Hidden;

            return shape;
        }


        /// <summary>
        /// Sizes the lines from the canvas's current size. It runs at construction and on every
        /// view size change. Both lines start at 0, so their position comes only from the
        /// transforms.
        /// </summary>
        private void UpdateTargetLineViewSize()
        {
            _verticalTargetLine.X1 = 0.0;
            _verticalTargetLine.Y1 = 0.0;

            _verticalTargetLine.X2 = 0.0;
            _verticalTargetLine.Y2 = Canvas.ActualHeight + TargetLineOffscreenOffset * 2;

            _verticalTargetLine.Margin = new Thickness(0.0, -TargetLineOffscreenOffset, 0.0, 0.0);


            _horizontalTargetLine.X1 = 0.0;
            _horizontalTargetLine.Y1 = 0.0;

            _horizontalTargetLine.X2 = Canvas.ActualWidth + TargetLineOffscreenOffset * 2;
            _horizontalTargetLine.Y2 = 0.0;

            _horizontalTargetLine.Margin = new Thickness(-TargetLineOffscreenOffset, 0.0, 0.0, 0.0);
        }


        private void View_SizeChanged(object sender, EventArgs e)
        {
            UpdateTargetLineViewSize();
        }


        /// <summary>
        /// Hidden is used rather than Collapsed, and it is applied to both lines together. The
        /// cross cursor is set whenever the lines are shown.
        /// </summary>
        private void ChangeTargetLineVisibility(bool isVisible)
        {
            var visibility = isVisible ? Visibility.Visible : Visibility.Hidden;

            _verticalTargetLine.Visibility = visibility;
            _horizontalTargetLine.Visibility = visibility;

            if (isVisible)
            {
                SetCursor(Cursors.Cross);
            }
            else
            {
                SetCursor(String.Empty);
            }
        }


        /// <summary>
        /// Lines are shown only while the view has keyboard focus. Otherwise View_GotKeyboardFocus
        /// shows them later, if the pointer is over the canvas.
        /// </summary>
        private void View_MouseEnter(object sender, MouseEventArgs e)
        {
            if (View.IsKeyboardFocused)
            {
                ChangeTargetLineVisibility(true);
            }
        }


        private void View_MouseLeave(object sender, MouseEventArgs e)
        {
            if (View.IsKeyboardFocused && IsContextMenuOpen)
            {
                // NOTE: If we are exiting then don't disable the target lines and just leave them rendering statically, since they are basically a window overlay.
                return;
            }

            ChangeTargetLineVisibility(false);
        }


        /// <summary>
        /// Besides showing the lines, this repositions them, because the pointer may have moved
        /// while the view had no focus.
        /// </summary>
        protected override void View_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            base.View_GotKeyboardFocus(sender, e);

            if (!Canvas.IsMouseOver)
            {
                return;
            }

            ChangeTargetLineVisibility(true);
            SetPosition(InputEventManager.TrackedPoint);
        }


        /// <summary>
        /// When a context menu takes the focus, the lines and snapping are left as they are. Any
        /// other focus loss hides the lines and disables the snap controller.
        /// </summary>
        protected override void View_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            base.View_LostKeyboardFocus(sender, e);

            if (IsContextMenuOpen)
            {
                return;
            }

            ChangeTargetLineVisibility(false);
            SnapController.Disable();
        }


        /// <summary>
        /// Acts only while a snap mode is active. The mode is captured by the pattern match, and
        /// the queued callback re-enables it and moves the lines to where the snap target now sits
        /// in the changed view.
        /// </summary>
        protected override void Viewer_ViewChanged(object sender, EventArgs e)
        {
            if (!(SnapController.Mode is SnapControllerMode mode))
            {
                return;
            }

            Canvas.QueueDispatch(
                () =>
                {
                    // NOTE: Re-enable continuous snapping.
                    SnapController.Enable(mode);

                    SetPosition(Canvas.Viewer.GetViewPoint(SnapController.TargetCanvasPosition.ToVector2()).ToPoint());
                });
        }


        /// <summary>
        /// During panning the lines are kept on the raw pointer position.
        /// </summary>
        protected override void Viewer_PanningViewChanged(object sender, EventArgs e)
        {
            base.Viewer_PanningViewChanged(sender, e);

            SetPosition(InputEventManager.TrackedPoint);
        }


        /// <summary>
        /// After a CommittingChanges or Pan state ends, the cursor restored on releasing mouse
        /// capture is the cross.
        /// </summary>
        protected override void Editor_CurrentStateChanged(object sender, StateEventArgs e)
        {
            base.Editor_CurrentStateChanged(sender, e);

            var previousState = e.PreviousState;

            switch (previousState)
            {
                case CommittingChanges _:
                case Pan _:
                    e.ReleaseMouseCaptureCursor = Cursors.Cross;
                    break;
            }
        }


        /// <summary>
        /// Takes view coordinates. Each line moves only across its own axis, offset by half a unit
        /// to centre the 1-unit stroke. The dash offset follows the other coordinate, so the dash
        /// pattern slides with the pointer and keeps the same phase at the crossing point. For
        /// example, Y = 100 gives the vertical line a dash offset of -97.
        /// </summary>
        private void SetPosition(Point point)
        {
            _verticalTargetLineTransform.X = point.X - 0.5;
            _verticalTargetLine.StrokeDashOffset = -point.Y + 3.00;

            _horizontalTargetLineTransform.Y = point.Y - 0.5;
            _horizontalTargetLine.StrokeDashOffset = -point.X + 3.00;
        }


        /// <summary>
        /// The profile data is ignored, and the lines always follow the tracked pointer.
        /// </summary>
        private void MoveTargetLines(ProfileData data = null)
        {
            SetPosition(InputEventManager.TrackedPoint);
        }

        /// <summary>
        /// There are eight profiles: pointer moves with the second button released and the first
        /// button either released or pressed, each with no modifier or with one, two or three of
        /// the listed modifier keys held. Together they keep the lines tracking the pointer under
        /// most modifier combinations.
        /// </summary>
        public IEnumerable<Profile> MoveTargetLinesProfiles
        {
            get
            {
                yield return new MouseProfile(nameof(MoveTargetLines), MouseEvent.MouseMove, MouseButtonState.Released, MouseButtonState.Released);
                yield return new MouseProfile(nameof(MoveTargetLines), MouseEvent.MouseMove, MouseButtonState.Pressed, MouseButtonState.Released);

                yield return new ModifierMouseProfile(
                    nameof(MoveTargetLines),
                    MouseEvent.MouseMove,
                    MouseButtonState.Released,
                    MouseButtonState.Released,
                    new[] { Key.LeftCtrl, Key.LeftShift, Key.LeftAlt, Key.RightAlt, Key.RightShift, Key.RightCtrl },
                    ModifierKeyState.One);

                yield return new ModifierMouseProfile(
                    nameof(MoveTargetLines),
                    MouseEvent.MouseMove,
                    MouseButtonState.Pressed,
                    MouseButtonState.Released,
                    new[] { Key.LeftCtrl, Key.LeftShift, Key.LeftAlt, Key.RightAlt, Key.RightShift, Key.RightCtrl },
                    ModifierKeyState.One);

                yield return new ModifierMouseProfile(
                    nameof(MoveTargetLines),
                    MouseEvent.MouseMove,
                    MouseButtonState.Released,
                    MouseButtonState.Released,
                    new[] { Key.LeftCtrl, Key.LeftShift, Key.LeftAlt, Key.RightAlt, Key.RightShift, Key.RightCtrl },
                    ModifierKeyState.Two);

                yield return new ModifierMouseProfile(
                    nameof(MoveTargetLines),
                    MouseEvent.MouseMove,
                    MouseButtonState.Pressed,
                    MouseButtonState.Released,
                    new[] { Key.LeftCtrl, Key.LeftShift, Key.LeftAlt, Key.RightAlt, Key.RightShift, Key.RightCtrl },
                    ModifierKeyState.Two);

                yield return new ModifierMouseProfile(
                    nameof(MoveTargetLines),
                    MouseEvent.MouseMove,
                    MouseButtonState.Released,
                    MouseButtonState.Released,
                    new[] { Key.LeftCtrl, Key.LeftShift, Key.LeftAlt, Key.RightAlt, Key.RightShift, Key.RightCtrl },
                    ModifierKeyState.Three);

                yield return new ModifierMouseProfile(
                    nameof(MoveTargetLines),
                    MouseEvent.MouseMove,
                    MouseButtonState.Pressed,
                    MouseButtonState.Released,
                    new[] { Key.LeftCtrl, Key.LeftShift, Key.LeftAlt, Key.RightAlt, Key.RightShift, Key.RightCtrl },
                    ModifierKeyState.Three);
            }
        }


        /// <summary>
        /// Snapping is on only while the flags are exactly Ctrl, and any other combination, such as
        /// Ctrl+Shift, turns it off. Checking the current mode first avoids enabling or disabling
        /// twice.
        /// </summary>
        protected override void Editor_CurrentModifierFlagsChanged(object sender, EventArgs e)
        {
            base.Editor_CurrentModifierFlagsChanged(sender, e);

            var modifierFlags = CurrentModifierFlags;

            if (modifierFlags == ModifierFlags.Ctrl)
            {
                if (SnapController.Mode == null)
                {
                    EnableSnapping();
                }
            }
            else
            {
                if (SnapController.Mode != null)
                {
                    DisableSnapping();
                }
            }
        }


        /// <summary>
        /// Continuous rendering is turned on along with the snap mode. The lines jump at once to
        /// the snap target, converted from canvas to view coordinates.
        /// </summary>
        private void EnableSnapping()
        {
            Canvas.EnableContinuousRendering();

            SnapController.Enable(new CursorPointMode(ModifierFlags.Ctrl));

            SetPosition(Canvas.Viewer.GetViewPoint(SnapController.TargetCanvasPosition.ToVector2()).ToPoint());
        }


        /// <summary>
        /// The reverse of EnableSnapping. It returns the lines to the raw pointer and restores the
        /// cross cursor.
        /// </summary>
        private void DisableSnapping()
        {
            SnapController.Disable();

            Canvas.EnableContinuousRendering(false);

            SetPosition(InputEventManager.TrackedPoint);

            SetCursor(Cursors.Cross);
        }


        /// <summary>
        /// Does nothing unless a snap mode is active. Otherwise it snaps the tracked point and
        /// places the lines on the resulting target.
        /// </summary>
        private void SnapTargetLines(ProfileData data)
        {
            if (SnapController.Mode == null)
            {
                return;
            }

            // NOTE: Don't worry about continuous rendering, because this is only called for snapping events.
            SnapController.Snap(InputEventManager.TrackedPoint);

            SetPosition(Canvas.Viewer.GetViewPoint(SnapController.TargetCanvasPosition.ToVector2()).ToPoint());
        }

        /// <summary>
        /// Both profiles require exactly one Ctrl key, with the second button released and the
        /// first button either released or pressed.
        /// </summary>
        public IEnumerable<Profile> SnapTargetLinesProfiles
        {
            get
            {
                yield return new ModifierMouseProfile(
                    nameof(SnapTargetLines),
                    MouseEvent.MouseMove,
                    MouseButtonState.Released,
                    MouseButtonState.Released,
                    new[] { Key.LeftCtrl, Key.RightCtrl },
                    ModifierKeyState.One);

                yield return new ModifierMouseProfile(
                    nameof(SnapTargetLines),
                    MouseEvent.MouseMove,
                    MouseButtonState.Pressed,
                    MouseButtonState.Released,
                    new[] { Key.LeftCtrl, Key.RightCtrl },
                    ModifierKeyState.One);
            }
        }


        /// <summary>
        /// Both undo and redo reset the snap controller, but only while a snap mode is active.
        /// </summary>
        private void ResetSnapController()
        {
            if (SnapController.Mode == null)
            {
                return;
            }

            SnapController.Reset();
        }

        protected override void UndoRedoManager_Redid(object sender, Core.UndoRedo.UndoRedoEventArgs e)
        {
            ResetSnapController();
        }

        protected override void UndoRedoManager_Undid(object sender, Core.UndoRedo.UndoRedoEventArgs e)
        {
            ResetSnapController();
        }


        /// <summary>
        /// Takes a canvas-space point. It is ignored while the tool is busy, unless the current
        /// state is SnapCursor. With auto-closing on, snapping is disabled before ChangeOrigin
        /// runs.
        /// </summary>
        private void SetOrigin(Point2d displacement)
        {
            if (IsBusy && !(CurrentState is SnapCursor))
            {
                return;
            }

            if (IsAutomaticallyClosing)
            {
                SnapController.Disable();
            }

            ChangeOrigin(displacement);
        }


        /// <summary>
        /// Converts the tracked view point to canvas coordinates, so this path never uses snapping.
        /// </summary>
        private void SetOrigin(ProfileData data)
        {
            SetOrigin(Canvas.Viewer.GetCanvasPoint((InputEventManager.TrackedPoint).ToVector2()).ToPoint2d());
        }

        public IEnumerable<Profile> SetOriginProfiles
        {
            get
            {
                yield return new MouseProfile(nameof(SetOrigin), MouseEvent.MouseUp, MouseButton.Left);
            }
        }


        /// <summary>
        /// Uses whatever target the snap controller last computed, which SnapTargetLines updates on
        /// each Ctrl pointer move.
        /// </summary>
        private void SetOriginWithSnapping(ProfileData data)
        {
            SetOrigin(SnapController.TargetCanvasPosition);
        }

        public IEnumerable<Profile> SetOriginWithSnappingProfiles
        {
            get
            {
                yield return new ModifierMouseProfile(
                    nameof(SetOriginWithSnapping), 
                    MouseEvent.MouseUp, 
                    MouseButton.Left,
                    new[] { Key.LeftCtrl, Key.RightCtrl },
                    ModifierKeyState.One);
            }
        }


        /// <summary>
        /// Goes through the same busy check and auto-close handling as a click.
        /// </summary>
        private void CenterOrigin()
        {
            SetOrigin(EditingSource.EditablePattern.GetCenter());
        }

        public RelayCommand CenterOriginCommand => 
            _centerOriginCommand ?? (_centerOriginCommand = new RelayCommand(CenterOrigin));


        /// <summary>
        /// Only when the tool is idle. The profile data is passed on, and the overload it reaches
        /// ignores it and uses the tracked pointer.
        /// </summary>
        protected override void Accept(ProfileData data = null)
        {
            if (!CanAccept())
            {
                return;
            }

            SetOrigin(data);
        }


        protected override bool CanAccept()
        {
            return IsIdle;
        }


        /// <summary>
        /// The Ctrl entry is tied to ModifierFlags.Ctrl, which matches the flag that turns snapping
        /// on.
        /// </summary>
        protected override IEnumerable<object> GetHelpTextItems()
        {
            yield return new HelpTextItem(
                "LMB",
                Quaneren.Presentation.Pattern.Properties.Resources.OriginToolHelpTextForLmb);
            yield return new HelpTextItem(
                "Ctrl",
                Quaneren.Presentation.Pattern.Properties.Resources.OriginToolHelpTextForCtrl,
                ModifierFlags.Ctrl);
            yield return new HelpTextItem(
                "Tab",
                Quaneren.Presentation.Pattern.Properties.Resources.FocusPropertiesHelpText);
            yield return new HelpTextItem(
                "Esc",
                Quaneren.Presentation.Pattern.Properties.Resources.ActivateSelectorHelpText);
        }


        /// <summary>
        /// Shows the warning only while the snap controller reports that its snap points are
        /// limited, and collapses it otherwise.
        /// </summary>
        private void SnapController_LimitsChanged(object sender, SnapControllerLimitsChangedEventArgs e)
        {
            EditingSource.SnapLimitWarningVisibility = e.IsSnapPointsLimited ? Visibility.Visible : Visibility.Collapsed;
        }


        /// <summary>
        /// Brings the lines back to the pointer, which may have moved while the menu kept them
        /// drawn in place.
        /// </summary>
        public override void UpdateFromContextMenuClose()
        {
            SetPosition(InputEventManager.TrackedPoint);
        }
    }
}
