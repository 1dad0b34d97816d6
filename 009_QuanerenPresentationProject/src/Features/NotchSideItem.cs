/*
 * Represents one notch side as a bindable list item. IsEnabled and IsChecked raise change notices
 * through Set. ApplyCommand is not assigned here; it is a settable command that takes a
 * NotchSideItem as its parameter.
 */
using GalaSoft.MvvmLight.CommandWpf;

using Quaneren.Core;
using Quaneren.Core.Entities.Notches;
using Quaneren.Core.Entities;

namespace Quaneren.Presentation.Project.Features
{
    public class NotchSideItem : ObservableObject
    {
        private bool _isEnabled;
        private bool _isChecked;

        public NotchSideItem(Side side)
        {
            Side = side;
        }

        #region Properties
        public Side Side { get; }

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set { Set(() => IsEnabled, ref _isEnabled, value); }
        }

        public bool IsChecked
        {
            get { return _isChecked; }
            set { Set(() => IsChecked, ref _isChecked, value); }
        }

        public RelayCommand<NotchSideItem> ApplyCommand { get; set; }
        #endregion
    }
}
