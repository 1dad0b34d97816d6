/*
 * Selects the element closest to the click point when a canvas exists and the editor is in
 * Hovering or None. The click point is first converted to canvas coordinates before the hit tester
 * looks up the closest element.
 */
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors.Actions;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Imaging.States;

namespace Quaneren.Presentation.Imaging.Actions
{
    public class SelectElement : Action
    {
        public SelectElement(IEditor editor) : base(editor) { }

        public override string Id => "SelectSingle";

        public override void Execute(ProfileData data)
        {
            if (Editor.Canvas == null || Editor.CurrentState is not Hovering and not Core.Editors.States.None) { return; }

            var point = Editor.Canvas.GetCanvasPoint(Editor.InputEventManager.ClickPoint).ToPoint();
            var element = Editor.HitTester.GetClosestElement(point);

            // With no closest element found, nothing is selected.
            if (element == null) { return; }

            Editor.SelectElement(element);
        }
    }
}
