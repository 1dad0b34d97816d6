/*
 * Wraps one pattern of a product file as a bindable view model that holds its editable properties
 * (a rotation constraint, an initial copy rotation and any number of text replacements) and
 * converts them to and from an immutable WorkflowPattern. It is built either from a live Pattern
 * or from a stored WorkflowPattern, whose properties are rebuilt with this object as their parent.
 * Each add or remove updates the Properties collection, raises the matching Has* notifications,
 * marks the owning file as changed and forwards a PropertyChangedType to the file's parent.
 * Display state combines selection with a show/hide toggle that decides whether the property list
 * or only its count is shown.
 */
namespace Workflow.ProductCreate
{
    using GalaSoft.MvvmLight.CommandWpf;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Reflection;
    using System.Windows;
    using Quaneren.Core;
    using Quaneren.Presentation.Core.Controls;
    using Data.Product;
    using Data.Product.Properties;
    using Interfaces;
    using Properties;
    using Utilities;
    using Common = Quaneren.Presentation.Core.MarkupExtensions.BindImageExtension;
    using Resources = global::Workflow.Properties.Resources;

    [Obfuscation(Exclude = true)]
    public class MaterialPattern : ObservableObject, IMaterialPattern, IPropertyParent, IServiceProvider
    {
        /// <summary>
        /// Owning product file: supplies paths, change tracking and file-level properties, and
        /// through GetParent receives the per-kind add/remove notifications.
        /// </summary>
        private readonly IProductFile _parent;
        private readonly string _name;
        private bool _isSelected;
        private RelayCommand _togglePropertiesCommand;
        private RelayCommand _addRotationConstraintPropertyCommand;
        private RelayCommand _addInitialCopyRotationPropertyCommand;
        private RelayCommand _addTextReplacementPropertyCommand;
        /// <summary>
        /// Starts true, so a newly selected pattern shows its properties expanded.
        /// </summary>
        private bool _showProperties = true;

        public ObservableCollection<Properties.Property> Properties { get; } = new ObservableCollection<Properties.Property>();

        public MaterialPattern(IProductFile parent, Pattern pattern)
        {
            _parent = parent;
            Pattern = pattern;
            _name = pattern.Name;
            PatternId = pattern.PersistentId;
            // This constructor always has a Pattern, so the image configuration is always created
            // here.
            PatternImageConfiguration = new UniformPatternImageConfiguration(parent, Pattern);
        }

        public MaterialPattern(IProductFile parent, WorkflowPattern immutable)
        {
            _parent = parent;
            Pattern = immutable.Pattern;
            PatternId = immutable.PatternId;
            
            foreach (var property in immutable.Properties)
            {
                // Each stored property is rebuilt with this object as its parent, so later edits
                // report back through OnChangesMade and OnPropertyChanged.
                Properties.Add(property.GetPatternProperty(this));
            }

            // When the live pattern was renamed since it was stored, the live name wins and the
            // file is flagged as changed so the new name gets saved; a missing pattern keeps the
            // stored name.
            if (Pattern != null && Pattern.Name != immutable.Name)
            {
                _name = Pattern.Name;
                _parent.OnChangesMade();
            }
            else
            {
                _name = immutable.Name;
            }

            if (Pattern != null)
            {
                // With no pattern, PatternImageConfiguration stays null, so bindings to it must
                // cope with null.
                PatternImageConfiguration= new UniformPatternImageConfiguration(parent, Pattern);
            }
        }

        public Pattern Pattern { get; }
        public Guid PatternId { get; }
        /// <summary>
        /// A null, empty or whitespace-only name such as "   " is shown as the NoNameLabel
        /// resource.
        /// </summary>
        public string Name => string.IsNullOrWhiteSpace(_name) ? Resources.NoNameLabel : _name;
        public bool IsMissingPattern => Pattern == null;
        public string Path => _parent.GetFullPath();
        public string RelativePath => _parent.GetRelativePath();
        public string FileName => _parent.GetFileName();

        public IEnumerable<Properties.Property> CombinedProperties
        {
            get
            {
                // File-level properties come first, then this pattern's own; a new list is built
                // on every read, so later changes are not reflected in an earlier result.
                var combined = new List<Properties.Property>(_parent.GetProperties());
                combined.AddRange(Properties);
                return combined;
            }
        }

