/*
 * Routes WPF keyboard, mouse button, mouse move and wheel events from a view element to profile
 * managers, which run the actions whose profiles match the event. Initialize stores the view and
 * canvas and calls Register, which attaches the handlers once and detaches them on
 * Register(false). Each handler records pointer positions relative to Canvas. It then runs
 * matching profiles on its own ProfileManager, and also on the tool input source's
 * ToolProfileManager when tool profiles are enabled there. Mouse moves run profiles and raise
 * CanvasCoordinatesChanged only when the pointer has really moved and the view has keyboard focus.
 */
using System;
using Quaneren.Presentation.Core.Rendering;
using SharpDX;
using Quaneren.Presentation.Core.Rendering.Extensions;
using System.Windows;
using System.Windows.Input;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Point = System.Windows.Point;

namespace Quaneren.Presentation.Core.Editors
{
    public class InputEventManager
    {
        public bool IsRegistered { get; private set; }
        public FrameworkElement View { get; private set; }
        public IRenderingCanvas Canvas { get; private set; }
        public IToolInputSource ToolInputSource { get; set; }

        /// <summary>
        /// Set on mouse down, relative to Canvas.
        /// </summary>
        public Point ClickPoint { get; private set; }
        /// <summary>
        /// Set on mouse up, unless that release only made the view focusable.
        /// </summary>
        public Point ReleasePoint { get; private set; }
        /// <summary>
        /// Updated on every mouse move and wheel event, including moves too small to run profiles.
        /// </summary>
        public Point TrackedPoint { get; private set; }

        /// <summary>
        /// Converted through Canvas.GetCanvasPoint on each read, so the result follows the canvas's
        /// current mapping.
        /// </summary>
        public Vector2 TrackedCanvasPoint => Canvas.GetCanvasPoint(TrackedPoint).ToVector2();
        public Vector2 ClickCanvasPoint => Canvas.GetCanvasPoint(ClickPoint).ToVector2();

        /// <summary>
        /// Distance from the click point to the tracked point. For example, a click at (10,10) and
        /// a tracked point at (13,14) give 5, and TrackedLengthX gives 3.
        /// </summary>
        public double TrackedLength => (TrackedPoint - ClickPoint).Length;
        public double TrackedLengthX => Math.Abs(TrackedPoint.X - ClickPoint.X);

        /// <summary>
        /// The tracked point at which move profiles last ran. HasTrackingChanged compares against
        /// it.
        /// </summary>
        public Point LastTrackedPoint { get; private set; }
        
        /// <summary>
        /// Read before mouse down focuses the view, so actions can tell whether a click also gave
        /// the view focus.
        /// </summary>
        public bool HadKeyboardFocusOnMouseDown { get; private set; }

        /// <summary>
        /// Set by mouse down and cleared by mouse up. Drag move profiles run only while it is true.
        /// </summary>
        public bool IsMouseDown { get; private set; }

        /// <summary>
        /// Always run first. The tool profile manager runs after it.
        /// </summary>
        public ProfileManager ProfileManager { get; } = new ProfileManager();

        /// <summary>
        /// Carries the tracked point after GetCanvasPoint, not the raw element position.
        /// </summary>
        public event EventHandler<MouseCoordinateChangedEventArgs> CanvasCoordinatesChanged;

        private Point GetTrackedCanvasCoordinates()
        {
            Point point = Canvas.GetCanvasPoint(TrackedPoint);

            return new Point(point.X, point.Y);
        }

        /// <summary>
        /// View_MouseMove calls this after each accepted move.
        /// </summary>
        public void OnCanvasCoordinatesChanged()
        {
            CanvasCoordinatesChanged?.Invoke(this, new MouseCoordinateChangedEventArgs(GetTrackedCanvasCoordinates()));
        }

        #region Keyboard

        /// <summary>
        /// With Alt held, WPF reports Key.System and puts the real key in SystemKey, so that key
        /// names the group. For example, A with RepeatlessKeyDown gives "A + RepeatlessKeyDown".
        /// </summary>
        private static string GetGroupName(KeyEventArgs e, InputEventGroupName groupName)
        {
            return $@"{(e.Key == Key.System ? e.SystemKey : e.Key)} + {groupName}";
        }

