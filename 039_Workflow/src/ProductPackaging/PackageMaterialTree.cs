using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using GalaSoft.MvvmLight.CommandWpf;
using Quaneren.Core;
using Quaneren.Core.Logging;
using Quaneren.Core.Nesting;
using Quaneren.Core.Nesting.Materials;
using Quaneren.Core.Plotting;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Controls;
using Quaneren.Presentation.Core.Data;
using Unity;
using Workflow.Composition;
using Workflow.Data.Product;
using Workflow.Orders;
using Workflow.ProductPackaging.Interfaces;
using Workflow.Properties;
using Workflow.Utilities;

namespace Workflow.ProductPackaging
{
    using Resources = global::Workflow.Properties.Resources;

    /// <summary>
    /// A file to be packaged: one material tree, or several pattern-based trees of the same
    /// material merged into one file.
    /// </summary>
    [Obfuscation(Exclude = true)]
    public class PackageMaterialTree : ObservableObject, IFileName, IUniformPatternImageDataSource
    {
        private readonly IPackageMaterialTreeParent _parent;
        private readonly List<MaterialTree> _materialTrees = new List<MaterialTree>();
        private ToolReferenceMap _toolReferenceMap;
        private List<Pattern> _patterns;
        private ToolCollection _toolCollection;
        private bool _isSelected;
        private RelayCommand _recallCommand;
        private RelayCommand _removeCommand;

        public PackageMaterialTree(MaterialTree materialTree, IPackageMaterialTreeParent parent)
        {
            _parent = parent;
            _materialTrees.Add(materialTree);
            _toolReferenceMap = new ToolReferenceMap(materialTree.ToolReferenceMap);
            _patterns = materialTree.Patterns.Select(p => p.Pattern).ToList();
        }

        private MaterialTree First => _materialTrees[0];

        public IReadOnlyList<MaterialTree> MaterialTrees => _materialTrees;

        public string ProductId => First.ProductId;
        public string ProductName => First.ProductName;
        public ProductType ProductType => First.ProductType;
        public int Quantity => First.Quantity;
        public string OrderId => First.OrderId;
        public string Bin => First.Bin;
        public string MaterialId => First.MaterialId;
        public string MaterialName => First.MaterialName;
        public MaterialTemplate MaterialTemplate => First.MaterialTemplate;

        /// <summary>
        /// The nest that auto-nesting fills is named after the material.
        /// </summary>
        public string NestName => MaterialName;

        /// <summary>
        /// The tools of all merged trees; layers of later trees are mapped onto these.
        /// </summary>
        public ToolReferenceMap ToolReferenceMap => _toolReferenceMap;

        public IReadOnlyList<Pattern> Patterns => _patterns;

        public IReadOnlyList<Nest> Nests => _materialTrees.SelectMany(t => t.Nests).ToList();

        public int PatternCount => _patterns.Count;

        public IEnumerable<string> OrderNumbers() => _materialTrees.Select(t => t.OrderId);

        /// <summary>
        /// File name, full path and whether the path differs from the one the naming tags gave,
        /// once the file has been written.
        /// </summary>
        public string FileName { get; set; }
        public string PathName { get; set; }
        public bool PathChanged { get; set; }

        public bool IsSelected
        {
            get => _isSelected;
            set => Set(() => IsSelected, ref _isSelected, value);
        }

        /// <summary>
        /// Dragging a tree carries every selected tree of the package.
        /// </summary>
        public PackageMaterialTreeList DropData => _parent.SelectedMaterialTrees;

        /// <summary>
        /// Only pattern-based trees are laid out again, so only they can share a file.
        /// </summary>
        public bool CanCompress => ProductType == ProductType.PatternBased;

        /// <summary>
        /// Merges another pattern-based tree of the same material into this one; false when it
        /// cannot be merged.
        /// </summary>
        public bool CompressMaterialTree(PackageMaterialTree other)
        {
            if (!CanCompress || !other.CanCompress || other.MaterialId != MaterialId || other.MaterialTemplate != MaterialTemplate)
                return false;

            PatternUtilities.UpdateNewToolReferenceMap(other.ToolReferenceMap, _toolReferenceMap);
            _patterns.AddRange(other.Patterns.Select(p => PatternUtilities.ReplaceLayers(p, other.ToolReferenceMap, _toolReferenceMap)));
            _materialTrees.AddRange(other.MaterialTrees);
            return true;
        }

        /// <summary>
        /// One new tree for each material tree this file holds; this tree is left as it is.
        /// </summary>
        public List<PackageMaterialTree> UncompressMaterialTrees()
        {
            return _materialTrees.Select(t => new PackageMaterialTree(t, _parent)).ToList();
        }

        /// <summary>
        /// Deletes the written file and puts the trees back among the trees to be packaged; false
        /// when the file could not be deleted.
        /// </summary>
        public bool RecallMaterialTree(bool showError)
        {
            try
            {
                if (!string.IsNullOrEmpty(PathName) && File.Exists(PathName))
                    File.Delete(PathName);
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                if (showError)
                    UniformMessageBox.ShowError(ApplicationContainer.MainWindow, Resources.CouldNotRecallFilesError);
                return false;
            }

            _parent.RecallMaterialTree(this);
            return true;
        }

        public RelayCommand RecallCommand => _recallCommand ?? (_recallCommand = new RelayCommand(() => RecallMaterialTree(true)));

        public RelayCommand RemoveCommand => _removeCommand ?? (_removeCommand = new RelayCommand(() => _parent.RemoveMaterialTree(this)));

        public IEnumerable<PackageMaterialTreePatternWrapper> PatternWrappers =>
            _patterns.Select(p => new PackageMaterialTreePatternWrapper(new UniformPatternImageConfiguration(this, p)));

        #region IUniformPatternImageDataSource

        public Dictionary<Pattern, List<UniformPatternImageCache>> PatternImageDictionary { get; } = new Dictionary<Pattern, List<UniformPatternImageCache>>();
        public int GeneratePatternImageWidth => 0;
        public int GeneratePatternImageHeight => 0;
        public ToolCollection ToolCollection => _toolCollection ?? (_toolCollection = ApplicationContainer.Default.Resolve<IToolCollectionSource>().GetToolCollection());
        public ToolMap ToolMap => new ToolMap(_toolReferenceMap, ToolCollection);

        #endregion
    }
}
