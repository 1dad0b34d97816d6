/*
 * Shows, moves and hides a floating info tip describing the copies under the mouse pointer.
 * Execute runs on mouse-up and on mouse moves. It hides the tip unless the editor is idle, tips
 * are enabled and a nest is open. Otherwise it places the tip at an offset from the tracked point,
 * keeping it within the view, and hit-tests that point. It then binds one InfoTipItem per hit as
 * the tip's data context and fades the tip in. FadeIn and HideInfoTip each check visibility first,
 * so calling them repeatedly is harmless.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Quaneren.Presentation.Core.Editors.Info;
using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;

namespace Quaneren.Presentation.Nesting.Actions
{
    public class RenewCopyInfoTip : Action
    {
        public RenewCopyInfoTip(IEditor editor) : base(editor)
        {
        }

        public override string Id => "RenewCopyInfoTip";

        public override IEnumerable<Profile> Profiles
        {
            get
            {
                // The tip is refreshed on release of any mouse button and on mouse moves under
                // several button and modifier combinations, so it follows the pointer during
                // ordinary moves as well as drags.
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
        /// Animates opacity from 0 to 1 over 100 ms. A DecelerationRatio of 1 makes the whole
        /// duration slow down towards full opacity.
        /// </summary>
        private static DoubleAnimation FadeInAnimation()
        {
            return new DoubleAnimation(0.0, 1.0, new Duration(TimeSpan.FromMilliseconds(100.0)))
            {
                DecelerationRatio = 1.0
            };
        }

        private void FadeIn()
        {
            // Returning when the tip is already visible stops every mouse move from restarting the
            // fade from 0, which would make the tip flicker.
            if (CopyInfoTipView.Visibility == Visibility.Visible)
            {
                return;
            }

            CopyInfoTipView.Visibility = Visibility.Visible;
            CopyInfoTipView.BeginAnimation(UIElement.OpacityProperty, FadeInAnimation());
        }

        private void HideInfoTip()
        {
            if (CopyInfoTipView.Visibility == Visibility.Hidden)
            {
                return;
            }

            CopyInfoTipView.Visibility = Visibility.Hidden;
            // Passing null clears the running opacity animation, so the property falls back to its
            // base value and the next FadeIn starts fresh.
            CopyInfoTipView.BeginAnimation(UIElement.OpacityProperty, null);
        }

        public override void Execute(ProfileData data)
        {
            // Any editor state other than None, a disabled tip setting or a missing nest hides the
            // tip instead of updating it.
            if (!(CurrentState is None) || !ShowCopyInfoTip || CurrentNest == null)
            {
                HideInfoTip();
                return;
            }

            var x = InputEventManager.TrackedPoint.X + CopyInfoTipOffset.X;
            var y = InputEventManager.TrackedPoint.Y + CopyInfoTipOffset.Y;

            // This clamps the tip against the right edge. For example, with a view 800 wide, a tip
            // 200 wide and x at 700, x becomes 600 so the tip ends exactly at the edge.
            if (x + CopyInfoTipView.ActualWidth > View.ActualWidth)
            {
                x = View.ActualWidth - CopyInfoTipView.ActualWidth;
            }

            // The bottom edge is clamped the same way, using heights.
            if (y + CopyInfoTipView.ActualHeight > View.ActualHeight)
            {
                y = View.ActualHeight - CopyInfoTipView.ActualHeight;
            }

            System.Windows.Controls.Canvas.SetLeft(CopyInfoTipView, x);
            System.Windows.Controls.Canvas.SetTop(CopyInfoTipView, y);

            // The hit test runs at the raw tracked point, not at the offset tip position, and each
            // hit becomes one item.
            var items = HitTester.Test(InputEventManager.TrackedPoint)
                .Select(c => new InfoTipItem(ProjectDefinition, c.Source, PresentationSettingsSource)).ToList();

            // When no copy is under the pointer, the tip is hidden and its previous data context
            // is left as it was.
            if (!items.Any())
            {
                HideInfoTip();
                return;
            }

            CopyInfoTipView.DataContext = items;

            FadeIn();
        }
    }
}
