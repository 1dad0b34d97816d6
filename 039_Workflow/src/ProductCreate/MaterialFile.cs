/*
 * Holds the editable form of one project file under a product material, with its child patterns
 * and nests kept in observable collections. It is built either from a path, starting with empty
 * collections, or from an immutable WorkflowProjectFile, and GetImmutable turns it back into one.
 * Whether patterns or nests are loaded and saved depends on the product type of the material's
 * parent product. Tools, properties and change notices come from or go to the parent material and
 * its product. Per-item image caches for nests and patterns are kept in two dictionaries.
 */
using Quaneren.Core;
using Quaneren.Core.Plotting;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Controls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using Workflow.Data.Product;
using Workflow.ProductCreate.Interfaces;
using Workflow.ProductCreate.Properties;
using Workflow.Utilities;
using Quaneren.Core.Nesting;
using Quaneren.Nesting;

namespace Workflow.ProductCreate
{
    /// <summary>
    /// A material file is a file that exists under a material.  It contains child patterns
    /// and nests.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    public class MaterialFile : ObservableObject, IProductFile, IPatternAndNestInfo, IPatternInfo, INestInfo, IUniformPatternImageDataSource, IUniformNestImageDataSource
    {
        private readonly IProductMaterial _parent;
        private readonly Project _project;
        /// <summary>
        /// Both cache dictionaries start empty, and nothing in this class adds to them.
        /// </summary>
        public Dictionary<Nest, List<UniformNestImageCache>> NestImageDictionary { get; } = new Dictionary<Nest, List<UniformNestImageCache>>();
        public Dictionary<Pattern, List<UniformPatternImageCache>> PatternImageDictionary { get; } = new Dictionary<Pattern, List<UniformPatternImageCache>>();

        public MaterialFile(IProductMaterial parent, string path, Project project)
        {
            _parent = parent;
            // Only the partial path is stored; FullPath rebuilds the complete path from it on each
            // read.
            RelativePath = Utilities.Utilities.GetPartialPatternPath(path);
            FileName = System.IO.Path.GetFileNameWithoutExtension(path);
            Patterns = new ObservableCollection<MaterialPattern>();
            Nests = new ObservableCollection<MaterialNest>();
            _project = project;
        }

        /// <summary>
        /// The immutable file supplies the path, name and project, and each child is wrapped with
        /// this instance as its parent.
        /// </summary>
        public MaterialFile(IProductMaterial parent, WorkflowProjectFile immutable)
        {
            _parent = parent;
            RelativePath = immutable.RelativePath;
            FileName = immutable.FileName;
            _project = immutable.Project;
            // For a product type other than PatternBased or NestBased, neither branch runs and
            // both Patterns and Nests are left null.
            if (_parent.GetParent().ProductType == ProductType.PatternBased)
            {
                Patterns = new ObservableCollection<MaterialPattern>(immutable.Patterns.Select(p => new MaterialPattern(this, p)));
                Nests = new ObservableCollection<MaterialNest>();
            }
            else if (_parent.GetParent().ProductType == ProductType.NestBased)
            {
                Patterns = new ObservableCollection<MaterialPattern>();
                Nests = new ObservableCollection<MaterialNest>(immutable.Nests.Select(n => new MaterialNest(this, n)));
            }
        }

        /// <summary>
        /// Only RelativePath and one child list are passed on, so FileName is not saved. Any
        /// product type other than PatternBased takes the nest branch.
        /// </summary>
        public WorkflowProjectFile GetImmutable()
        {
            if (_parent.GetParent().ProductType == ProductType.PatternBased)
            {
                var patterns = Patterns.Select(p => p.GetImmutable()).ToList();
                return new WorkflowProjectFile(RelativePath, patterns);
            }
            else
            {
                var nests = Nests.Select(n => n.GetImmutable()).ToList();
                return new WorkflowProjectFile(RelativePath, nests);
            }

        }

        /// <summary>
        /// This is a readonly, ObservableCollection of <see cref="MaterialPattern"/> children of this instance.
        /// </summary>
        public ObservableCollection<MaterialPattern> Patterns { get; }

        /// <summary>
        /// This is a readonly, ObservableCollection of <see cref="MaterialNest"/> children of this instance
        /// </summary>
        public ObservableCollection<MaterialNest> Nests { get; }

        public string RelativePath { get; set; }

        public string FullPath => Utilities.Utilities.CreateCompletePatternPath(RelativePath);

        public string FileName { get; set; }
        public int GeneratePatternImageWidth => 0;
        public int GeneratePatternImageHeight => 0;
        public int GenerateNestImageWidth => 0;
        public int GenerateNestImageHeight => 0;

        public ToolCollection ToolCollection => _parent.GetParent().ToolCollection;
        /// <summary>
        /// A new ToolMap is built on every read, pairing the project's tool references with the
        /// product's tool collection.
        /// </summary>
        public ToolMap ToolMap => new ToolMap(_project.ToolReferences, ToolCollection);

        public string GetFullPath()
        {
            return FullPath;
        }
        public string GetRelativePath()
        {
            return RelativePath;
        }

        public string GetFileName()
        {
            return FileName;
        }

        public void PatternSelectionChanged()
        {
            throw new NotImplementedException();
        }

        public IProductMaterial GetParent()
        {
            return _parent;
        }

        /// <summary>
        /// The file has no properties of its own; it returns those of its parent material.
        /// </summary>
        public IEnumerable<Property> GetProperties()
        {
            return _parent.GetProperties();
        }

        /// <summary>
        /// Only patterns are visited here; nests in Nests are not updated.
        /// </summary>
        public void UpdateColumnConfigurationForAllProperties()
        {
            foreach (var pattern in Patterns)
            {
                pattern.UpdateColumnConfigurationForAllProperties();
            }
        }

        public void NestSelectionChanged()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Change notices go straight to the product above the parent material.
        /// </summary>
        public void OnChangesMade()
        {
            _parent.GetParent().OnChangesMade();
        }
    }
}