        /// <summary>
        /// Invokes the specified delegate method on the profile manager and tool profile manager if tool profiles are enabled.
        /// </summary>
        /// <typeparam name="T">The event arguments type.</typeparam>
        /// <param name="method">The delegate method.</param>
        /// <param name="e">The event arguments.</param>
        private void Invoke<T>(ExecuteProfilesMethod<T> method, T e)
        {
            method(ProfileManager, e);
            // A null ToolInputSource counts as tool profiles disabled.
            if (ToolInputSource?.IsToolProfilesEnabled ?? false)
            {
                method(ToolInputSource.ToolProfileManager, e);
            }
        }

        /// <summary>
        /// A profile matches on Key or SystemKey, on Down state, and only when its Repeat flag
        /// equals IsRepeat. A repeat-only profile therefore does not fire on the first press.
        /// </summary>
        private static void ExecuteKeyDownProfiles(ProfileManager manager, KeyEventArgs e)
        {
            // Repeats use a group name of their own so they are grouped apart from the first press.
            InputEventGroupName name = e.IsRepeat ? InputEventGroupName.RepeatKeyDown : InputEventGroupName.RepeatlessKeyDown;

            manager.Execute<KeyProfile>(e, GetGroupName(e, name),
                p => (p.Key == e.Key || p.Key == e.SystemKey) &&
                     p.State == KeyState.Down && p.Repeat == e.IsRepeat);
        }

        /// <summary>
        /// Executes the key down event action(s).
        /// </summary>
        /// <param name="sender">The window that received the event.</param>
        /// <param name="e">The URE <see cref="KeyEventArgs"/> parameters.</param>
        private void View_KeyDown(object sender, KeyEventArgs e)
        {
            // Global profiles run before tool profiles, and the tool source is notified only when
            // its profiles are enabled.
            ExecuteKeyDownProfiles(ProfileManager, e);
            if (ToolInputSource?.IsToolProfilesEnabled ?? false)
            {
                ExecuteKeyDownProfiles(ToolInputSource.ToolProfileManager, e);
                ToolInputSource.OnToolProfileKeyEvent(e);
            }

            // Left, Up, Right and Down are contiguous in Key. They and Tab are marked handled even
            // when no profile handled them, so routing stops and WPF keyboard navigation does not
            // move focus away.
            if (!e.Handled)
            {
                e.Handled = (e.Key >= Key.Left && e.Key <= Key.Down) || e.Key == Key.Tab;
            }
        }

        /// <summary>
        /// Returns whether the key event matches keyboard profile.
        /// </summary>
        /// <param name="profile">The keyboard profile.</param>
        /// <param name="e">The key event arguments.</param>
        /// <returns>Returns true if the key is a system key matching the profile key.</returns>
        private static bool IsSystemKey(KeyProfile profile, KeyEventArgs e)
        {
            return e.Key == Key.System && e.SystemKey == profile.Key;
        }

        /// <summary>
        /// Unlike key down, SystemKey counts only when Key is System. Profiles flagged Repeat never
        /// match a release.
        /// </summary>
        private static void ExecuteKeyUpProfiles(ProfileManager manager, KeyEventArgs e)
        {
            manager.Execute<KeyProfile>(e, GetGroupName(e, InputEventGroupName.KeyUp),
                p => (p.Key == e.Key || IsSystemKey(p, e)) && 
                     p.State == KeyState.Up && !p.Repeat);
        }

        /// <summary>
        /// Executes the key up event action(s).
        /// </summary>
        /// <param name="sender">The window that received the event.</param>
        /// <param name="e">The URE <see cref="KeyEventArgs"/> parameters.</param>
        private void View_KeyUp(object sender, KeyEventArgs e)
        {
            ExecuteKeyUpProfiles(ProfileManager, e);
            if (ToolInputSource?.IsToolProfilesEnabled ?? false)
            {
                ExecuteKeyUpProfiles(ToolInputSource.ToolProfileManager, e);
                ToolInputSource.OnToolProfileKeyEvent(e);
            }
        }

        #endregion

        #region Mouse-Button-Events

        /// <summary>
        /// int.MaxValue acts as a wildcard. A profile with ClickCount 2 matches only a double
        /// click, while int.MaxValue matches single, double and triple clicks.
        /// </summary>
        private static bool IncludeClickCount(MouseProfile profile, int clickCount)
        {
            if (profile.ClickCount == int.MaxValue)
            {
                return true;
            }
            return profile.ClickCount == clickCount;
        }

