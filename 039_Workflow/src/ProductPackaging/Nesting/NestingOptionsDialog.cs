/*
 * Shows a modal window of nesting options for several material trees. It returns one
 * NestingDataContainer per tree, in input order, or null when the user does not confirm.
 */
using System.Collections.Generic;
using System.Linq;
using Quaneren.Core;
using Quaneren.Core.Geometry;
using Quaneren.Core.Nesting.Materials;
using Quaneren.Presentation.Core.Properties;

using Quaneren.Presentation.Core.Data;

namespace Workflow.ProductPackaging.Nesting
{
    public class NestingOptionsDialog
    {
        private NestingOptionsDialog(IEnumerable<PackageMaterialTree> materialTrees, double materialLength)
        {
            // Each material tree gets its own context, all using the same material length; the
            // list is built once, so the window and the result read the same objects.
            MaterialTrees = materialTrees.Select(m => new NestableMaterialContext(m, materialLength)).ToList();
        }

        public IReadOnlyCollection<NestableMaterialContext> MaterialTrees { get; }

        public static IReadOnlyCollection<NestingDataContainer> ShowDialog(
            IReadOnlyCollection<PackageMaterialTree> materialTrees, double materialLength)
        {
            var presenter = new NestingOptionsDialog(materialTrees, materialLength);
            var dialog = new NestingOptionsWindow
            {
                Owner = Composition.ApplicationContainer.MainWindow,
                DataContext = presenter
            };
            var result = dialog.ShowDialog();

            // ShowDialog returns a nullable bool, and both false and null count as cancellation.
            if (!(result ?? false))
                return null;

            return presenter.MaterialTrees
                .Select(t => t.GetNestingContainer())
                .ToList();
        }
    }
}
