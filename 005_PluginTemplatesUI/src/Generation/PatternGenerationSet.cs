/*
 * Holds the editable options for one generated set of a template: its name, a reorderable list of
 * variable items, whether to create a label and a placement group, and how that group is named. A
 * new set takes its defaults from the shared TemplatesSettings, and the copy constructor takes
 * them from an existing set. After that, each label or group flag setter raises change
 * notification and then writes the new value back into the same settings object, so a set created
 * later from a template starts with the latest choices. CanEditGroupName is derived from two
 * flags, and both of their setters re-raise it.
 */
using Quaneren.Core;
using Plugin.Templates.UI.Settings;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using Templates.Engine;

namespace Plugin.Templates.UI.Generation
{
    public class PatternGenerationSet : ObservableObject
    {
        private readonly TemplatesSettings _settings;
        private bool _createLabel;
        private bool _addVariablesToLabel;
        private bool _createGroup;
        private bool _useSetNameAsGroupName;
        private string _groupName;

        /// <summary>
        /// Seeds the options from settings; the group name stays null unless UseSetNameAsGroup is
        /// on, in which case it is the given name.
        /// </summary>
        public PatternGenerationSet(Template template, TemplatesSettings settings, string name)
        {
            _settings = settings;
            Name = name;
            Variables = new ReorderableObservableCollection<EditableVariableItem>(template.BasicData.Select(v => new EditableVariableItem(v, settings)));
            _createLabel = settings.CreateSetLabel;
            // Goes through the property setter, so the same value is also written back into
            // settings.
            AddVariablesToLabel = settings.AddVariablesToSetLabel;
            _createGroup = settings.CreatePlacementGroup;
            _useSetNameAsGroupName = settings.UseSetNameAsGroup;
            if (_useSetNameAsGroupName)
            {
                _groupName = name;
            }
        }

        /// <summary>
        /// Copies the options of another set and shares its settings object; with set-name grouping
        /// on, the group follows the new name, so copying set A as B gives group B.
        /// </summary>
        public PatternGenerationSet(PatternGenerationSet set, string name)
        {
            _settings = set._settings;
            Name = name;
            _createLabel = set.CreateLabel;
            AddVariablesToLabel = set.AddVariablesToLabel;
            Variables = new ReorderableObservableCollection<EditableVariableItem>(set.Variables.Select(v => new EditableVariableItem(v)));
            _createGroup = set.CreateGroup;
            _useSetNameAsGroupName = set.UseSetNameAsGroupName;
            _groupName = _useSetNameAsGroupName ? name : set.GroupName;
        }

        public string Name { get; set; }

        /// <summary>
        /// Stores the value first and then mirrors the stored field into the shared settings.
        /// </summary>
        public bool CreateLabel
        {
            get => _createLabel;
            set
            {
                Set(() => CreateLabel, ref _createLabel, value);
                _settings.CreateSetLabel = _createLabel;
            }
        }

        public bool AddVariablesToLabel
        {
            get => _addVariablesToLabel;
            set
            {
                Set(() => AddVariablesToLabel, ref _addVariablesToLabel, value);
                _settings.AddVariablesToSetLabel = _addVariablesToLabel;
            }
        }

        public ReorderableObservableCollection<EditableVariableItem> Variables { get; }

        public bool CreateGroup
        {
            get => _createGroup;
            set
            {
                Set(() => CreateGroup, ref _createGroup, value);
                // CanEditGroupName depends on this flag, so bindings to it are notified as well.
                RaisePropertyChanged(() => CanEditGroupName);
                _settings.CreatePlacementGroup = _createGroup;
            }
        }

        public bool UseSetNameAsGroupName
        {
            get => _useSetNameAsGroupName;
            set
            {
                Set(() => UseSetNameAsGroupName, ref _useSetNameAsGroupName, value);
                // GroupName is reset to Name on every assignment, whether true or false, before
                // the editability notice.
                GroupName = Name;
                RaisePropertyChanged(() => CanEditGroupName);
                _settings.UseSetNameAsGroup = _useSetNameAsGroupName;
            }
        }

        /// <summary>
        /// True only while a group is created and its name is not taken from the set.
        /// </summary>
        public bool CanEditGroupName => _createGroup && !_useSetNameAsGroupName;

        public string GroupName
        {
            get => _groupName;
            // Not written to settings, unlike the flags above.
            set => Set(() => GroupName, ref _groupName, value);
        }
    }
}
