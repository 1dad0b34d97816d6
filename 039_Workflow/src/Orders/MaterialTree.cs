using System.Collections.Generic;
using System.Linq;
using Quaneren.Core.Nesting;
using Quaneren.Core.Nesting.Materials;
using Quaneren.Core.Plotting;
using Workflow.Data.Product;
using Workflow.Utilities;

namespace Workflow.Orders
{
    /// <summary>
    /// One processed material of an ordered product, ready to be packaged: its patterns (or nests)
    /// with the order's values applied, their tools, and the product and order it belongs to.
    /// </summary>
    public class MaterialTree
    {
        /// <summary>
        /// A pattern-based material: the patterns of all its files, drawn with the tools of the
        /// first file; tools of later files are added to those.
        /// </summary>
        public MaterialTree(WorkflowMaterial material) : this(material, material.Files[0].ToolReferenceMap)
        {
            var firstFile = material.Files[0];
            var patterns = new List<ProjectPattern>();
            foreach (var file in material.Files)
            {
                var fileMap = file.ToolReferenceMap;
                if (fileMap == null)
                    continue;

                if (file != firstFile)
                    PatternUtilities.UpdateNewToolReferenceMap(fileMap, ToolReferenceMap);

                foreach (var workflowPattern in file.Patterns.Where(p => p.Pattern != null))
                {
                    var pattern = file == firstFile
                        ? workflowPattern.Pattern
                        : PatternUtilities.ReplaceLayers(workflowPattern.Pattern, fileMap, ToolReferenceMap);
                    patterns.Add(new ProjectPattern(pattern, file));
                }
            }

            Patterns = patterns;
            Nests = new List<Nest>();
        }

        /// <summary>
        /// One file of a nest-based material: its nests and the patterns they place.
        /// </summary>
        public MaterialTree(WorkflowMaterial material, WorkflowProjectFile projectFile) : this(material, projectFile.ToolReferenceMap)
        {
            Nests = projectFile.Nests.Where(n => n.Nest != null).Select(n => n.Nest).ToList();
            Patterns = (projectFile.NestedPatterns ?? new List<Quaneren.Core.Pattern>()).Select(p => new ProjectPattern(p, projectFile)).ToList();
        }

        private MaterialTree(WorkflowMaterial material, ToolReferenceMap toolReferenceMap)
        {
            ProductId = material.ProductId;
            ProductName = material.ProductName;
            ProductType = material.ProductType;
            Quantity = material.Quantity;
            OrderId = material.OrderId;
            Bin = material.Bin;
            MaterialTemplate = material.MaterialTemplate;
            MaterialId = material.MaterialTemplate?.MaterialId ?? string.Empty;
            MaterialName = material.MaterialTemplate?.FriendlyName ?? material.Name;
            ToolReferenceMap = new ToolReferenceMap(toolReferenceMap ?? new ToolReferenceMap());
        }

        public string ProductId { get; }
        public string ProductName { get; }
        public ProductType ProductType { get; }
        public int Quantity { get; }
        public string OrderId { get; }
        public string Bin { get; }
        public string MaterialId { get; }
        public string MaterialName { get; }
        public MaterialTemplate MaterialTemplate { get; }
        public ToolReferenceMap ToolReferenceMap { get; }
        public IReadOnlyList<ProjectPattern> Patterns { get; }
        public IReadOnlyList<Nest> Nests { get; }
    }
}
