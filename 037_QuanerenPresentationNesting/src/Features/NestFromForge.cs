/*
 * Applies an auto-nesting result by replacing the nests on the current material with the nests the
 * result yields. The yield is reported back through the out parameter.
 */
namespace Quaneren.Presentation.Nesting.Features
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Windows;
    using Quaneren.Core.Nesting;
    using Quaneren.Nesting.Forge;

    public class NestFromForge : Feature
    {
        public NestFromForge(IEditor editor) : base(editor) { }

        public void Apply(AutoNestingResult result, out double yield)
        {
            List<Nest> currentNests = result.Project.CurrentMaterialNests.ToList();
            // IndexOf returns -1 when the current nest is not in the list, and the clamp turns
            // that into 0.
            int indexToRemove = Math.Max(currentNests.IndexOf(result.Project.CurrentNest), 0);

            List<Nest> newNests = AutoNestingForge.GetReplacedNests(result, indexToRemove, out yield);

            // Polls every 100 ms until the undo/redo manager has no execution sources. It then
            // runs the replacement on the WPF application dispatcher.
            while (UndoRedoManager.HasExecutionSources)
            {
                Thread.Sleep(100);
            }

            NestFromForgeReport report = new NestFromForgeReport(newNests, yield);

            Application.Current.Dispatcher.Invoke(() =>
            {
                ReplaceAllMaterialNests(currentNests, newNests, report);
            });
        }
    }
}
