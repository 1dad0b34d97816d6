/*
 * Finishes a marquee selection when the mouse is released. It hides the marquee and selects
 * patterns within the rectangle from the click point to the release point, adding to the selection
 * while either Shift key is held. It then enters multi-select or idle state and releases mouse
 * capture. If the undo/redo manager still has this editor as an execution source, it waits for
 * ExecutionSourcesChanged and runs again.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.Actions;
using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Core.Inputs;
using Plugin.Templates.UI.Presentation.Actions.Reports;
using Plugin.Templates.UI.Presentation.States;
using Plugin.Templates.UI.TemplateEditing;
using Templates.Engine;

namespace Plugin.Templates.UI.Presentation.Actions
{
    public class SelectPatternsByMarquee : Action
    {
        public SelectPatternsByMarquee(IEditor editor) : base(editor)
        {
        }

        public override string Id => "SelectByMarquee";
		
		/// <summary>
		/// One-shot handler: it unsubscribes before anything else so it fires once, then calls
		/// Execute with null data, which Execute never reads.
		/// </summary>
		private void UndoRedoManager_ExecutionSourcesChanged(object sender, EventArgs e)
        {
            UndoRedoManager.ExecutionSourcesChanged -= UndoRedoManager_ExecutionSourcesChanged;
            Execute(null);
        }
		
        public override void Execute(ProfileData data)
        {
            if (!(CurrentState is MarqueeSelecting))
            {
                return;
            }
			
			// The selection is put off while this editor is an execution source; the state is not
			// changed here, so the retry still passes the MarqueeSelecting check.
			if (UndoRedoManager.HasExecutionSource(Editor))
            {
                UndoRedoManager.ExecutionSourcesChanged += UndoRedoManager_ExecutionSourcesChanged;
                return;
            }

            var selectionBounds = SelectionMarquee.SelectAndHide(
                InputEventManager.ClickPoint, InputEventManager.ReleasePoint);

            var report = new SelectPatternsByMarqueeReport();
            var isMultiSelection = Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift);

            SelectPatterns(selectionBounds, report, isMultiSelection);

            // With Shift held the editor stays in multi-select, which lets a further drag start
            // another marquee.
            CurrentState = isMultiSelection
                ? (State) new States.SelectMultiplePatterns()
                : new None();

            View.ReleaseMouseCapture();
        }

    }
}
