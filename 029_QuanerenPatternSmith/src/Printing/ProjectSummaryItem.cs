using System.Collections.Generic;
using System.Linq;
using Quaneren.Core;
using Quaneren.Core.Nesting;
using Quaneren.Core.Nesting.Materials;
using Resources = Quaneren.PatternSmith.Properties.Resources;

namespace Quaneren.PatternSmith.Printing
{
    /// <summary>
    /// One row of a printed project summary: a pattern with its copy count, the patterns' total,
    /// a material with its nest and copy counts, a nest with its sizes, or the nests' total of one
    /// material. Total rows have no number.
    /// </summary>
    public class ProjectSummaryItem
    {
        /// <summary>
        /// A pattern row.
        /// </summary>
        public ProjectSummaryItem(Pattern pattern, int number, int copyCount)
        {
            Type = ProjectSummaryItemType.Pattern;
            Number = number;
            Name = pattern.Name;
            CopyCount = copyCount;
        }

        /// <summary>
        /// The patterns' total row.
        /// </summary>
        public ProjectSummaryItem(IEnumerable<Pattern> patterns, int copyCount)
        {
            Type = ProjectSummaryItemType.Pattern;
            IsTotal = true;
            Name = Resources.PartsSubtotal;
            PatternCount = patterns.Count();
            CopyCount = copyCount;
        }

        /// <summary>
        /// A material row.
        /// </summary>
        public ProjectSummaryItem(MaterialTemplate template, int nestCount, int copyCount)
        {
            Type = ProjectSummaryItemType.Material;
            Name = template.FriendlyName;
            NestCount = nestCount;
            CopyCount = copyCount;
        }

        /// <summary>
        /// A nest row.
        /// </summary>
        public ProjectSummaryItem(Nest nest, int number)
        {
            Type = ProjectSummaryItemType.Nest;
            Number = number;
            Name = nest.Name;
            Material = nest.Material.Template.FriendlyName;
            CopyCount = nest.Copies.Count;
            Ply = nest.Ply;
            NestedLength = nest.GetNestedLength();
            NestedWidth = nest.GetNestedWidth();
            Efficiency = nest.GetEfficiency();
        }

        /// <summary>
        /// The total row of one material's nests (nests without copies are not counted).
        /// </summary>
        public ProjectSummaryItem(IEnumerable<Nest> nests)
        {
            var nestList = nests.Where(n => n.Copies.Any()).ToList();
            Type = ProjectSummaryItemType.Nest;
            IsTotal = true;
            Name = Resources.PartsSubtotal;
            Material = nestList.Select(n => n.Material.Template.FriendlyName).FirstOrDefault();
            NestCount = nestList.Count;
            CopyCount = nestList.Sum(n => n.Copies.Count);
            NestedLength = nestList.Sum(n => n.GetNestedLength());
        }

        public ProjectSummaryItemType Type { get; }

        public bool IsTotal { get; }

        public int? Number { get; }

        public string Name { get; }

        public string Material { get; }

        public int? PatternCount { get; }

        public int? NestCount { get; }

        public int CopyCount { get; }

        public int? Ply { get; }

        public double? NestedLength { get; }

        public double? NestedWidth { get; }

        /// <summary>
        /// The share of the used material covered by copies, 0 to 1.
        /// </summary>
        public double? Efficiency { get; }
    }
}
