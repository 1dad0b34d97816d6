/*
 * Edits per-enum decimal digit counts in a modal window. ShowDialog wraps each dictionary entry in
 * a DecimalDigitItem and shows DecimalDigitsWindow with this object as data context. On a true
 * result it builds a fresh dictionary from the items. RestoreDefaultsCommand swaps the items for
 * the default length-unit counts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using GalaSoft.MvvmLight.CommandWpf;
using Quaneren.Core;

namespace Quaneren.Common.UI.DecimalDigits
{
    public class DecimalDigitsDialog : ObservableObject
    {
        public static (bool result, Dictionary<Enum, ushort> decimalDigit) ShowDialog(Window owner, Dictionary<Enum, ushort> decimalDigits, ushort minimumDigits, ushort maximumDigits)
        {
            var dc = new DecimalDigitsDialog(decimalDigits, minimumDigits, maximumDigits);
            var w = new DecimalDigitsWindow
            {
                DataContext = dc,
                Owner = owner,
            };

            var result = w.ShowDialog();
            // Cancelling, or closing the window without a true result, returns (false, null).
            if (result != true)
            {
                return (false, null);
            }

            var dd = dc.GetNewDecimalDigits();
            return (true, dd);
        }

        public Dictionary<Enum, ushort> DecimalDigits { get; }

        public ushort MinimumDigits { get; }

        public ushort MaximumDigits { get; }

        public List<DecimalDigitItem> Items { get; private set; }

        public DecimalDigitsDialog(Dictionary<Enum, ushort> decimalDigits, ushort minimumDigits, ushort maximumDigits)
        {
            // A null dictionary throws before any window is created.
            DecimalDigits = decimalDigits ?? throw new ArgumentNullException(nameof(decimalDigits));

            MinimumDigits = minimumDigits;
            MaximumDigits = maximumDigits;

            Items = DecimalDigits.Select(p => new DecimalDigitItem(p.Key, p.Value, minimumDigits, maximumDigits)).ToList();
        }

        public Dictionary<Enum, ushort> GetNewDecimalDigits()
        {
            // Keys come from the item names, so the result has one entry per item.
            return Items.ToDictionary(i => i.Name, i => i.Digits);
        }

        private void RestoreDefaults()
        {
            var dd = UiSettingsBase.BuildLengthUnitsDigitCountDictionary(UiSettingsBase.LengthUnitsDigitCountStringDefault, true);
            // The list is replaced and Items raised as changed, because a List raises no change
            // events of its own; the defaults keep the dialog's minimum and maximum.
            Items = dd.Select(p => new DecimalDigitItem(p.Key, p.Value, MinimumDigits, MaximumDigits)).ToList();
            RaisePropertyChanged(() => Items);
        }
        public RelayCommand RestoreDefaultsCommand => _restoreDefaultsCommand ?? (_restoreDefaultsCommand = new RelayCommand(RestoreDefaults));
        private RelayCommand _restoreDefaultsCommand;
    }
}
