using System;
using Quaneren.Core;

namespace Quaneren.Common.UI.Colors
{
    /// <summary>
    /// The state of a colour picker on a settings page: the chosen colour, reported through
    /// SelectedColorChanged whenever it changes.
    /// </summary>
    public class ColorSettings : ObservableObject
    {
        private HSLColor _selectedColor;

        public ColorSettings(HSLColor selectedColor)
        {
            _selectedColor = selectedColor;
        }

        public event EventHandler SelectedColorChanged;

        public HSLColor SelectedColor
        {
            get => _selectedColor;
            set
            {
                if (Equals(_selectedColor, value))
                {
                    return;
                }
                Set(() => SelectedColor, ref _selectedColor, value);
                SelectedColorChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Puts the picker back on the given colour, for example after the settings were restored.
        /// </summary>
        public void ResetColors(HSLColor selectedColor)
        {
            SelectedColor = selectedColor;
        }
    }
}
