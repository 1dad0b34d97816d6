/*
 * Finishes a marquee drag on left-button release. It hides the marquee, selects the patterns
 * inside the rectangle between the press and release points, and returns the editor to None, or to
 * SelectingMultiplePatterns when Shift is held. Like the Shift-click action, it defers through
 * ExecutionSourcesChanged while the undo/redo manager is executing for this editor.
 * SelectPatternsByMarqueeReport describes the operation: it starts empty, and WithDetails builds a
 * filled copy once a pattern collection is supplied.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using Quaneren.Core;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Core.UndoRedo;
using JetBrains.Annotations;
using Quaneren.Presentation.Project.Properties;
using Quaneren.Presentation.Project.States;

namespace Quaneren.Presentation.Project.Actions
{
    public sealed class SelectPatternsByMarquee : Action
    {
        public SelectPatternsByMarquee(IEditor editor)
            : base(editor)
        {
        }

        // INTERFACE: Action
        public override string Id { get; } = nameof(SelectPatternsByMarquee);

        // INTERFACE: Action
        public override IEnumerable<Profile> Profiles
        {
            get
            {
                yield return
                    new MouseProfile(
                        Id,
                        MouseEvent.MouseUp,
                        MouseButton.Left);

                // The second profile covers the same release with Shift held, so the Shift case
                // also reaches Execute.
                yield return
                    new ModifierMouseProfile(
                        Id,
                        MouseEvent.MouseUp,
                        MouseButtonState.Released,
                        MouseButtonState.Released,
                        MouseButtonState.Released,
                        MouseButton.Left,
                        1,
                        new[] { Key.LeftShift, Key.RightShift },
                        ModifierKeyState.One);
            }
        }

        private void UndoRedoManager_ExecutionSourcesChanged([CanBeNull] object sender, EventArgs e)
        {
            UndoRedoManager.ExecutionSourcesChanged -= UndoRedoManager_ExecutionSourcesChanged;
            Execute();
        }

        // INTERFACE: Action
        public override void Execute(ProfileData data = null)
        {
            // Releases that do not end a marquee drag are ignored.
            if (!(CurrentState is MarqueeSelecting))
            {
                return;
            }

            // Selecting while this editor is an execution source would overlap that work, so the
            // release is replayed through the one-shot handler once the sources change.
            if (UndoRedoManager.HasExecutionSource(Editor))
            {
                UndoRedoManager.ExecutionSourcesChanged += UndoRedoManager_ExecutionSourcesChanged;
                return;
            }

            var rect = SelectionMarquee.SelectAndHide(InputEventManager.ClickPoint, InputEventManager.ReleasePoint);
            var report = new SelectPatternsByMarqueeReport();
            // Shift is read from the live keyboard rather than from the triggering profile, so
            // either profile gives the same result for the same keys.
            var isMultiSelect = Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift);

            SelectPatterns(rect, report, isMultiSelect);
            
            // Staying in SelectingMultiplePatterns after a Shift marquee lets later Shift-clicks,
            // which SelectMultiplePatterns accepts only in that state, keep adding to the
            // selection.
            CurrentState = isMultiSelect
                ? (State)new SelectingMultiplePatterns()
                : new None();

            // Mouse capture is released last, after the state has changed.
            ReleaseMouseCapture(string.Empty);
        }
    }

    public class SelectPatternsByMarqueeReport : OperationReport
    {
        /// <summary>
        /// Built with no items, this report keeps Details null until WithDetails supplies the
        /// selected patterns.
        /// </summary>
        public SelectPatternsByMarqueeReport()
            : base()
        {
        }

        public SelectPatternsByMarqueeReport(IReadOnlyCollection<Quaneren.Core.Pattern> patterns)
            : base()
        {
            SetItems(patterns);
            Details = ReportHelpers.BuildPatternIdentificationList(string.Empty, patterns);
        }

        public override string Title => GetTitle(Resources.SelectPatternMarquee, Resources.SelectPatternsMarquee);

        public override string Description { get; } = Resources.PatternsWereSelectedMarquee;
        public override string ImageName { get; } = "MarqueeSelect";
        public override string Details { get; }

        public override OperationReport WithDetails(object details)
        {
            // Any other details object returns this report unchanged.
            return details is IReadOnlyCollection<Quaneren.Core.Pattern> patterns
                ? new SelectPatternsByMarqueeReport(patterns)
                : this;
        }
    }
}
