/*
 * Finishes a marquee selection. In MarqueeSelecting, it hides the marquee and selects elements
 * inside the rectangle from the click point to the release point. It picks the next state by
 * whether Shift is held, then releases the mouse capture taken when the marquee started.
 */
using System.Windows;
using System.Windows.Input;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.Actions;
using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Imaging.States;

namespace Quaneren.Presentation.Imaging.Actions
{
    public class SelectElementsByMarquee : Action
    {
        public SelectElementsByMarquee(IEditor editor) : base(editor) { }

        public override string Id => "SelectByMarquee";

        /// <summary>
        /// Runs once per subscription: it unsubscribes itself, then retries Execute with null data,
        /// which Execute does not read.
        /// </summary>
        protected void UndoRedoManager_ExecutionSourcesChanged(object sender, System.EventArgs e)
        {
            Editor.UndoRedoManager.ExecutionSourcesChanged -= UndoRedoManager_ExecutionSourcesChanged;
            Execute(null);
        }

        public override void Execute(ProfileData data)
        {
            if(Editor.CurrentState is not MarqueeSelecting) { return; }
            // While the undo/redo manager lists this editor as an execution source, selection
            // waits until the sources change.
            if (Editor.UndoRedoManager.HasExecutionSource(Editor) == true)
            {
                Editor.UndoRedoManager.ExecutionSourcesChanged += UndoRedoManager_ExecutionSourcesChanged;
                return;
            }

            var selectionRect = Editor.SelectionMarquee.SelectAndHide(Editor.InputEventManager.ClickPoint, Editor.InputEventManager.ReleasePoint);
            
            var isTogglingSelection = Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift);
            Editor.SelectElements(selectionRect, isTogglingSelection);
            Editor.CurrentState = isTogglingSelection ?  new States.SelectMultipleElements() : new None() as State;
            Editor.View.ReleaseMouseCapture();
        }
    }
}
