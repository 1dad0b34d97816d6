/*
 * Builds the operation report for a Scapos auto-nest. The title shows the supplied yield to two
 * decimals, and the details give the collection count followed by one line per collection with its
 * copy count.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Quaneren.Core;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Presentation.Core.Properties;
using Quaneren.Presentation.Core.UndoRedo;

namespace Quaneren.Presentation.Nesting.Features
{
    public class NestFromScaposReport : OperationReport
    {
        public NestFromScaposReport(IReadOnlyCollection<CopyCollection> nests, double yield)
        {
            Title = $"{Resources.AutoNest} [Scapos, {Resources.Efficiency}: {yield:F2}%]";

            var nestLabel = nests.Count == 1 ? Resources.Nest : Resources.Nests;
            var detailsBuilder = new StringBuilder($"{nests.Count} {nestLabel}");
            var nestNumber = 1;
            // Lines are numbered from 1 in the collection's enumeration order, with singular or
            // plural labels chosen by count.
            foreach (var nest in nests)
            {
                var copyLabel = nest.Count == 1 ? Resources.Copy : Resources.Copies;
                detailsBuilder.Append($"\n  {Resources.Nest} {nestNumber++}: {nest.Count} {copyLabel}");
            }

            Details = detailsBuilder.ToString();
        }

        public override string Title { get; }
        public override string Description => Resources.NestFromScaposReport;
        public override string ImageName => "Autonest";
        public override string Details { get; }
    }
}
