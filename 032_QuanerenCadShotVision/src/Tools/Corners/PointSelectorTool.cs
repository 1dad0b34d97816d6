/*
 * Abstract base for profile tools that pick perimeter points. The constructor builds a
 * PerimeterPointSelector whose filter defers to the subclass's IsPointSelectable. It also
 * subscribes to the editor's perimeter change event so that the selector's visual states are
 * re-queried after every change. Cleanup undoes both steps, so it must run to detach the handler.
 */
using System;
using Quaneren.CadShotVision.Presentation;
using Quaneren.CadShotVision.Presentation.Perimeter.Selectors;
using Quaneren.CadShotVision.Presentation.Visuals;
using Quaneren.Presentation.Core.Inputs;

namespace Quaneren.CadShotVision.Tools.Corners
{
	/// <summary>
	/// Used with the <see cref="PerimeterPointSelector"/> Visuals to subscribe to mouse inputs for handling selecting a point and highlighting.
	/// </summary>
	public abstract class PointSelectorTool : ProfileTool
	{
		protected PointSelectorTool(CadShotEditor editor, Branch branch)
			: base(editor, branch)
		{
			editor.PerimeterChanged += Editor_PerimeterChanged;
			// The lambda passes only the element to IsPointSelectable and ignores its second
			// argument.
			Selector = new PerimeterPointSelector(editor, (e, s) => IsPointSelectable(e));
			Selector.ToggleVisualStates(true, true);
		}

		protected abstract bool IsPointSelectable(Presentation.Perimeter.Points.PerimeterPointElement element);

		protected PerimeterPointSelector Selector { get; }

		private void Editor_PerimeterChanged(object sender, EventArgs e)
		{
			Selector.RequeryVisualStates(true);
		}

		public override void Cleanup()
		{
			if (Selector.Cleanup())
				Canvas.Render();

			Editor.PerimeterChanged -= Editor_PerimeterChanged;
			base.Cleanup();
		}
	}
}
