/*
 * Drives a modal review of library-versus-workspace template pairs, one pair at a time. The
 * constructor builds the comparison for the first pair. Replace adds the current pair's library
 * template to Result while Skip does not; either one advances to the next pair, or, with
 * IsAutoContinue set, handles the current and all remaining pairs at once. Once the index passes
 * the last pair, Result is marked not canceled and CloseRequested asks the window to close, after
 * which ShowDialog returns Result. If the window closes any other way, IsCanceled keeps its
 * default of true, though Templates may already hold earlier replacements.
 */
using Quaneren.Core;
using Quaneren.Presentation.Core.Actions;
using Quaneren.Presentation.Core.Controls;
using GalaSoft.MvvmLight.CommandWpf;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Data;

namespace Quaneren.MaterialLibrary.Editor.Replacement
{
    [Obfuscation(Exclude = true)]
    public class WorkspaceMaterialComparisonDialog : ObservableObject
    {
        // class to store the dialog result
        public WorkspaceMaterialComparisonResult Result { get; } = new WorkspaceMaterialComparisonResult();

        /// <summary>
        /// The list must contain at least one item, because the first comparison is built
        /// immediately from index 0. It is wrapped read-only rather than copied, so later changes
        /// to the caller's list show through.
        /// </summary>
        public WorkspaceMaterialComparisonDialog(System.Collections.Generic.List<WorkspaceMaterialComparisonItem> items)
        {
            var itemsReadonly = items?.AsReadOnly();
            if (itemsReadonly is null) throw new ArgumentNullException(nameof(items));
            ComparisonItems = itemsReadonly;
            BuildPropertyComparisonCollection();
        }

        public static WorkspaceMaterialComparisonResult ShowDialog(System.Collections.Generic.List<WorkspaceMaterialComparisonItem> items)
        {
            WorkspaceMaterialComparisonDialog dialogVM = new WorkspaceMaterialComparisonDialog(items);
            WorkspaceMaterialComparisonWindow dialog = new WorkspaceMaterialComparisonWindow()
            {
                DataContext = dialogVM,
                Owner = Application.Current.MainWindow,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };
            dialog.ShowDialog(); // vm will set the result object
            return dialogVM.Result;
        }

        public ReadOnlyCollection<WorkspaceMaterialComparisonItem> ComparisonItems { get; }

        /// <summary>
        /// Index of the pair on display; it only moves forward and reaches ComparisonItems.Count
        /// once every pair is handled.
        /// </summary>
        private int _comparisonItemIndex;

        public PropertyComparisonCollection PropertyComparisonCollection { get; private set; }
        private ICollectionView _propertyComparisonCollectionView;
        public ICollectionView PropertyComparisonCollectionView
        {
            get
            {
                if (!(_propertyComparisonCollectionView is null)) return _propertyComparisonCollectionView;
                // BuildPropertyComparisonCollection clears the cached view whenever a new
                // collection is built, so this line creates a view over the current pair's rows.
                _propertyComparisonCollectionView = CollectionViewSource.GetDefaultView(PropertyComparisonCollection);
                // The lambda reads the field each time it runs, so Refresh picks up a new toggle
                // value without rebuilding the view; when hiding, only changed rows pass.
                _propertyComparisonCollectionView.Filter = i => _isShowingAllProperties || ((PropertyComparisonItem)i).IsChanged;
                return _propertyComparisonCollectionView;
            }
        }

        private void BuildPropertyComparisonCollection()
        {
            PropertyComparisonCollection = Replacement.PropertyComparisonCollection.Build(ComparisonItems[_comparisonItemIndex].WorkspaceTemplate,
                ComparisonItems[_comparisonItemIndex].LibraryTemplate); // build the new collection
            _propertyComparisonCollectionView = null; // delete the old view
            RaisePropertyChanged(() => PropertyComparisonCollectionView); // create and add the new view
        }

        private bool _isShowingAllProperties;
        public bool IsShowingAllProperties
        {
            get => _isShowingAllProperties;
            set
            {
                Set(() => IsShowingAllProperties, ref _isShowingAllProperties, value);
                RaisePropertyChanged(() => WarningColumnVisibility);
                RaisePropertyChanged(() => ShowAllPropertiesToolTip);
                // Refreshed after the field is set so the filter sees the new value.
                PropertyComparisonCollectionView.Refresh();
            }
        }

        public string ShowAllPropertiesToolTip => _isShowingAllProperties ? Properties.Resources.HideAllProperties : Properties.Resources.ShowAllProperties;

        public Visibility WarningColumnVisibility => GetVisibility(_isShowingAllProperties);

        private bool _isAutoContinue;
        public bool IsAutoContinue
        {
            get => _isAutoContinue;
            set => Set(() => IsAutoContinue, ref _isAutoContinue, value);
        }

        /// <summary>
        /// Pairs left after the current one; for example, 5 items at index 1 leaves 3. It drops to
        /// -1 when the index reaches Count, by which point the window is closing.
        /// </summary>
        public int RemainingCount => ComparisonItems.Count - 1 - _comparisonItemIndex;

        public string RemainingMessage => string.Format(Properties.Resources.DoForRemainingMaterials, RemainingCount);

        public Visibility RemainingVisibility => GetVisibility(RemainingCount > 0);
        public Visibility SkipButtonVisibility => GetVisibility(ComparisonItems.Count > 1);

        public event EventHandler<CloseWindowEventArgs> CloseRequested;

        private RelayCommand _replaceCommand;
        public RelayCommand ReplaceCommand => _replaceCommand ?? (_replaceCommand = new RelayCommand(Replace));
        private void Replace()
        {
            if (_isAutoContinue) // apply to all remaining including current item
            {
                // With auto-continue, the current pair and every later pair have their library
                // template added in list order, conflicting or not.
                for(int i = _comparisonItemIndex; i < ComparisonItems.Count; i++) Result.Templates.Add(ComparisonItems[i].LibraryTemplate);
                _comparisonItemIndex = ComparisonItems.Count; // don't bother incrementing... just jump to end if applying to all
            }
            else // only apply to current item
            {
                // Post-increment adds the current pair's template and then advances. The remaining
                // count is re-announced only in this branch because the auto-continue branch
                // always closes.
                Result.Templates.Add(ComparisonItems[_comparisonItemIndex++].LibraryTemplate);
                RaisePropertyChanged(() => RemainingVisibility);
                RaisePropertyChanged(() => RemainingMessage);
            }
            
            if (_comparisonItemIndex < ComparisonItems.Count) BuildPropertyComparisonCollection(); // show next unless we're done
            else
            {
                Result.IsCanceled = false;
                CloseRequested?.Invoke(this, new CloseWindowEventArgs(true));
            }
        }


        private RelayCommand _skipCommand;
        public RelayCommand SkipCommand => _skipCommand ?? (_skipCommand = new RelayCommand(Skip));
        private void Skip()
        {
            // With auto-continue, the index jumps to the end, so the current and all remaining
            // pairs are skipped and nothing more is added to Result.Templates.
            _comparisonItemIndex = _isAutoContinue ? ComparisonItems.Count : _comparisonItemIndex + 1;
            RaisePropertyChanged(() => RemainingVisibility);
            RaisePropertyChanged(() => RemainingMessage);
            if (_comparisonItemIndex < ComparisonItems.Count) // don't try to show another if we're already done
                BuildPropertyComparisonCollection();
            else
            {
                Result.IsCanceled = false;
                CloseRequested?.Invoke(this, new CloseWindowEventArgs(true));
            }
        }
    }
}