        /// <summary>
        /// The click count is part of the group name, for example "LeftMouseDown + 2". The right
        /// button must be released, so a left-right chord goes only to the chord profiles.
        /// </summary>
        private static void ExecuteLeftMouseDownProfiles(ProfileManager manager, MouseButtonEventArgs e)
        {
            manager.Execute<MouseProfile>(e, $"{InputEventGroupName.LeftMouseDown} + {e.ClickCount}", p =>
                                p.MouseEvent == MouseEvent.MouseDown &&
                                p.LeftButton == MouseButtonState.Pressed && p.RightButton == MouseButtonState.Released && IncludeClickCount(p, e.ClickCount));
        }

        private static void ExecuteRightMouseDownProfiles(ProfileManager manager, MouseButtonEventArgs e)
        {
            manager.Execute<MouseProfile>(e, $"{InputEventGroupName.RightMouseDown} + {e.ClickCount}", p =>
                                p.MouseEvent == MouseEvent.MouseDown &&
                                p.RightButton == MouseButtonState.Pressed && p.LeftButton == MouseButtonState.Released && IncludeClickCount(p, e.ClickCount));
        }

        private static void ExecuteLeftRightMouseDownProfiles(ProfileManager manager, MouseButtonEventArgs e)
        {
            manager.Execute<MouseProfile>(e, $"{InputEventGroupName.LeftRightMouseDown} + {e.ClickCount}", p =>
                                p.MouseEvent == MouseEvent.MouseDown &&
                                p.LeftButton == MouseButtonState.Pressed && p.RightButton == MouseButtonState.Pressed && IncludeClickCount(p, e.ClickCount));
        }

        /// <summary>
        /// Middle profiles need both left and right released. The left and right predicates do not
        /// constrain MiddleButton.
        /// </summary>
        private static void ExecuteMiddleMouseDownProfiles(ProfileManager manager, MouseButtonEventArgs e)
        {
            manager.Execute<MouseProfile>(e, $"{InputEventGroupName.MiddleMouseDown} + {e.ClickCount}", p =>
                                p.MouseEvent == MouseEvent.MouseDown &&
                                p.LeftButton == MouseButtonState.Released && p.RightButton == MouseButtonState.Released && p.MiddleButton == MouseButtonState.Pressed && IncludeClickCount(p, e.ClickCount));
        }

        private void View_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Read before Focus is called, otherwise it would always report true for focusable
            // views.
            HadKeyboardFocusOnMouseDown = View.IsKeyboardFocused;
            if (!View.IsKeyboardFocused && View.Focusable)
            {
                View.Focus();
            }

            // Stored before profiles run, so actions can read the new ClickPoint and the zero
            // TrackedLength base.
            ClickPoint = e.GetPosition(Canvas);
            IsMouseDown = true;

            // Any MouseState value other than these four runs no profiles, but ClickPoint and
            // IsMouseDown are still set.
            switch (MouseStateHelper.GetMouseState(e))
            {
                case MouseState.Left:
                    Invoke(ExecuteLeftMouseDownProfiles, e);
                    break;
                case MouseState.Right:
                    Invoke(ExecuteRightMouseDownProfiles, e);
                    break;
                case MouseState.LeftRight:
                    Invoke(ExecuteLeftRightMouseDownProfiles, e);
                    break;
                case MouseState.Middle:
                    Invoke(ExecuteMiddleMouseDownProfiles, e);
                    break;
            }
        }

        /// <summary>
        /// Release groups carry no click count. Matching uses only ChangedButton, so the state of
        /// the other buttons is ignored.
        /// </summary>
        private static void ExecuteLeftMouseUpProfiles(ProfileManager manager, MouseButtonEventArgs e)
        {
            manager.Execute<MouseProfile>(e, InputEventGroupName.LeftMouseUp.ToString(),
                p => p.MouseEvent == MouseEvent.MouseUp && p.ChangedButton == MouseButton.Left);
        }

        private static void ExecuteRightMouseUpProfiles(ProfileManager manager, MouseButtonEventArgs e)
        {
            manager.Execute<MouseProfile>(e, InputEventGroupName.RightMouseUp.ToString(),
                p => p.MouseEvent == MouseEvent.MouseUp && p.ChangedButton == MouseButton.Right);
        }

        private static void ExecuteMiddleMouseUpProfiles(ProfileManager manager, MouseButtonEventArgs e)
        {
            manager.Execute<MouseProfile>(e, InputEventGroupName.MiddleMouseUp.ToString(),
                p => p.MouseEvent == MouseEvent.MouseUp && p.ChangedButton == MouseButton.Middle);
        }

