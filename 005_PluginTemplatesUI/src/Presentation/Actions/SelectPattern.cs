/*
 * Selects the first pattern the hit tester reports, through SelectPattern. It acts only when a
 * canvas exists and the editor is idle or hovering on a pattern. Its id "SelectSingle" is the id
 * whose profiles SelectControl copies.
 */
using System.Linq;
using System.Windows;
using Quaneren.Presentation.Core.Editors.Actions;
using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Core.Inputs;
using Plugin.Templates.UI.Presentation.States;
using Plugin.Templates.UI.Presentation.Visuals;
using Plugin.Templates.UI.TemplateEditing;
using Templates.Engine;

namespace Plugin.Templates.UI.Presentation.Actions
{
    public class SelectPattern : Action
    {
        public SelectPattern(IEditor editor) : base(editor)
        {
        }

        public override string Id => "SelectSingle";

        public override void Execute(ProfileData data)
        {
            if (Canvas == null || !(CurrentState is HoveringOnPattern || CurrentState is None))
            {
                return;
            }
            
            // If nothing is hit, the current selection is left as it is.
            var pattern = HitTester.HitTestedPatterns.FirstOrDefault();

            if (pattern == null)
            {
                return;
            }
			
            SelectPattern(pattern);
        }
    }
}
