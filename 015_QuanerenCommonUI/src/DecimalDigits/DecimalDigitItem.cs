/*
 * Observable row holding one enum key's decimal digit count together with the range allowed for
 * it, used as an item of the decimal digits dialog.
 */
using System;
using System.Linq.Expressions;
using Quaneren.Core;

namespace Quaneren.Common.UI.DecimalDigits
{
    public class DecimalDigitItem : ObservableObject
    {
        private ushort _digits;

        public DecimalDigitItem(Enum name, ushort digits, ushort minimumDigits, ushort maximumDigits)
        {
            Name = name;
            MinimumDigits = minimumDigits;
            MaximumDigits = maximumDigits;
            _digits = digits;
        }

        public Enum Name { get; }
        public ushort MinimumDigits { get; }
        public ushort MaximumDigits { get; }
        /// <summary>
        /// Values set through the property pass through MinMax with the item's bounds; the
        /// constructor stores digits as given.
        /// </summary>
        public ushort Digits { get => _digits; set => Set(() => Digits, ref _digits, value.MinMax(MinimumDigits, MaximumDigits)); }
    }
}
