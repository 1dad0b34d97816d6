/*
 * Wraps one project file on disk as a selectable tree node for a product, and loads its patterns
 * or nests on demand. Whether patterns or nests are used depends on the parent product's type.
 * ShowContents opens the file through the parent's tool collection, wraps each pattern or nest
 * that has copies, then marks each item by comparing its id with the current material's list and
 * the lists of the other materials. The same file also supplies image sizes and a tool map for the
 * uniform pattern and nest thumbnail renderers, and keeps their image caches keyed by pattern or
 * nest.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Quaneren.Core;
using Quaneren.Core.IO;
using Quaneren.Core.Nesting;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Core.Plotting;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Controls;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.MarkupExtensions;
using Templates.Engine.IO;
using Workflow.Data.Product;
using Workflow.ProductCreate.Interfaces;
using Workflow.Utilities;
using NestInfo = Workflow.ProductCreate.Interfaces.NestInfo;

namespace Workflow.ProductCreate
{
   [System.Reflection.Obfuscation(Exclude = true)]
   public class UiFile : ObservableObject, IProjectFile, IUniformPatternImageDataSource, IUniformNestImageDataSource, IServiceProvider
   {
      /// <summary>
      /// Per-pattern thumbnail caches for the pattern image renderer; it starts empty and this
      /// class never adds to it.
      /// </summary>
      public Dictionary<Pattern, List<UniformPatternImageCache>> PatternImageDictionary { get; } = new Dictionary<Pattern, List<UniformPatternImageCache>>();

      /// <summary>
      /// Per-nest thumbnail caches, kept the same way as the pattern caches.
      /// </summary>
      public Dictionary<Nest, List<UniformNestImageCache>> NestImageDictionary { get; } = new Dictionary<Nest, List<UniformNestImageCache>>();

      public UiFile(IProduct parent, string fileName)
      {
         Parent = parent;
         Path = fileName;
         // Display name is the bare file name, e.g. a path ending in "jobs/part.templates" gives
         // "part".
         FileName = System.IO.Path.GetFileNameWithoutExtension(Path);
         Patterns = new ObservableCollection<UiPattern>();
         Nests = new ObservableCollection<UiNest>();
      }

      public IProduct Parent { get; }

      public PresentationProject Project { get; private set; }

      public ObservableCollection<UiPattern> Patterns { get; }

      public ObservableCollection<UiNest> Nests { get; }

      /// <summary>
      /// Counts only the collection that matches the product type, so the other collection is
      /// ignored even if it has items; any other product type throws.
      /// </summary>
      public int ItemsAssignedToOtherMaterial
      {
         get
         {
            switch (Parent.ProductType)
            {
               case ProductType.PatternBased:
                  return Patterns.Count(p => p.IsInOtherMaterial);
               case ProductType.NestBased:
                  return Nests.Count(n => n.IsInOtherMaterial);
               default:
                  throw new ArgumentOutOfRangeException();
            }
         }
      }

      public int ItemsAssignedToCurrentMaterial
      {
         get
         {
            switch (Parent.ProductType)
            {
               case ProductType.PatternBased:
                  return Patterns.Count(p => p.IsInCurrentMaterial);
               case ProductType.NestBased:
                  return Nests.Count(n => n.IsInCurrentMaterial);
               default:
                  throw new ArgumentOutOfRangeException();
            }
         }
      }

      public bool HasValidProject => Project != null;

      public bool ProjectOpened => HasValidProject;


      /// <summary>
      /// Raises ProjectOpened after the load attempt, so bindings see the result whether the
      /// project loaded or not.
      /// </summary>
      public void OpenProject()
      {
         CrackFileOpen();
         RaisePropertyChanged(() => ProjectOpened);
      }

      public string Path { get; }

      public string FileName { get; set; }

      private bool _isSelected;

      public bool IsSelected
      {
         get => _isSelected;
         set { Set(() => IsSelected, ref _isSelected, value); }
      }

      /// <summary>
      /// Safe to call more than once: the project is loaded only while none is held, and each
      /// collection is filled only while it is empty, so repeated calls add no duplicates.
      /// </summary>
      private void CrackFileOpen()
      {
         if (!HasValidProject)
            Project = ProjectUtilities.LoadProject(Path, ToolCollection);

         // Loading can yield null, and the collections then stay empty.
         if (Project == null)
            return;

         var productType = Parent.ProductType;
         switch (productType)
         {
            case ProductType.PatternBased:
               if (!Patterns.Any())
                  foreach (var pattern in Project.Patterns)
                     Patterns.Add(new UiPattern(this, pattern));

               break;
            case ProductType.NestBased:
               if (!Nests.Any())
                  foreach (var nest in Project.Nests)
                  {
                     // A nest with no copies gets no wrapper, so it cannot be selected or
                     // assigned.
                     if (!nest.Copies.Any())
                        continue;
                     Nests.Add(new UiNest(this, nest));
                  }

               break;
         }
      }

      /// <summary>
      /// The icon depends on HasTemplateData, so reading it may read the file the first time.
      /// </summary>
      public object Icon => BindImageExtension.Get(HasTemplateData ? "Templates" : "ProjectFile", 16, 16, this);

      private bool? _hasTemplateData;

      /// <summary>
      /// Worked out once and cached. A file without the ".templates" extension is never read;
      /// otherwise it counts as template data only if at least one basic variable is extracted from
      /// it.
      /// </summary>
      public bool HasTemplateData
      {
         get
         {
            if (_hasTemplateData.HasValue) return _hasTemplateData.Value;

            if (!FileUtilities.HasExtension(Path, ".templates"))
               _hasTemplateData = false;
            else
            {
               _hasTemplateData = TemplatesEngineFileUtility.ExtractVariables(Path, true).BasicData.Count > 0;
            }

            return _hasTemplateData.Value;
         }
      }


      /// <summary>
      /// Returns a separate list rather than a lazy query, so callers can change selection or the
      /// collection while they walk the result.
      /// </summary>
      public IEnumerable<UiPattern> GetSelectedUiPatterns()
      {
         return new List<UiPattern>(Patterns.Where(p => p.IsSelected));
      }

      public IEnumerable<UiNest> GetSelectedUiNests()
      {
         return new List<UiNest>(Nests.Where(n => n.IsSelected));
      }

      /// <summary>
      /// Raises both counts after the per-item statuses are rewritten, so bindings re-read the
      /// totals from the new state.
      /// </summary>
      public void UpdateAssignmentStatus()
      {
         var productType = Parent.ProductType;
         switch (productType)
         {
            case ProductType.PatternBased:
               UpdateAssignmentStatusPattern();
               break;
            case ProductType.NestBased:
               UpdateAssignmentStatusNest();
               break;
         }

         RaisePropertyChanged(() => ItemsAssignedToCurrentMaterial);
         RaisePropertyChanged(() => ItemsAssignedToOtherMaterial);
      }

      /// <summary>
      /// With no current material every pattern becomes Unassigned. Otherwise, matching is by the
      /// pattern's PersistentId: being found in another material gives AssignedToAMaterial, being
      /// found in the current one gives AssignedInCurrentMaterial, and both give
      /// AssignedInOtherAndCurrentMaterial. For example, if other materials "A" and "B" hold the
      /// pattern and the current one does too, MaterialList becomes "A, B" and the status is the
      /// combined value.
      /// </summary>
      public void UpdateAssignmentStatusPattern()
      {
         var material = Parent.GetCurrentMaterial();
         var hasCurrentMaterial = material != null;
         var currentList = hasCurrentMaterial ? material.GetPatternList(Path) : null;
         var otherList = hasCurrentMaterial ? Parent.GetFilePatternsFromOtherMaterials(Path) : null;

         foreach (var pattern in Patterns)
         {
            var status = AssignmentStatus.Unassigned;
            if (hasCurrentMaterial)
            {
               var others = otherList.Where(p => p.Id == pattern.Pattern.PersistentId).ToList();
               if (others.Any())
               {
                  status = AssignmentStatus.AssignedToAMaterial;
                  // MaterialList is only written when at least one other material holds the
                  // pattern.
                  pattern.MaterialList = string.Join(", ", others.Select(x => x.MaterialName));
               }

               if (currentList.FirstOrDefault(x => x.Id == pattern.Pattern.PersistentId) != null)
                  status = status == AssignmentStatus.AssignedToAMaterial
                     ? AssignmentStatus.AssignedInOtherAndCurrentMaterial
                     : AssignmentStatus.AssignedInCurrentMaterial;
            }

            pattern.AssignmentStatus = status;
         }
      }

      /// <summary>
      /// Same rules as the pattern version, except that items are matched by NestId.
      /// </summary>
      public void UpdateAssignmentStatusNest()
      {
         var material = Parent.GetCurrentMaterial();
         var hasCurrentMaterial = material != null;
         var currentList = hasCurrentMaterial ? material.GetNestList(Path) : null;
         var otherList = hasCurrentMaterial ? Parent.GetFileNestsFromOtherMaterials(Path) : null;

         foreach (var nest in Nests)
         {
            var status = AssignmentStatus.Unassigned;
            if (hasCurrentMaterial)
            {
               var others = otherList.Where(n => n.NestId == nest.NestId).ToList();
               if (others.Any())
               {
                  status = AssignmentStatus.AssignedToAMaterial;
                  nest.MaterialList = string.Join(", ", others.Select(x => x.MaterialName));
               }

               if (currentList.FirstOrDefault(x => x.NestId == nest.NestId) != null)
                  status = status == AssignmentStatus.AssignedToAMaterial
                     ? AssignmentStatus.AssignedInOtherAndCurrentMaterial
                     : AssignmentStatus.AssignedInCurrentMaterial;
            }

            nest.AssignmentStatus = status;
         }
      }

      public string GetFullPath()
      {
         return Path;
      }

      public string GetRelativePath()
      {
         return Utilities.Utilities.GetPartialPatternPath(Path);
      }

      public string GetFileName()
      {
         return FileName;
      }

      /// <summary>
      /// The parent is notified before each pattern re-raises its drop-data property.
      /// </summary>
      public void PatternSelectionChanged()
      {
         Parent.PatternSelectionChanged();
         Patterns.ForEach(i => i.RaiseDropDataProperty());
      }

      public void NestSelectionChanged()
      {
         Parent.NestSelectionChanged();
         Nests.ForEach(i => i.RaiseDropDataProperty());
      }

      public void DeselectAll()
      {
         var productType = Parent.ProductType;
         switch (productType)
         {
            case ProductType.PatternBased:
               DeselectAllPatterns();
               break;
            case ProductType.NestBased:
               DeselectAllNests();
               break;
         }
      }

      public void DeselectAllPatterns()
      {
         foreach (var pattern in Patterns)
            pattern.IsSelected = false;
      }

      /// <summary>
      /// The order matters: OpenProject fills Patterns or Nests, and only then can the statuses be
      /// computed for those items.
      /// </summary>
      public void ShowContents()
      {
         OpenProject();
         UpdateAssignmentStatus();
      }

      public void DeselectAllNests()
      {
         foreach (var nest in Nests)
            nest.IsSelected = false;
      }

      /// <summary>
      /// The tool collection belongs to the parent product and is passed to the project loader.
      /// </summary>
      public ToolCollection ToolCollection => Parent.ToolCollection;

      #region IUniformPatternImageDataSource Interface

      /// <summary>
      /// Fixed pixel size for the generated pattern thumbnails.
      /// </summary>
      int IUniformPatternImageDataSource.GeneratePatternImageWidth => 275;

      int IUniformPatternImageDataSource.GeneratePatternImageHeight => 125;

      ToolCollection IUniformPatternImageDataSource.ToolCollection => Parent.ToolCollection;

      /// <summary>
      /// Null until a project is loaded; otherwise a new map is built from the project's tool
      /// references on each read.
      /// </summary>
      ToolMap IUniformPatternImageDataSource.ToolMap => ProjectOpened ? new ToolMap(Project.ToolReferences, ToolCollection) : null;

      #endregion
      
      #region IUniformNestImageDataSource Interface

      /// <summary>
      /// Fixed pixel size for the generated nest images, larger than the pattern thumbnails.
      /// </summary>
      int IUniformNestImageDataSource.GenerateNestImageWidth => 575;

      int IUniformNestImageDataSource.GenerateNestImageHeight => 375;

      ToolMap IUniformNestImageDataSource.ToolMap => ProjectOpened ? new ToolMap(Project.ToolReferences, ToolCollection) : null;

      #endregion

      public object GetService(Type serviceType)
      {
         return null;
      }
   }
}
