/*
 * Represents one plotting tool as a bindable item with enabled and checked flags that raise change
 * notices, plus a settable ApplyCommand. A null tool is rejected in the constructor.
 */
using System;

using GalaSoft.MvvmLight.CommandWpf;

using Quaneren.Core;
using Quaneren.Core.Plotting;

namespace Quaneren.Presentation.Project.Features
{
    public class ProcessToolItem : ObservableObject
    {
        private bool _isEnabled;
        private bool _isChecked;

        public ProcessToolItem(Tool tool, bool isEnabled = false)
        {
            Tool = tool ?? throw new ArgumentNullException(nameof(tool));
            _isEnabled = isEnabled;
        }

        #region Properties
        public Tool Tool { get; }

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set { Set(() => IsEnabled, ref _isEnabled, value); }
        }

        public bool IsChecked
        {
            // A disabled item always reads as unchecked, but the stored check is kept, so enabling
            // it again restores the check. Setting IsEnabled raises no IsChecked notice.
            get { return _isChecked && _isEnabled; }
            set { Set(() => IsChecked, ref _isChecked, value); }
        }

        public RelayCommand<ProcessToolItem> ApplyCommand { get; set; }
        #endregion
    }
}
