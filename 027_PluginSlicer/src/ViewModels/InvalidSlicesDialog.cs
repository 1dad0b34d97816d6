/*
 * Shows a modal list of invalid slices. Show wraps a dictionary of slice number to a signed
 * problem value in an InvalidSlicesDialog, which turns each entry into an InvalidSliceInfo row and
 * serves as the window's DataContext.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Quaneren.Core;
using Plugin.Slicer.Views;

namespace Plugin.Slicer.ViewModels
{
    public class InvalidSliceInfo
    {
        private readonly int _sliceProblem;

        public InvalidSliceInfo(KeyValuePair<int, int> invalidSlice)
        {
            SliceNumber = invalidSlice.Key;
            _sliceProblem = invalidSlice.Value;
        }

        public int SliceNumber { get; }

        public string SliceProblem
        {
            get
            {
                // Only the sign matters: zero or any positive value shows TooWide, and negative
                // values show TooNarrow. For example, 0 gives TooWide and -3 gives TooNarrow.
                return _sliceProblem >= 0 ? Properties.Resources.TooWide : Properties.Resources.TooNarrow;
            }
        }
    }

    public class InvalidSlicesDialog : ObservableObject
    {
        /// <summary>
        /// Private, so instances are only made through Show.
        /// </summary>
        private InvalidSlicesDialog(Dictionary<int, int> invalidSlices)
        {
            Slices = invalidSlices.Select(invalidSlice =>
            {
                return new InvalidSliceInfo(invalidSlice);
            }).ToList();
        }

        public ICollection<InvalidSliceInfo> Slices { get; }

        public static void Show(Window owner, Dictionary<int, int> invalidSlices)
        {
            var window = new InvalidSlicesWindow
            {
                DataContext = new InvalidSlicesDialog(invalidSlices),
                Owner = owner
            };
            // ShowDialog blocks until the window closes, so Show returns only after the user
            // dismisses it.
            window.ShowDialog();
        }
    }
}
