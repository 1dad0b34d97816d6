/*
 * Packs recut copies onto a new nest of the current material using the simple nester. The nester
 * uses the project's copy and edge spacing and the given material width. The new nest is then
 * added as a reported step.
 */
namespace Quaneren.Presentation.Nesting.Features
{
    using System.Collections.Generic;
    using System.Linq;
    using Quaneren.Core;
    using Quaneren.Core.Nesting;
    using Quaneren.Core.Nesting.Pattern;
    using Quaneren.Core.Nesting.SimpleNester;
    using Quaneren.Presentation.Nesting.Properties;

    public class NestFromRecuts : Feature
    {
        public NestFromRecuts(IEditor editor) : base(editor) { }

        public void Apply(IEnumerable<Copy> copies, double materialWidth)
        {
            var result = SimpleNester<Copy>.Run(new SimpleNesterOptions<Copy>(
                copies.Select(c => new NestableCopy(c)),
                null,
                true,
                NestDataQuerySource.GetCopySpacing(),
                NestDataQuerySource.GetEdgeSpacing(),
                SimpleNesterStackOption.UseCustomHeight,
                materialWidth,
                r => { }));

            // The material is cloned from the current nest, and the name appends the recut label
            // to the current nest's name. RemoveAfterPlotting marks the nest for removal once it
            // is plotted.
            Nest newNest = new Nest(
                ProjectDefinition.Project.CurrentNest.Material.Clone(),
                result.Results.Values.Select(c => c.Value),
                ProjectDefinition.Project.CurrentNest.Name + " - " + Resources.Recut) { RemoveAfterPlotting = true };

            AddNest(newNest, true, new NestFromRecutsReport(newNest.Copies));
        }
    }
}
