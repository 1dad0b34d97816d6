/*
 * Keeps a hover info tip in step with the pointer on every mouse-up and on mouse moves with the
 * listed button and modifier combinations. Each run places the tip near the tracked point, clamps
 * it inside the view, hit-tests patterns under the pointer and binds one InfoTipItem per hit. The
 * tip is hidden whenever the editor is not idle, the info-tip setting is off, or nothing lies
 * under the pointer. The view's Visibility acts as the flag that keeps the fade from restarting on
 * every move.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Quaneren.Core;
using Quaneren.Presentation.Core.Editors.Info;
using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Core.Inputs.Profiles;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Core.Inputs;
using Profile = Quaneren.Presentation.Core.Inputs.Profile;
using Duration = System.Windows.Duration;

namespace Quaneren.Presentation.Project.Actions {
    public sealed class RenewPatternInfoTip : Action {
        public RenewPatternInfoTip(IEditor editor) : base(editor) { }
        public override string Id => nameof(RenewPatternInfoTip);
        public override IEnumerable<Profile> Profiles {
            get {
                yield return new MouseProfile(Id, MouseEvent.MouseUp, MouseButton.Left);
                yield return new MouseProfile(Id, MouseEvent.MouseUp, MouseButton.Middle);
                yield return new MouseProfile(Id, MouseEvent.MouseUp, MouseButton.Right);
                yield return new MouseProfile(Id, MouseEvent.MouseMove, MouseButtonState.Released, MouseButtonState.Released);
                yield return new MouseProfile(Id, MouseEvent.MouseMove, MouseButtonState.Pressed, MouseButtonState.Released);
                yield return new MouseProfile(Id, MouseEvent.MouseMove, MouseButtonState.Released, MouseButtonState.Pressed);
                yield return new MouseProfile(Id, MouseEvent.MouseMove, MouseButtonState.Released, MouseButtonState.Released, MouseButtonState.Pressed);
                yield return new ModifierMouseProfile(Id, MouseEvent.MouseMove, MouseButtonState.Pressed, MouseButtonState.Released, ModifierMouseProfile.AllModifiers, ModifierKeyState.One);
                yield return new ModifierMouseProfile(Id, MouseEvent.MouseMove, MouseButtonState.Pressed, MouseButtonState.Released, ModifierMouseProfile.AllModifiers, ModifierKeyState.Two);
                yield return new ModifierMouseProfile(Id, MouseEvent.MouseMove, MouseButtonState.Pressed, MouseButtonState.Released, ModifierMouseProfile.AllModifiers, ModifierKeyState.Three);
            }
        }
        /// <summary>
        /// Builds a fresh 100 ms opacity animation from 0 to 1. DecelerationRatio 1 spreads
        /// deceleration over the whole duration, so the tip appears quickly and eases into full
        /// opacity.
        /// </summary>
        static DoubleAnimation FadeInAnimation() {
            return new DoubleAnimation(0, 1, new Duration(System.TimeSpan.FromMilliseconds(100))) { DecelerationRatio = 1 };
        }
        void FadeIn() {
            // A visible tip has already faded in, so repeated moves over patterns only refresh its
            // position and data without replaying the animation.
            if (PatternInfoTipView.Visibility == Visibility.Visible)
                return;
            PatternInfoTipView.Visibility = Visibility.Visible;
            PatternInfoTipView.BeginAnimation(UIElement.OpacityProperty, FadeInAnimation());
        }
        void HideInfoTip() {
            if (PatternInfoTipView.Visibility == Visibility.Hidden)
                return;
            PatternInfoTipView.Visibility = Visibility.Hidden;
            // Passing null removes the opacity animation from the view, so the next FadeIn starts
            // a clean 0-to-1 run.
            PatternInfoTipView.BeginAnimation(UIElement.OpacityProperty, null);
        }
        public override void Execute(ProfileData data) {
            // Any state other than None, or ShowPatternInfoTip turned off, hides the tip before
            // any positioning or hit testing.
            if (!(CurrentState is None) || !ShowPatternInfoTip) {
                HideInfoTip();
                return;
            }
            //position
            var x = InputEventManager.TrackedPoint.X + PatternInfoTipOffset.X;
            var y = InputEventManager.TrackedPoint.Y + PatternInfoTipOffset.Y;
            // Keeps the tip's right edge inside the view. For example, with a view 800 wide, a tip
            // 150 wide and x = 700, 700 + 150 > 800, so x becomes 650.
            if (x + PatternInfoTipView.ActualWidth > View.ActualWidth)
                x = View.ActualWidth - PatternInfoTipView.ActualWidth;
            // Same clamp for the bottom edge, using the heights.
            if (y + PatternInfoTipView.ActualHeight > View.ActualHeight)
                y = View.ActualHeight - PatternInfoTipView.ActualHeight;
            System.Windows.Controls.Canvas.SetLeft(PatternInfoTipView, x);
            System.Windows.Controls.Canvas.SetTop(PatternInfoTipView, y);
            //data
            var patterns = HitTester.Test(InputEventManager.TrackedPoint);
            var infoTipItems = patterns.Select(p => new InfoTipItem(ProjectDefinition, p, PresentationSettingsSource)).ToList();
            // With no hits the tip is hidden, and the previous DataContext is left in place.
            if (!infoTipItems.Any()) {
                HideInfoTip();
                return;
            }
            // The items are bound before FadeIn, so the tip already shows them when it becomes
            // visible.
            PatternInfoTipView.DataContext = infoTipItems;
            FadeIn();
        }
    }
}