        /// <summary>
        /// Executes the mouse left button up event action(s).
        /// </summary>
        /// <param name="sender">The window that received the event.</param>
        /// <param name="e">The URE <see cref="MouseButtonEventArgs"/> parameters.</param>
        private void View_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // When the view is not focusable, this release only makes it focusable. ReleasePoint
            // is not set, IsMouseDown stays true and no profiles run.
            if (!View.Focusable)
            {
                View.Focusable = true;
                return;
            }

            if (!View.IsKeyboardFocused && View.Focusable)
            {
                View.Focus();
            }

            ReleasePoint = e.GetPosition(Canvas);
            IsMouseDown = false;

            // Any value outside the MouseButton enum throws.
            switch (e.ChangedButton)
            {
                case MouseButton.Left:
                    Invoke(ExecuteLeftMouseUpProfiles, e);
                    break;
                case MouseButton.Middle:
                    Invoke(ExecuteMiddleMouseUpProfiles, e);
                    break;
                case MouseButton.Right:
                    Invoke(ExecuteRightMouseUpProfiles, e);
                    break;
                case MouseButton.XButton1:
                case MouseButton.XButton2:
                    // currently ignored
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        #endregion

        #region Mouse-Move-Events

        /// <summary>
        /// Each move predicate requires an exact combination of left, right and middle states, so
        /// exactly one move group can match a given state.
        /// </summary>
        private static void ExecuteMouseMoveProfiles(ProfileManager manager, MouseEventArgs e)
        {
            manager.Execute<MouseProfile>(e, InputEventGroupName.MouseMove.ToString(),
                p => p.MouseEvent == MouseEvent.MouseMove &&
                     p.LeftButton == MouseButtonState.Released && p.RightButton == MouseButtonState.Released && p.MiddleButton == MouseButtonState.Released);
        }

        private static void ExecuteLeftMouseMoveProfiles(ProfileManager manager, MouseEventArgs e)
        {
            manager.Execute<MouseProfile>(e, InputEventGroupName.LeftMouseMove.ToString(),
                p => p.MouseEvent == MouseEvent.MouseMove &&
                     p.LeftButton == MouseButtonState.Pressed && p.RightButton == MouseButtonState.Released && p.MiddleButton == MouseButtonState.Released);
        }

        private static void ExecuteRightMouseMoveProfiles(ProfileManager manager, MouseEventArgs e)
        {
            manager.Execute<MouseProfile>(e, InputEventGroupName.RightMouseMove.ToString(),
                p => p.MouseEvent == MouseEvent.MouseMove &&
                     p.LeftButton == MouseButtonState.Released && p.RightButton == MouseButtonState.Pressed && p.MiddleButton == MouseButtonState.Released);
        }

        private static void ExecuteLeftRightMouseMoveProfiles(ProfileManager manager, MouseEventArgs e)
        {
            manager.Execute<MouseProfile>(e, InputEventGroupName.LeftRightMouseMove.ToString(),
                p => p.MouseEvent == MouseEvent.MouseMove &&
                     p.LeftButton == MouseButtonState.Pressed && p.RightButton == MouseButtonState.Pressed && p.MiddleButton == MouseButtonState.Released);
        }

        private static void ExecuteMiddleMouseMoveProfiles(ProfileManager manager, MouseEventArgs e)
        {
            manager.Execute<MouseProfile>(e, InputEventGroupName.MiddleMouseMove.ToString(),
                p => p.MouseEvent == MouseEvent.MouseMove &&
                     p.LeftButton == MouseButtonState.Released && p.RightButton == MouseButtonState.Released && p.MiddleButton == MouseButtonState.Pressed);
        }

        /// <summary>
        /// Differences of 0.001 or less do not count. LastTrackedPoint only advances on accepted
        /// moves, so tiny steps add up until they pass the threshold. For example, (100,100) to
        /// (100.0005,100) is ignored.
        /// </summary>
        private bool HasTrackingChanged()
        {
            return (LastTrackedPoint - TrackedPoint).Length > 0.001;
        }

        private void View_MouseMove(object sender, MouseEventArgs e)
        {
            TrackedPoint = e.GetPosition(Canvas);

            // Moves over an unfocused view update TrackedPoint but run no profiles and raise no
            // event.
            if (HasTrackingChanged() && View.IsKeyboardFocused)
            {
                MouseState state = MouseStateHelper.GetMouseState(e);
                switch (state)
                {
                    case MouseState.None:
                        Invoke(ExecuteMouseMoveProfiles, e);
                        break;
                    case MouseState.Left:
                        // IsMouseDown is set only by this view's mouse down, so a button pressed
                        // elsewhere and dragged in runs no drag profiles.
                        if (IsMouseDown)
                        {
                            Invoke(ExecuteLeftMouseMoveProfiles, e);
                        }
                        break;
                    case MouseState.Right:
                        if (IsMouseDown)
                        {
                            Invoke(ExecuteRightMouseMoveProfiles, e);
                        }
                        break;
                    case MouseState.LeftRight:
                        if (IsMouseDown)
                        {
                            Invoke(ExecuteLeftRightMouseMoveProfiles, e);
                        }
                        break;
                    case MouseState.Middle:
                        if (IsMouseDown)
                        {
                            Invoke(ExecuteMiddleMouseMoveProfiles, e);
                        }
                        break;
                }

                // Updated after the profiles, so during their run LastTrackedPoint still holds the
                // previous accepted position.
                LastTrackedPoint = TrackedPoint;
                OnCanvasCoordinatesChanged();
            }
        }

        #endregion

        #region Mouse Wheel Events

        private static void ExecuteMouseWheelDeltaMinusProfiles(ProfileManager manager, MouseWheelEventArgs e)
        {
            manager.Execute<MouseWheelProfile>(e, InputEventGroupName.MouseWheelDeltaMinus.ToString(),
                p => p.Direction == WheelDirection.Down);
        }

        private static void ExecuteMouseWheelDeltaPlusProfiles(ProfileManager manager, MouseWheelEventArgs e)
        {
            manager.Execute<MouseWheelProfile>(e, InputEventGroupName.MouseWheelDeltaPlus.ToString(),
                p => p.Direction == WheelDirection.Up);
        }

        /// <summary>
        /// Unlike moves, wheel events need no keyboard focus. They move TrackedPoint but leave
        /// LastTrackedPoint and the coordinate event untouched.
        /// </summary>
        private void View_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            TrackedPoint = e.GetPosition(Canvas);

            // A delta of zero runs the upward-wheel profiles.
            if (e.Delta < 0)
            {
                Invoke(ExecuteMouseWheelDeltaMinusProfiles, e);
            }
            else
            {
                Invoke(ExecuteMouseWheelDeltaPlusProfiles, e);
            }
        }

