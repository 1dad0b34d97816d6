/*
 * Represents one header column of an editable column configuration, together with its assigned
 * column type. Decisions that involve the whole list are handed to the IColumnList owner passed in
 * at construction. Changing the type enforces the rules that span other columns: only one
 * product-id column, no two items with the same name and type, and an optional confirmed duplicate
 * instead of a replacement. Removal is two-step: RemoveCommand only raises IsRemoving, and the
 * accept or cancel command then either deletes the item through the owner or clears the flag.
 */
using Quaneren.Core;
using Microsoft.Win32;
using System.Reflection;
using Workflow.Data.Configuration;
using Workflow.Data.FileSource;
using Quaneren.Core.IO;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Controls;
using Workflow.Preferences.ColumnConfiguration.Interfaces;
using Unity;
using Workflow.Composition;

namespace Workflow.Preferences.ColumnConfiguration
{
    using GalaSoft.MvvmLight.CommandWpf;
    using System.Windows;

    [Obfuscation(Exclude = true)]
    public class ColumnItem : ObservableObject, IContextWithBindImage
    {
        /// <summary>
        /// Owner list that the type setter and the removal commands query and update; it is
        /// dereferenced without a null check, so a parent is required.
        /// </summary>
        private readonly IColumnList _parent;

        public ColumnItem(IColumnList parent, string columnName, ColumnConfigType columnConfigType)
        {
            _parent = parent;
            // This goes through the ColumnType setter while the backing field is still null, so
            // the unchecked assignment branch runs and no dialog can appear during construction.
            this.ColumnName = columnName;
            this.ColumnType = columnConfigType;

        }

        public string ColumnName { get; private set; }

        private ColumnConfigType _columnType;
        public ColumnConfigType ColumnType
        {
            get { return _columnType; }
            set
            {
                if (_columnType != value)
                {
                    // Once the item has a type, a second product-id column is refused: the owner
                    // is asked to restore its selection to the current type, the field stays
                    // unchanged and no change notification is raised.
                    if(_columnType != null && value.ColumnType == Data.Configuration.ColumnType.ProductIdColumn && _parent.HasProductIdColumn())
                    {
                        UniformMessageBox.ShowWarning(ApplicationContainer.MainWindow, Properties.Resources.OnlyOneProductIdColumn);

                        _parent.SelectColumnType(_columnType);

                        return;
                    }

                    // The first assignment, and any change to or from NotAssigned, replaces the
                    // type without further checks.
                    if(_columnType == null || _columnType.ColumnType == Data.Configuration.ColumnType.NotAssigned || value.ColumnType == Data.Configuration.ColumnType.NotAssigned)
                    {
                        _columnType = value;
                    } else
                    {
                        // When switching between two assigned types and another item already pairs
                        // this name with the new type, that item is selected instead of creating
                        // an identical pair.
                        var existingColumn = _parent.GetColumn(this.ColumnName, value);
                        if(existingColumn != null)
                        {
                            _parent.SelectColumn(existingColumn);
                            return;
                        }

                        // When the confirmation is turned off, the stored preference decides. When
                        // it is shown, the answer becomes the new preference, and ticking the
                        // remember option suppresses the question next time.
                        var isConfirmed = AppSettings.Default.AddAdditionalColumnTypeWhenSwitching;
                        if(AppSettings.Default.ShowAdditionalColumnTypeConfirmation)
                        {
                            var result = UniformMessageBox.ShowConfirmation(ApplicationContainer.MainWindow, Properties.Resources.AdditionalConfigurationTypeConfirmation, out var rememberChoice);
                            isConfirmed = result == MessageBoxResult.Yes;

                            // Save user preferences
                            AppSettings.Default.AddAdditionalColumnTypeWhenSwitching = isConfirmed;
                            AppSettings.Default.ShowAdditionalColumnTypeConfirmation = !rememberChoice;
                        }

                        if(isConfirmed)
                        {
                            // If confirmed, this item keeps its type and the owner inserts a copy
                            // with the new type, so one header can map to several types.
                            _parent.AddDuplicateColumnWithAdditionalType(this, value);
                            return;
                        }

                        // If declined, the existing type is replaced in place.
                        _columnType = value;
                    }   
                    // ImageName is derived from the type, so both notifications are raised
                    // together.
                    RaisePropertyChanged(() => this.ColumnType);
                    RaisePropertyChanged(() => this.ImageName);
                }
                
            }
        }

        private bool _isRemoving;
        /// <summary>
        /// Set only by the remove and cancel commands; while it is true, nothing is deleted until
        /// the accept command runs.
        /// </summary>
        public bool IsRemoving
        {
            get { return _isRemoving; }
            set { Set(() => IsRemoving, ref _isRemoving, value); }
        }

        private RelayCommand _removeCommand;
        public RelayCommand RemoveCommand
        {
            get
            {
                return _removeCommand
                    ?? (_removeCommand = new RelayCommand(StartRemove));
            }
        }

        private void StartRemove()
        {
            this.IsRemoving = true;
        }


        private RelayCommand _acceptRemovalCommand;
        public RelayCommand AcceptRemovalCommand
        {
            get
            {
                return _acceptRemovalCommand
                    ?? (_acceptRemovalCommand = new RelayCommand(RemoveFinish));
            }
        }

        /// <summary>
        /// Removal goes through the owner, which also refreshes its validity properties.
        /// </summary>
        private void RemoveFinish()
        {
            _parent.DeleteColumn(this);
        }


        private RelayCommand _cancelRemovalCommand;
        public RelayCommand CancelRemovalCommand
        {
            get
            {
                return _cancelRemovalCommand
                    ?? (_cancelRemovalCommand = new RelayCommand(RemoveCancel));
            }
        }

        private void RemoveCancel()
        {
            this.IsRemoving = false;
        }





        /// <summary>
        /// Returns an empty string when no type is set; in the same case, width and height below
        /// fall back to 32.
        /// </summary>
        public string ImageName
        {
            get { return this.ColumnType?.ImageName ?? ""; }
        }

        public int ImageWidth
        {
            get { return this.ColumnType?.ImageWidth ?? 32 ; }
        }

        public int ImageHeight
        {
            get { return this.ColumnType?.ImageHeight ?? 32; }
        }
    }
}
