/*
 * Selects the control under a click, and repeated clicks on the same spot cycle through the
 * overlapping controls there. It reuses the input profiles of the "SelectSingle" action under its
 * own id. The last click point and the cycle index are static, so every instance of this action
 * shares them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Quaneren.Presentation.Core.Editors.Actions;
using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Core.Inputs;
using Plugin.Templates.UI.Presentation.States;
using Plugin.Templates.UI.Presentation.Visuals;
using Plugin.Templates.UI.TemplateEditing;

namespace Plugin.Templates.UI.Presentation.Actions
{
    public class SelectControl : Action
    {
        public SelectControl(IEditor editor) : base(editor) {}

        public override string Id => "SelectControl";

        public override IEnumerable<Profile> GetProfiles()
        {
            return StandardActionInputs.GetProfilesWithNewId("SelectSingle", Id);
        }

        public override void Execute(ProfileData data)
        {
            if (Canvas == null)
            {
                return;
            }

            if (CurrentState is HoveringOnControl)
            {
                // A click within 0.00001 of the previous one on both axes counts as the same spot
                // and moves on to the next stacked control.
                if (Math.Abs(InputEventManager.ClickPoint.X - _lastPoint.X) < 0.00001
                    && Math.Abs(InputEventManager.ClickPoint.Y - _lastPoint.Y) < 0.00001)
                {
                    // With three controls hit, index 1 becomes 2 and index 2 wraps to 0; with none
                    // hit, the index resets to 0 and null is selected.
                    IncreaseCurrentIndex(HitTester.HitTestedControls.Count);
                    SelectControl(HitTester.HitTestedControls.Any()
                        ? HitTester.HitTestedControls[_currentIndex]
                        : null);
                }
                else
                {
                    _currentIndex = 0;
                    SelectControl(HitTester.HitTestedControls.FirstOrDefault());
                }
            }
            else if (CurrentState is None || CurrentState is HoveringOnPattern)
            {
                // Clicking empty space or a pattern clears the control selection and restarts the
                // cycle.
                _currentIndex = 0;
                SelectControl(null);
            }

            // Stored in every state that gets past the canvas check, so the next click is compared
            // with this one.
            _lastPoint = InputEventManager.ClickPoint;
        }

        private static void IncreaseCurrentIndex(int count)
        {
            if (_currentIndex >= count - 1)
            {
                _currentIndex = 0;
            }
            else
            {
                _currentIndex++;
            }
        }

        private static Point _lastPoint;
        private static int _currentIndex;
    }
}
