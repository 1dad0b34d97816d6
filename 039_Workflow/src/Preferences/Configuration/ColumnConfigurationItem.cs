/*
 * View-model for one saved column configuration in a list. It takes the name and column items from
 * an immutable configuration and offers two commands: edit, on a double-click, and remove, after
 * the user confirms. Both actions are handed back to the parent that owns the list. ToImmutable
 * builds an immutable configuration from the current name and items, always passing false as the
 * flag.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using Quaneren.Core;
using Quaneren.Presentation.Core;
using GalaSoft.MvvmLight.CommandWpf;
using Workflow.Composition;
using Workflow.Data.Configuration;
using Workflow.Preferences.Configuration.Interfaces;
using Workflow.Properties;

namespace Workflow.Preferences.Configuration
{
    using Resources = global::Workflow.Properties.Resources;

    public class ColumnConfigurationItem : ObservableObject
    {
        private readonly IColumnConfigurationParent _parent;
        private readonly List<ColumnItem> _columnItems;
        private string _name;
        private RelayCommand<MouseButtonEventArgs> _editColumnConfigurationCommand;
        private RelayCommand _removeCommand;

        public ColumnConfigurationItem(IColumnConfigurationParent parent, Data.Configuration.ColumnConfiguration columnConfiguration)
        {
            _parent = parent;
            Name = columnConfiguration.Name;
            // The items go into a new list, so this object does not share its list with the source
            // configuration.
            _columnItems = new List<ColumnItem>(columnConfiguration.ColumnItems);
        }

        public IEnumerable<ColumnItem> ColumnItems => _columnItems;

        public string Name
        {
            get => _name;

            set => Set(() => Name, ref _name, value);
        }

        public RelayCommand<MouseButtonEventArgs> EditColumnConfigurationCommand
            => _editColumnConfigurationCommand ?? (_editColumnConfigurationCommand =
                   new RelayCommand<MouseButtonEventArgs>(EditColumnConfiguration,
                       false));

        private void EditColumnConfiguration(MouseButtonEventArgs e)
        {
            // A null argument counts as a request to edit, so the command can also run without a
            // mouse event. A single click (ClickCount 1) is ignored, and only a double-click or
            // more opens the editor.
            if (e != null && e.ClickCount < 2)
            {
                return;
            }

            _parent.EditColumnConfiguration(this);
        }

        public RelayCommand RemoveCommand
            => _removeCommand ?? (_removeCommand = new RelayCommand(Remove, false));

        private void Remove()
        {
            // The configuration is deleted only when the user answers Yes; No or closing the box
            // leaves it in place.
            if (UniformMessageBox.ShowConfirmation(ApplicationContainer.MainWindow,
                    Resources.RemoveColumnConfigConfirmation,
                    MessageBoxButton.YesNo, null) != MessageBoxResult.Yes)
            {
                return;
            }

            _parent.DeleteColumnConfiguration(this);
        }

        public Data.Configuration.ColumnConfiguration ToImmutable() => new Data.Configuration.ColumnConfiguration(Name, false, ColumnItems);
    }
}
