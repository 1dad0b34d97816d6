using Quaneren.Core.Nesting.Pattern;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.Actions;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Plotting.Recuts;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

#pragma warning disable IDE0019 // Imposes negative performance penalty.

namespace Quaneren.Presentation.Plotting.Actions
{
    /// <summary>
    /// Represents performing a mouse move action, which proceeds to
    /// display a tip for recutting copy instances within <see cref="RecutBar"/>.
    /// </summary>
    public class ShowRecutTip : Action
    {
		public ShowRecutTip(IPlottingView editor) : base(editor) { }


        public override IEnumerable<Profile> Profiles
        {
            get
            {
                // Fires only on mouse movement with both buttons released, so dragging does not
                // change the highlight.
                yield return new MouseProfile(Id,
                                              MouseEvent.MouseMove,
                                              MouseButtonState.Released,
                                              MouseButtonState.Released);
            }
        }
        public override string Id => "ShowRecutTip";


        public override void Execute(ProfileData data)
        {
            // HITTEST IS NEEDED, DONT REMOVE THIS CALL.
            // ITS CALLED FOR THE ASYNC USE CASES.
            Editor.CanvasStatistics?.HitTest.Start();
            // Materialised into a list so the hit results are read once.
            IReadOnlyCollection<Copy> hitList = Editor.HitTester.Test(Editor.InputEventManager.TrackedPoint).ToList();
            Editor.CanvasStatistics?.HitTest.Stop();

            // Clears every previous highlight before applying the new one, so at most one copy
            // stays hovered after a move.
            foreach (KeyValuePair<Copy, Recuts.CopyRecut> item in Editor.RecutMap)
                if (Editor.Visuals.TryGetValue(item.Key, out PlottingVisual visual))
                    if (visual.IsHovered)
                        visual.SetHoveredState(false, false);


            Copy tippedCopy = hitList.FirstOrDefault();

            // The canvas is still redrawn so cleared highlights disappear when the pointer leaves
            // all copies.
            if (tippedCopy is null)
            {
                Editor.Canvas?.Render();
                return;
            }

            if (!Editor.Visuals.TryGetValue(tippedCopy, out PlottingVisual tippedVisual))
            {
                Editor.Canvas?.Render();
                return;
            }

            // Only finished copies get the hover highlight, and this is what lets MarkCopyForRecut
            // act on them.
            if (!tippedVisual.IsHovered && tippedVisual.VisualState is PlottingVisualState.Finished)
                tippedVisual.SetHoveredState(true, false);


            // We don't use an invalidate visual, this is far more lightweight, it produces
            // the same visual, even with the recut bar expanded.
            Editor.Canvas?.Render();            
        }
    }
}
