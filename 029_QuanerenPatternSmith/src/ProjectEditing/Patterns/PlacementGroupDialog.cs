/*
 * Dialog view-model for editing a list of groups, each with a name, a projection label and a
 * colour inherited from ColorOptions. The constructor copies the document's groups, or one new
 * default group when there are none, and records per group id whether it counts as changed. Edits
 * to Name, ProjectionLabel or the colour replace the selected group with a modified copy through
 * ModifySelectedGroup, and adding or removing groups also marks ids changed. The static ShowDialog
 * shows the window and, on OK, returns paired old and new lists of only the changed groups, with
 * null on one side for additions and removals.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Quaneren.Core;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Actions;
using Quaneren.Presentation.Core.Controls;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.PatternSmith.Composition;
using Quaneren.PatternSmith.Properties;
using GalaSoft.MvvmLight.CommandWpf;

namespace Quaneren.PatternSmith.ProjectEditing.Patterns
{
    public class PlacementGroupDialog : ColorOptions
    {
        /// <summary>
        /// Supplies the hosting window that owns the removal confirmation box.
        /// </summary>
        public RequestWindowReferenceProxy RequestWindowReferenceProxy { get; } = new RequestWindowReferenceProxy ( );

        /// <summary>
        /// Maps each group id to whether it was added, edited or removed in this dialog; entries
        /// are never deleted, so removed groups stay marked true for ShowDialog.
        /// </summary>
        private readonly Dictionary<Guid, bool> _changedMap = new Dictionary<Guid, bool>();
        
        public PlacementGroupDialog ( ProjectDocument document )
        {
            var isEmpty = !document.PatternGroups.Any ( );
            // The fresh default group is marked changed by the loop below, so ShowDialog reports
            // it as an addition.
            Groups = isEmpty 
                ? new ObservableCollection<Group> ( new[] { new GroupSettings ( ).MakeNewGroup ( ) } ) 
                : new ObservableCollection<Group> ( document.PatternGroups );
            // Negative stored indexes become 0; e.g. -1 selects the first group.
            SelectedGroupIndex = Math.Max ( 0, document.SelectedPatternsPlacementGroupIndex );
            foreach ( var group in Groups )
            {
                _changedMap.Add ( group.Id, isEmpty );
            }
        }

        public ObservableCollection<Group> Groups { get; }

        private int _selectedGroupIndex;

        public int SelectedGroupIndex
        {
            get { return _selectedGroupIndex; }
            set
            {
                Set ( () => SelectedGroupIndex, ref _selectedGroupIndex, value );

                // A negative index loads nothing, leaving Name, label and colour unchanged.
                if ( _selectedGroupIndex < 0 ) return;
                // Fields are written with Set instead of the property setters, so loading a
                // group's values does not call ModifySelectedGroup or mark it changed.
                Set ( ( ) => Name, ref _name, SelectedGroup.Name );
                Set ( ( ) => ProjectionLabel, ref _projectionLabel, SelectedGroup.ProjectionLabel );
                Set ( ( ) => SelectedColor, ref _selectedColor, SelectedGroup.Color );
                RaiseColorProperties ( );
            }
        }
        private Group SelectedGroup => Groups[_selectedGroupIndex];

        private string _name;
        public string Name
        {
            get { return _name; }
            set
            {
                // Ordinal comparison returns early, so writing back identical text does not mark
                // the group changed.
                if ( _name != null && _name.Equals ( value, StringComparison.Ordinal ) )
                {
                    return;
                }

                Set ( ( ) => Name, ref _name, value );
                ModifySelectedGroup ( SelectedGroup.With ( _name ) );
            }
        }

        private string _projectionLabel;
        public string ProjectionLabel
        {
            get { return _projectionLabel; }
            set
            {
                if ( _projectionLabel != null && _projectionLabel.Equals ( value, StringComparison.Ordinal ) )
                {
                    return;
                }

                Set ( ( ) => ProjectionLabel, ref _projectionLabel, value );
                ModifySelectedGroup ( SelectedGroup.With ( projectionLabel: _projectionLabel ) );
            }
        }

        protected override void OnSelectedColorChanged ( )
        {
            ModifySelectedGroup ( SelectedGroup.With ( color: SelectedColor ) );
        }

        private void ModifySelectedGroup ( Group newGroup )
        {
            // ShowDialog pairs old and new groups by Id, so a replacement is reported against its
            // original only if it carries the same Id.
            _changedMap[SelectedGroup.Id] = true;
            // The index is saved and reassigned after the replacement, keeping the same position
            // selected and reloading the fields from the new group.
            var selectedIndex = _selectedGroupIndex;
            Groups[_selectedGroupIndex] = newGroup;
            SelectedGroupIndex = selectedIndex;
        }

        private RelayCommand _addGroupCommand;
        public RelayCommand AddGroupCommand => _addGroupCommand ?? (_addGroupCommand = new RelayCommand ( AddGroup ));

        private void AddGroup ( )
        {
            var group = GroupSettings.GetNextGroupSettings ( Groups.Count ).MakeNewGroup ( );
            Groups.Add ( group );
            _changedMap[group.Id] = true;
            // The new group is selected at once, so later edits apply to it.
            SelectedGroupIndex = Groups.Count - 1;
        }

        private RelayCommand _removeGroupCommand;
        public RelayCommand RemoveGroupCommand => _removeGroupCommand ?? (_removeGroupCommand = new RelayCommand ( RemoveGroup ));

        private void RemoveGroup ( )
        {
            if ( UniformMessageBox.ShowConfirmation ( RequestWindowReferenceProxy.GetWindowReference ( false ), 
                Resources.PlacementGroupRemovalConfirmation, MessageBoxButton.YesNo ) != MessageBoxResult.Yes )
            {
                return;
            }

            // Marked before removal; ShowDialog then lists it as old with a null partner, since
            // FirstOrDefault finds no match.
            _changedMap[SelectedGroup.Id] = true;
            Groups.RemoveAt ( _selectedGroupIndex );

            if ( Groups.Any ( ) )
            {
                // Selection goes back to the first group, not to a neighbour of the removed one.
                SelectedGroupIndex = 0;
                return;
            }

            OnCloseRequested ( ); // Cannot have an empty group collection, close the dialog
        }

        public static bool ShowDialog ( ProjectDocument document, out ReadOnlyCollection<Group> oldGroups, out ReadOnlyCollection<Group> newGroups )
        {
            var context = new PlacementGroupDialog ( document );
            var dialog = new PlacementGroupWindow
            {
                DataContext = context,
                Owner = ApplicationContainer.MainWindow
            };

            // Any result other than true returns false with both lists null.
            if ( dialog.ShowDialog ( ) != true )
            {
                oldGroups = null;
                newGroups = null;
                return false;
            }

            var oldGroupsTemp = new List<Group> ( );
            var newGroupsTemp = new List<Group> ( );

            // Loop through each existing group and add it to the list of old & new groups
            foreach ( var patternGroup in document.PatternGroups.Where(g => context._changedMap[g.Id]) )
            {
                oldGroupsTemp.Add ( patternGroup );
                newGroupsTemp.Add ( context.Groups.FirstOrDefault ( g => g.Id == patternGroup.Id ) );
            }

            // Any groups that do not exist in this list are added
            foreach ( var group in context.Groups.Where ( g => context._changedMap[g.Id] ) )
            {
                if ( newGroupsTemp.Contains ( group ) )
                {
                    continue;
                }

                oldGroupsTemp.Add ( null );
                newGroupsTemp.Add ( group );
            }

            oldGroups = oldGroupsTemp.AsReadOnly ( );
            newGroups = newGroupsTemp.AsReadOnly ( );
            return true;
        }

        public event EventHandler CloseRequested;

        private void OnCloseRequested ( )
        {
            // Sends true in CloseWindowEventArgs; how the window closes is left to the subscriber.
            CloseRequested?.Invoke ( this, new CloseWindowEventArgs ( true ) );
        }
    }
}
