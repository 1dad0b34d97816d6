/*
 * Observable item for one notch side, whose enabled and checked flags raise change notifications
 * through Set, plus a settable command that takes the item as its parameter.
 */
using Quaneren.Core;
using Quaneren.Core.Entities.Notches;
using GalaSoft.MvvmLight.CommandWpf;

namespace Quaneren.Presentation.Pattern.Elements.Shared
{
    public class NotchSideItem : ObservableObject
    {
        public NotchSideItem(Side side)
        {
            Side = side;
        }

        public Side Side { get; }

        private bool _isEnabled;
        public bool IsEnabled
        {
            get => _isEnabled;
            set => Set(() => IsEnabled, ref _isEnabled, value);
        }

        private bool _isChecked;
        public bool IsChecked
        {
            get => _isChecked;
            set => Set(() => IsChecked, ref _isChecked, value);
        }
        /// <summary>
        /// The property has no initializer, so it stays null until a caller assigns it.
        /// </summary>
        public RelayCommand<NotchSideItem> ApplyCommand { get; set; }
    }
}