        #endregion

        #region Register 

        /// <summary>
        /// Does nothing while no view is set. IsRegistered keeps the handlers from being attached
        /// twice or detached when absent.
        /// </summary>
        public void Register(bool register)
        {
            if (View == null)
            {
                return;
            }

            if (register)
            {
                if (IsRegistered)
                {
                    return;
                }

                View.KeyDown += View_KeyDown;
                View.KeyUp += View_KeyUp;

                View.MouseDown += View_MouseDown;
                View.MouseUp += View_MouseUp;
                View.MouseMove += View_MouseMove;

                View.MouseWheel += View_MouseWheel;

                IsRegistered = true;
            }
            else
            {
                if (!IsRegistered)
                {
                    return;
                }

                View.KeyDown -= View_KeyDown;
                View.KeyUp -= View_KeyUp;

                View.MouseDown -= View_MouseDown;
                View.MouseUp -= View_MouseUp;
                View.MouseMove -= View_MouseMove;

                View.MouseWheel -= View_MouseWheel;

                IsRegistered = false;
            }
        }

        #endregion

        public void Initialize(FrameworkElement view, IRenderingCanvas canvas, IToolInputSource toolInputSource = null)
        {
            // Detaches from the previous view first, because Register works on the current View. A
            // null view then throws with the old handlers already removed.
            Register(false);

            View = view ?? throw new ArgumentNullException(nameof(view));
            Canvas = canvas ?? throw new ArgumentNullException(nameof(canvas));
            // Replaced even when null, which turns tool profiles off.
            ToolInputSource = toolInputSource;

            Register(true);
        }

        /// <summary>
        /// Collapses the click, release and last points onto the tracked point, so TrackedLength
        /// becomes 0 and the next move is measured from here.
        /// </summary>
        public void ResetPointsToTracked()
        {
            ClickPoint = TrackedPoint;
            ReleasePoint = TrackedPoint;
            LastTrackedPoint = TrackedPoint;
        }

        /// <summary>
        /// Sets all tracked points to the specified point.
        /// </summary>
        /// <param name="point">The point to sets tracked points to.</param>
        public void SetPointsTo(Point point)
        {
            // TrackedPoint moves too, so HasTrackingChanged stays false until the mouse moves past
            // the threshold. No profiles or events run.
            TrackedPoint = point;
            LastTrackedPoint = point;
            ClickPoint = point;
            ReleasePoint = point;
        }
    }
}
