/*
 * Models one material of the product being edited: its properties, the project files it draws
 * patterns and nests from, and combined pattern properties that each stand in for one property its
 * patterns carry. Adding or removing patterns and nests ends by raising Patterns or Nests and
 * telling the parent product that the current nest changed. Pattern properties report back through
 * the IProductMaterial callbacks, which keep PatternProperties in step through
 * UpdatePatternProperty. After patterns are removed, RebuildPatternProperties rebuilds that list
 * from scratch. Name changes are checked by the parent, and edits are passed up to it through
 * OnChangesMade.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using GalaSoft.MvvmLight.CommandWpf;
using Quaneren.Core;
using Quaneren.Core.Nesting;
using Workflow.Data.Configuration;
using Workflow.Data.Product;
using Workflow.Data.Product.Properties;
using Workflow.IssueSystem;
using Workflow.Orders.Issues;
using Workflow.ProductCreate.Interfaces;
using Workflow.ProductCreate.Properties;
using Workflow.Utilities;

namespace Workflow.ProductCreate
{
    /// <summary>
    /// A material of the edited product: its material id, the project files it takes patterns or
    /// nests from, and the pattern properties it shows once for all its patterns.
    /// </summary>
    [Obfuscation(Exclude = true)]
    public class Material : ObservableObject, IProductMaterial, IServiceProvider
    {
        /// <summary>
        /// The owning product. Name checks, change notices, file and nest notices and the column
        /// configuration all go through it.
        /// </summary>
        private readonly IProduct _parent;
        private string _name;
        private bool _isSelected;
        private MaterialPattern _selectedPattern;
        private MaterialNest _selectedNest;
        private RelayCommand<DragEventArgs> _dropCommand;
        private RelayCommand<MaterialPattern> _removePatternCommand;
        private RelayCommand<MaterialNest> _removeNestCommand;

        /// <summary>
        /// A new, empty material.
        /// </summary>
        public Material(IProduct parent, string name)
        {
            _parent = parent;
            _name = name;
            // A new material starts with a single property, the material id.
            Properties = new ObservableCollection<Property> { new MaterialProperty(new WorkflowMaterialIdProperty(), this) };
            Files = new ObservableCollection<MaterialFile>();
        }

        /// <summary>
        /// A saved material; without copyPatternsNests its files are kept but their patterns and
        /// nests are left out.
        /// </summary>
        public Material(IProduct parent, WorkflowMaterial immutable, bool copyPatternsNests)
        {
            _parent = parent;
            _name = immutable.Name;
            // Each saved property is rebuilt with this material as its parent.
            Properties = new ObservableCollection<Property>(immutable.Properties.Select(p => PropertyUtilities.GetMaterialProperty(p, this)));
            Files = new ObservableCollection<MaterialFile>(immutable.Files.Select(f => new MaterialFile(this, f)));

            // The files are first built in full and then emptied, so the file list is kept without
            // its patterns and nests.
            if (!copyPatternsNests)
            {
                foreach (var file in Files)
                {
                    file.Patterns.Clear();
                    file.Nests.Clear();
                }
            }

            // Text replacements are saved without their group, so replacements set alike share one
            // group again.
            foreach (var group in Patterns.SelectMany(p => p.Properties).OfType<TextReplacementProperty>()
                         .GroupBy(p => new { p.CustomReplacementTag, p.Column, p.Value, p.ReadFromOrder }))
            {
                // Grouping compares the four values together. For example, three replacements with
                // the same tag, column, value and read-from-order flag get one new id, and a
                // fourth that differs only in value gets an id of its own.
                var groupId = Guid.NewGuid();
                foreach (var property in group)
                {
                    property.GroupId = groupId;
                }
            }

            // This must run after the group ids are set, because one combined text replacement is
            // made per distinct group id.
            RebuildPatternProperties();
        }

        public string Name
        {
            get => _name;
            set
            {
                // The parent may hand back a different name from the one proposed, and that
                // returned name is what gets stored. OnChangesMade is called only when the stored
                // name actually changes.
                var name = _parent.CheckNewMaterialNameUniqueness(value, this);
                if (Set(() => Name, ref _name, name))
                {
                    _parent.OnChangesMade();
                }
            }
        }

        public bool IsSelected
        {
            get => _isSelected;
            set => Set(() => IsSelected, ref _isSelected, value);
        }

        /// <summary>
        /// Set from outside and possibly null; every use here is null-conditional.
        /// </summary>
        public IIssueController IssueController { get; set; }

        public ObservableCollection<Property> Properties { get; }

        /// <summary>
        /// The pattern properties shown once for the whole material.
        /// </summary>
        public ObservableCollection<Property> PatternProperties { get; } = new ObservableCollection<Property>();

        public ObservableCollection<MaterialFile> Files { get; }

        /// <summary>
        /// Recomputed across all files on each read. It is not an observable collection, so every
        /// change to it is announced by raising Patterns explicitly.
        /// </summary>
        public IEnumerable<MaterialPattern> Patterns => Files.SelectMany(f => f.Patterns);

        public IEnumerable<MaterialNest> Nests => Files.SelectMany(f => f.Nests);

        public MaterialPattern SelectedPattern
        {
            get => _selectedPattern;
            set
            {
                // The old pattern is unflagged before the swap and the new one is flagged after
                // it. Setting the same pattern again unflags it and then flags it again.
                if (_selectedPattern != null)
                    _selectedPattern.IsSelected = false;

                Set(() => SelectedPattern, ref _selectedPattern, value);

                if (_selectedPattern != null)
                    _selectedPattern.IsSelected = true;
            }
        }

        public MaterialNest SelectedNest
        {
            get => _selectedNest;
            set
            {
                // Works like SelectedPattern: the old nest is unflagged first and the new one is
                // flagged after the swap.
                if (_selectedNest != null)
                    _selectedNest.IsSelected = false;

                Set(() => SelectedNest, ref _selectedNest, value);

                if (_selectedNest != null)
                    _selectedNest.IsSelected = true;
            }
        }

        /// <summary>
        /// Only properties flagged IncludeInImmutable are saved. PatternProperties are not passed
        /// here; the constructor rebuilds them from the patterns' own properties.
        /// </summary>
        public WorkflowMaterial GetImmutable()
        {
            return new WorkflowMaterial(Name,
                Properties.Where(p => p.IncludeInImmutable).Select(p => p.ToImmutable()),
                Files.Select(f => f.GetImmutable()));
        }

        public IEnumerable<string> GetRootPaths()
        {
            return Files.Select(f => f.FullPath);
        }

        /// <summary>
        /// Files are found by exact, case-sensitive full-path comparison. A new file is added and
        /// the parent is told about it.
        /// </summary>
        private MaterialFile GetOrAddFile(string path, Project project)
        {
            var file = Files.FirstOrDefault(f => f.FullPath == path);
            if (file != null)
                return file;

            file = new MaterialFile(this, path, project);
            Files.Add(file);
            _parent.OnFilesCollectionChanged();
            return file;
        }

        /// <summary>
        /// Paths already present are skipped, but the parent is told even when nothing was added.
        /// </summary>
        public void AddFiles(IEnumerable<UiFile> files)
        {
            foreach (var file in files)
            {
                if (Files.Any(f => f.FullPath == file.Path))
                    continue;

                Files.Add(new MaterialFile(this, file.Path, file.Project));
            }

            _parent.OnFilesCollectionChanged();
        }

        /// <summary>
        /// Adds the patterns the material does not hold yet; each new pattern takes the pattern
        /// properties the material already shows, so all its patterns stay alike.
        /// </summary>
        public void AddPatterns(string path, Project project, IEnumerable<Pattern> patterns)
        {
            var file = GetOrAddFile(path, project);
            foreach (var pattern in patterns)
            {
                // Duplicates are detected by persistent id, so dropping the same pattern twice
                // adds it only once.
                if (file.Patterns.Any(p => p.PatternId == pattern.PersistentId))
                    continue;

                var materialPattern = new MaterialPattern(file, pattern);
                file.Patterns.Add(materialPattern);
                // Runs after the pattern has been added to the file, so the new pattern takes
                // every combined property the material shows.
                CopyPatternProperties(materialPattern);
            }

            PatternsChanged();
        }

        public void AddNests(string path, Project project, IEnumerable<Nest> nests)
        {
            var file = GetOrAddFile(path, project);
            foreach (var nest in nests)
            {
                if (file.Nests.Any(n => n.NestId == nest.PersistentId))
                    continue;

                file.Nests.Add(new MaterialNest(file, nest));
            }

            NestsChanged();
        }

        private void CopyPatternProperties(MaterialPattern pattern)
        {
            foreach (var property in PatternProperties)
            {
                switch (property)
                {
                    case MaterialPatternsRotationProperty rotation:
                        // A missing column becomes empty and a missing value becomes "None".
                        pattern.AddRotationConstraintProperty(new WorkflowPatternRotationProperty(rotation.Column ?? "", rotation.Value ?? "None", rotation.ReadFromOrder));
                        break;
                    case MaterialPatternsInitialRotation initialRotation:
                        pattern.AddInitialCopyRotationProperty(new WorkflowPatternInitialRotation(Utilities.Utilities.GetAngleValue(initialRotation.Value, 0d), initialRotation.Column ?? "", initialRotation.ReadFromOrder));
                        break;
                    case MaterialPatternsTextReplacement textReplacement:
                        // The pattern adds the replacement under the group id. The last text
                        // replacement it holds is taken as the new one, and the combined values
                        // are copied onto it.
                        pattern.AddTextReplacementProperty(textReplacement.Id);
                        var added = pattern.Properties.OfType<TextReplacementProperty>().Last();
                        added.Column = textReplacement.Column;
                        added.Value = textReplacement.Value;
                        added.ReadFromOrder = textReplacement.ReadFromOrder;
                        added.CustomReplacementTag = textReplacement.CustomReplacementTag;
                        break;
                }
            }
        }

        public void RemoveFile(UiFile uiFile)
        {
            // A path that no material file has is ignored.
            var file = Files.FirstOrDefault(f => f.FullPath == uiFile.Path);
            if (file == null)
                return;

            Files.Remove(file);
            // Rebuilt before the notices go out, since the removed file's patterns may have been
            // the only ones carrying a combined property.
            RebuildPatternProperties();
            PatternsChanged();
            NestsChanged();
        }

        /// <summary>
        /// Empties the material: its files stay, their patterns and nests go.
        /// </summary>
        public void RemoveAllItems()
        {
            foreach (var file in Files)
            {
                file.Patterns.Clear();
                file.Nests.Clear();
            }

            // The selections are cleared because the selected items no longer belong to any file.
            SelectedPattern = null;
            SelectedNest = null;
            RebuildPatternProperties();
            PatternsChanged();
            NestsChanged();
        }

        public RelayCommand<MaterialPattern> RemovePatternCommand => _removePatternCommand ?? (_removePatternCommand = new RelayCommand<MaterialPattern>(RemovePattern));

        /// <summary>
        /// A missing pattern that is taken out of the material no longer needs its issue.
        /// </summary>
        private void RemovePattern(MaterialPattern pattern)
        {
            var file = Files.FirstOrDefault(f => f.Patterns.Contains(pattern));
            if (file == null)
                return;

            // Clearing the selection through the setter also resets the pattern's IsSelected flag.
            if (ReferenceEquals(SelectedPattern, pattern))
                SelectedPattern = null;

            file.Patterns.Remove(pattern);
            // Only a missing pattern has an issue to resolve, and the issue is matched by the
            // pattern's relative path and id.
            if (pattern.IsMissingPattern)
                IssueController?.ResolvedIssue(new PatternMissingIssueEventArgs(pattern.RelativePath, pattern.PatternId));

            RebuildPatternProperties();
            PatternsChanged();
        }

        public RelayCommand<MaterialNest> RemoveNestCommand => _removeNestCommand ?? (_removeNestCommand = new RelayCommand<MaterialNest>(RemoveNest));

        private void RemoveNest(MaterialNest nest)
        {
            var file = Files.FirstOrDefault(f => f.Nests.Contains(nest));
            if (file == null)
                return;

            if (ReferenceEquals(SelectedNest, nest))
                SelectedNest = null;

            file.Nests.Remove(nest);
            if (nest.IsMissingNest)
                IssueController?.ResolvedIssue(new NestMissingIssueEventArgs(nest.RelativePath, nest.NestId));

            // Nests have no combined properties, so there is nothing to rebuild here, unlike
            // RemovePattern.
            NestsChanged();
        }

        /// <summary>
        /// Patterns or nests dragged from a project file of the product.
        /// </summary>
        public RelayCommand<DragEventArgs> DropCommand => _dropCommand ?? (_dropCommand = new RelayCommand<DragEventArgs>(Drop));

        private void Drop(DragEventArgs args)
        {
            // Patterns are checked first. Nests are read only when the data holds no non-empty
            // pattern list, and empty lists are ignored.
            if (args.Data.GetData(typeof(SelectedPatternList)) is SelectedPatternList patterns && patterns.Any())
            {
                AddPatterns(patterns.Path, patterns.Project, patterns.Select(p => p.Pattern));
            }
            else if (args.Data.GetData(typeof(SelectedNestList)) is SelectedNestList nests && nests.Any())
            {
                AddNests(nests.Path, nests.Project, nests.Select(n => n.Nest));
            }
        }

        private void PatternsChanged()
        {
            RaisePropertyChanged(() => Patterns);
            // Either notice also tells the parent that the current nest may have changed.
            _parent.CurrentNestChanged();
        }

        private void NestsChanged()
        {
            RaisePropertyChanged(() => Nests);
            _parent.CurrentNestChanged();
        }

        public List<PatternInfo> GetPatternList(string filePath)
        {
            // Empty when no file has that full path. Each entry carries this material's name.
            return Files.Where(f => f.FullPath == filePath)
                .SelectMany(f => f.Patterns)
                .Select(p => new PatternInfo(p.Name, p.PatternId, Name))
                .ToList();
        }

        public List<NestInfo> GetNestList(string filePath)
        {
            return Files.Where(f => f.FullPath == filePath)
                .SelectMany(f => f.Nests)
                .Select(n => new NestInfo(n.Name, n.NestId, Name))
                .ToList();
        }

        /// <summary>
        /// Material properties are told first, then each file, and the combined pattern properties
        /// last, after the files have updated their own properties.
        /// </summary>
        public void UpdateColumnConfigurationForAllProperties()
        {
            foreach (var property in Properties)
            {
                property.ColumnConfigurationChanged();
            }

            foreach (var file in Files)
            {
                file.UpdateColumnConfigurationForAllProperties();
            }

            foreach (var property in PatternProperties)
            {
                property.ColumnConfigurationChanged();
            }
        }

        #region IProductMaterial

        public IProduct GetParent()
        {
            return _parent;
        }

        public IEnumerable<Property> GetProperties()
        {
            // Gives a copy, so the caller's sequence does not follow later changes to Properties.
            return new List<Property>(Properties);
        }

        public IEnumerable<T> GetPatternProperties<T>() where T : Property
        {
            // Matches the exact type only, so a property whose type derives from T is not
            // returned.
            return Patterns.SelectMany(p => p.Properties).Where(p => p.GetType() == typeof(T)).Cast<T>();
        }

        public void RemoveRotationalPatternProperty()
        {
            // Walks a snapshot of the patterns, so the loop is unaffected if the collections
            // change while properties are removed.
            foreach (var pattern in Patterns.ToList())
            {
                pattern.RemoveRotationalConstraint();
            }
        }

        public void RemoveInitialPatternRotationProperty()
        {
            foreach (var pattern in Patterns.ToList())
            {
                pattern.RemoveInitialPatternRotation();
            }
        }

        public void RemoveTextReplacementProperty(MaterialPatternsTextReplacement property)
        {
            foreach (var pattern in Patterns.ToList())
            {
                // The matches are listed first, because removing from pattern.Properties while
                // enumerating it would fail.
                foreach (var replacement in pattern.Properties.OfType<TextReplacementProperty>().Where(p => p.GroupId == property.Id).ToList())
                {
                    pattern.RemoveProperty(replacement);
                }
            }
        }

        public void OnRotationalPatternPropertyChanged(PropertyChangedType changedType)
        {
            // There is at most one combined rotation property; it is created when a pattern first
            // has a rotation constraint.
            UpdatePatternProperty(changedType, () => PatternProperties.OfType<MaterialPatternsRotationProperty>().FirstOrDefault(),
                () => new MaterialPatternsRotationProperty(this), () => GetPatternProperties<PatternRotationProperty>().Any());
        }

        public void OnInitialPatternRotationPropertyChanged(PropertyChangedType changedType)
        {
            UpdatePatternProperty(changedType, () => PatternProperties.OfType<MaterialPatternsInitialRotation>().FirstOrDefault(),
                () => new MaterialPatternsInitialRotation(this), () => GetPatternProperties<PatternInitialRotation>().Any());
        }

        public void OnTextReplacementPropertyChanged(PropertyChangedType changedType, Guid groupId)
        {
            // Text replacements get one combined property per group id, so each group is found and
            // dropped on its own.
            UpdatePatternProperty(changedType, () => PatternProperties.OfType<MaterialPatternsTextReplacement>().FirstOrDefault(p => p.Id == groupId),
                () => new MaterialPatternsTextReplacement(this, groupId),
                () => GetPatternProperties<TextReplacementProperty>().Any(p => p.GroupId == groupId));
        }

        /// <summary>
        /// Keeps one combined property while any pattern has the property it stands for, and lets it
        /// re-read its values after each change.
        /// </summary>
        private void UpdatePatternProperty(PropertyChangedType changedType, Func<Property> find, Func<Property> create, Func<bool> anyPatternHasIt)
        {
            // For example, when the first pattern gains a rotation, find gives null and a pattern
            // has one, so a combined property is created and refreshed. When the last one is
            // removed, find gives the property, the change is Removed and no pattern has it, so
            // the property is dropped. An Updated change just refreshes the property it finds. If
            // nothing is found and no pattern has it, nothing happens.
            var property = find();
            if (property == null && anyPatternHasIt())
            {
                property = create();
                PatternProperties.Add(property);
            }
            else if (property != null && changedType == PropertyChangedType.Removed && !anyPatternHasIt())
            {
                PatternProperties.Remove(property);
                // Returning here skips the refresh of a property that is no longer shown.
                return;
            }

            switch (property)
            {
                case MaterialPatternsRotationProperty rotation:
                    rotation.RaisePropertiesChanged();
                    break;
                case MaterialPatternsInitialRotation initialRotation:
                    initialRotation.RaisePropertiesChanged();
                    break;
                case MaterialPatternsTextReplacement textReplacement:
                    textReplacement.RaisePropertiesChanged();
                    break;
            }
        }

        /// <summary>
        /// Builds the combined properties again from the patterns the material holds now.
        /// </summary>
        private void RebuildPatternProperties()
        {
            // Rebuilt in a fixed order: rotation, then initial rotation, then one text replacement
            // per group id, in the order each group first appears.
            PatternProperties.Clear();
            if (GetPatternProperties<PatternRotationProperty>().Any())
                PatternProperties.Add(new MaterialPatternsRotationProperty(this));
            if (GetPatternProperties<PatternInitialRotation>().Any())
                PatternProperties.Add(new MaterialPatternsInitialRotation(this));
            foreach (var groupId in GetPatternProperties<TextReplacementProperty>().Select(p => p.GroupId).Distinct())
                PatternProperties.Add(new MaterialPatternsTextReplacement(this, groupId));
        }

        #endregion

        #region IPropertyParent

        public ColumnConfiguration GetColumnConfiguration()
        {
            return _parent.GetColumnConfiguration();
        }

        public void OnChangesMade()
        {
            _parent.OnChangesMade();
        }

        public void OnPropertyChanged(Property property, PropertyChangedType changedType)
        {
            // The material id has no combined property to refresh.
        }

        #endregion

        public object GetService(Type serviceType)
        {
            // No services are offered; every request gets null.
            return null;
        }
    }
}