        public bool HasEditableProperties => Properties.Any();
        public bool HasInitialRotation => Properties.Any(p => p is PatternInitialRotation);
        public bool HasRotationConstraint => Properties.Any(p => p is PatternRotationProperty);
        public bool HasTextReplacement => Properties.Any(p => p is TextReplacementProperty);

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                // Set raises IsSelected only when the value changes, but the two derived
                // visibility flags are raised on every assignment because both depend on
                // selection.
                Set(() => IsSelected, ref _isSelected, value);
                RaisePropertyChanged(() => ShowProperties);
                RaisePropertyChanged(() => ShowPropertiesCount);
            }
        }

        public RelayCommand TogglePropertiesCommand
        {
            // Created lazily once and cached, so every binding sees the same command instance.
            get { return _togglePropertiesCommand ?? (_togglePropertiesCommand = new RelayCommand(ToggleProperties)); }
        }

        private void ToggleProperties()
        {
            _showProperties = !_showProperties;
            RaiseProperties();
        }

        private void RaiseProperties()
        {
            RaisePropertyChanged(() => ShowProperties);
            RaisePropertyChanged(() => ShowPropertiesCount);
            RaisePropertyChanged(() => TogglePropertiesIcon);
            RaisePropertyChanged(() => TogglePropertiesToolTIp);
        }

        /// <summary>
        /// Unselected shows nothing; selected and expanded shows the list; selected and collapsed
        /// shows only the count (the next property).
        /// </summary>
        public bool ShowProperties => _isSelected && _showProperties;

        public bool ShowPropertiesCount => _isSelected && !_showProperties;

        public object TogglePropertiesIcon => Common.Get(_showProperties ? "CollapseAll" : "ExpandAll", 16, 16, this);
        
        public string TogglePropertiesToolTIp => _showProperties ? Resources.ToolTipHideProperties : Resources.ToolTipShowProperties;

        public UniformPatternImageConfiguration PatternImageConfiguration { get; }

        public WorkflowPattern GetImmutable()
        {
            var properties = new List<WorkflowProperty>();

            // Properties whose IncludeInImmutable is false are left out of the saved result.
            var propertyList = Properties.Where(p => p.IncludeInImmutable);

            foreach (var property in propertyList)
            {
                properties.Add(property.ToImmutable());
            }
            
            // Pattern is null here when the pattern is missing; SourceFile records the file's
            // relative path.
            return new WorkflowPattern(Pattern, properties){ SourceFile = _parent.GetRelativePath() };
        }

        public RelayCommand AddRotationConstraintPropertyCommand
        {
            get { return _addRotationConstraintPropertyCommand ?? (_addRotationConstraintPropertyCommand = new RelayCommand(AddRotationConstraintProperty, CanAddRotationConstraintProperty)); }
        }

        public void AddRotationConstraintProperty()
        {
            // Starts the new constraint from empty and "None" defaults.
            AddRotationConstraintProperty(new WorkflowPatternRotationProperty("", "None", true));
        }

        public void AddRotationConstraintProperty(WorkflowPatternRotationProperty initialProperty)
        {
            // Repeated here because this overload is public and can be called without the command,
            // which keeps at most one rotation constraint per pattern.
            if(!CanAddRotationConstraintProperty())
                return;

            var property = new PatternRotationProperty(initialProperty, this);

            Properties.Add(property);

            RaisePropertyChanged(() => HasEditableProperties);
            RaisePropertyChanged(() => HasRotationConstraint);
                
            _parent.OnChangesMade();
            // The workflow-level handler is told after the file is flagged, so it sees the
            // property already in the collection.
            _parent.GetParent().OnRotationalPatternPropertyChanged(PropertyChangedType.Added);
                
            // Expands the list if it was collapsed, so the user sees the property just added.
            if (!_showProperties)
            {
                _showProperties = true;
                RaiseProperties();
            }
        }
        
        private bool CanAddRotationConstraintProperty()
        {
            return !HasRotationConstraint;
        }

        public RelayCommand AddInitialCopyRotationPropertyCommand
        {
            // Its CanExecute limits each pattern to one initial copy rotation.
            get { return _addInitialCopyRotationPropertyCommand ?? (_addInitialCopyRotationPropertyCommand = new RelayCommand(AddInitialCopyRotationProperty, CanAddInitialCopyRotationProperty)); }
        }

        public void AddInitialCopyRotationProperty()
        {
            AddInitialCopyRotationProperty(new WorkflowPatternInitialRotation(0, "", true));
        }

        public void AddInitialCopyRotationProperty(WorkflowPatternInitialRotation initialProperty)
        {
            if (!CanAddInitialCopyRotationProperty())
                return;

            var property = new PatternInitialRotation(initialProperty, this);

            Properties.Add(property);

            RaisePropertyChanged(() => HasEditableProperties);
            RaisePropertyChanged(() => HasInitialRotation);

            _parent.OnChangesMade();
            _parent.GetParent().OnInitialPatternRotationPropertyChanged(PropertyChangedType.Added);

            if (!_showProperties)
            {
                _showProperties = true;
                RaiseProperties();
            }
        }

        private bool CanAddInitialCopyRotationProperty()
        {
            return !HasInitialRotation;
        }

        public RelayCommand AddTextReplacementPropertyCommand
        {
            // No CanExecute predicate, so any number of text replacements can be added.
            get { return _addTextReplacementPropertyCommand ?? (_addTextReplacementPropertyCommand = new RelayCommand(AddTextReplacementProperty)); }
        }

        public void AddTextReplacementProperty()
        {
            // A fresh group id per call; the overload taking a groupId lets several patterns share
            // one replacement group.
            AddTextReplacementProperty(Guid.NewGuid());
        }

        public void AddTextReplacementProperty(Guid groupId)
        {
            var initialProperty = new WorkflowTextReplacementProperty("", "", true, "");
            // The group id is set on the property so RemoveProperty and OnPropertyChanged can
            // report the same group later.
            var property = new TextReplacementProperty(initialProperty, this){GroupId = groupId};
            
            Properties.Add(property);

            RaisePropertyChanged(() => HasEditableProperties);
            RaisePropertyChanged(() => HasTextReplacement);

            _parent.OnChangesMade();
            _parent.GetParent().OnTextReplacementPropertyChanged(PropertyChangedType.Added, groupId);

            if (!_showProperties)
            {
                _showProperties = true;
                RaiseProperties();
            }
        }

        public void RemoveProperty(Properties.Property property)
        {
            // Removing a property not in this pattern (or removing twice) does nothing and raises
            // no notifications.
            if (!Properties.Contains(property))
                return;

            Properties.Remove(property);

            RaisePropertyChanged(() => HasEditableProperties);

            _parent.OnChangesMade();

            switch (property)
            {
                case PatternRotationProperty _:
                    RaisePropertyChanged(() => HasRotationConstraint);

                    // Re-queries CanExecute so the add command becomes enabled again now that the
                    // single slot is free; text replacements need no such call.
                    AddRotationConstraintPropertyCommand.RaiseCanExecuteChanged();

                    _parent.GetParent().OnRotationalPatternPropertyChanged(PropertyChangedType.Removed);

                    break;
                case PatternInitialRotation _:
                    RaisePropertyChanged(() => HasInitialRotation);

                    AddInitialCopyRotationPropertyCommand.RaiseCanExecuteChanged();
                    
                    _parent.GetParent().OnInitialPatternRotationPropertyChanged(PropertyChangedType.Removed);
                    break;
                case TextReplacementProperty textReplacementProperty:
                    RaisePropertyChanged(() => HasTextReplacement);
                    // Passes the removed property's own group id so the parent can update that
                    // group.
                    _parent.GetParent().OnTextReplacementPropertyChanged(PropertyChangedType.Removed, textReplacementProperty.GroupId);
                    break;
            }
        }

        public void RemoveRotationalConstraint()
        {
            if (!HasRotationConstraint)
                return;

            // The Has check above guarantees a match, so First does not throw.
            var property = Properties.First(p => p is PatternRotationProperty);

            RemoveProperty(property);
        }

        public void RemoveInitialPatternRotation()
        {
            if (!HasInitialRotation)
                return;

            var property = Properties.First(p => p is PatternInitialRotation);

            RemoveProperty(property);
        }

        public Data.Configuration.ColumnConfiguration GetColumnConfiguration()
        {
            // Column configuration lives at the workflow level and is fetched through the file's
            // parent on each call.
            return _parent.GetParent().GetColumnConfiguration();
        }

        public void UpdateColumnConfigurationForAllProperties()
        {
            // Lets each property re-read the column configuration after it changed.
            foreach (var property in Properties)
            {
                property.ColumnConfigurationChanged();
            }
        }

        public void OnChangesMade()
        {
            // Properties call this to mark the owning file as changed.
            _parent.OnChangesMade();
        }

        /// <summary>
        /// Called by properties when they change; routes by concrete type to the matching
        /// workflow-level handler, and ignores any other property type.
        /// </summary>
        public void OnPropertyChanged(Properties.Property property, PropertyChangedType changedType)
        {
            switch (property)
            {
                case PatternRotationProperty _:
                    _parent.GetParent().OnRotationalPatternPropertyChanged(changedType);
                    break;
                case PatternInitialRotation _:
                    _parent.GetParent().OnInitialPatternRotationPropertyChanged(changedType);
                    break;
                case TextReplacementProperty textReplacementProperty:
                    _parent.GetParent().OnTextReplacementPropertyChanged(changedType, textReplacementProperty.GroupId);
                    break;
            }
        }

        public object GetService(Type serviceType)
        {
            return null;
        }
    }
}
