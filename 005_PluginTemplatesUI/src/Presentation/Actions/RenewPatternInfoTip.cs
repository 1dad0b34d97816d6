/*
 * Places, fills and shows or hides the floating tip that lists patterns under the pointer. Execute
 * puts the tip at the tracked pointer plus an offset and keeps it inside the view. It then binds a
 * list of PatternInfoTipItem built from the hit-tested patterns, or from the selected pattern when
 * nothing is hit. FadeIn and HideInfoTip switch visibility and the opacity animation, and each
 * returns early when already in the target state so that repeated calls don't restart the fade.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Quaneren.Presentation.Core.Editors.Actions;
using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Core.Inputs;
using Plugin.Templates.UI.Presentation.States;
using Plugin.Templates.UI.Presentation.Visuals;
using Plugin.Templates.UI.TemplateEditing;

namespace Plugin.Templates.UI.Presentation.Actions
{
    public class RenewPatternInfoTip : Action
    {
        public RenewPatternInfoTip(IEditor editor) : base(editor)
        {
        }

        public override string Id => "RenewInfoTip";

        /// <summary>
        /// Each call returns a new 100 ms opacity animation from 0 to 1 that decelerates over its
        /// whole length.
        /// </summary>
        private static DoubleAnimation FadeInAnimation()
        {
            return new DoubleAnimation(0.0, 1.0, new TimeSpan(0, 0, 0, 0, 100))
            {
                DecelerationRatio = 1.0
            };
        }

        private void FadeIn()
        {
            if (PatternInfoTipView.Visibility == Visibility.Visible) return;

            PatternInfoTipView.Visibility = Visibility.Visible;
            PatternInfoTipView.BeginAnimation(UIElement.OpacityProperty, FadeInAnimation());
        }

        private void HideInfoTip()
        {
            if (PatternInfoTipView.Visibility == Visibility.Hidden) return;

            PatternInfoTipView.Visibility = Visibility.Hidden;
            // Passing null removes the running opacity animation, so the next FadeIn starts a
            // fresh one.
            PatternInfoTipView.BeginAnimation(UIElement.OpacityProperty, null);
        }

        public override void Execute(ProfileData data)
        {
            if (!ShowPatternInfoTip)
            {
                HideInfoTip();
                return;
            }

            var px = InputEventManager.TrackedPoint.X + PatternInfoTipOffset.X;
            var py = InputEventManager.TrackedPoint.Y + PatternInfoTipOffset.Y;

            // Keeps the right edge inside the view; with a view width of 500, a tip width of 120
            // and px at 450, px becomes 380.
            if (px + PatternInfoTipView.ActualWidth > View.ActualWidth)
            {
                px = View.ActualWidth - PatternInfoTipView.ActualWidth;
            }

            // Same clamp for the bottom edge, using heights.
            if (py + PatternInfoTipView.ActualHeight > View.ActualHeight)
            {
                py = View.ActualHeight - PatternInfoTipView.ActualHeight;
            }

            // The position is set before the show or hide decision, so a hidden tip is already in
            // place when it next fades in.
            System.Windows.Controls.Canvas.SetLeft(PatternInfoTipView, px);
            System.Windows.Controls.Canvas.SetTop(PatternInfoTipView, py);

            if (!(CurrentState is Hovering))
            {
                HideInfoTip();
            }
            else
            {
                // Each pattern the hit tester reports becomes one row of the tip, built against
                // the template definition's template.
                var patternInfos = HitTester.HitTestedPatterns.Select(p => new PatternInfoTipItem(TemplateDefinition.Template, p)).ToList();

                // With nothing hit but a pattern selected, the tip shows only that pattern; with
                // neither, it is hidden.
                if (patternInfos.Any() == false && SelectedPattern != null)
                {
                    patternInfos = new List<PatternInfoTipItem> {new PatternInfoTipItem(TemplateDefinition.Template, SelectedPattern)};
                }
                else if (!patternInfos.Any())
                {
                    HideInfoTip();
                    return;
                }
				PatternInfoTipView.DataContext = patternInfos;
                FadeIn();
            }
        }
    }
}
