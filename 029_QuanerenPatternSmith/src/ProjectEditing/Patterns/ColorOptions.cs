/*
 * Base view-model that keeps one selected colour and exposes it as a brush, an HSL colour, a hex
 * string and separate alpha, red, green and blue bytes. Every channel setter and the hex setter
 * builds a new Color and assigns it through SelectedColor. That setter forces a zero alpha to
 * opaque, stores the value and re-raises all derived properties. It then calls the subclass hook
 * OnSelectedColorChanged before firing SelectedColorChanged.
 */
using System;
using System.Windows.Media;
using Quaneren.Core;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.PatternSmith.Properties;

namespace Quaneren.PatternSmith.ProjectEditing.Patterns
{
    public abstract class ColorOptions : ObservableObject
    {
        public event EventHandler SelectedColorChanged;

        /// <summary>
        /// Protected so a subclass can assign it through Set directly, bypassing the SelectedColor
        /// setter, its alpha correction and its hook.
        /// </summary>
        protected Color _selectedColor;

        public Color SelectedColor
        {
            get { return _selectedColor; }
            set
            {
                //Hex code sometimes returns color with alpha 0, so when we're setting the color, always make alpha a value
                var newColor = (value.A == 0)
                    ? Color.FromArgb ( byte.MaxValue, value.R, value.G, value.B ) 
                    : value;
                Set ( ( ) => SelectedColor, ref _selectedColor, newColor );

                // Called unconditionally, so every derived property is re-notified on each
                // assignment, even when the colour did not change.
                RaiseColorProperties ( );

                // The subclass hook runs before external subscribers receive SelectedColorChanged.
                OnSelectedColorChanged ( );
                SelectedColorChanged?.Invoke ( this, EventArgs.Empty );
            }
        }

        protected abstract void OnSelectedColorChanged ( );

        public Brush SelectedBrush
        {
            // A new brush is created on every read.
            get { return new SolidColorBrush ( SelectedColor ); }
        }

        public HSLColor FillColor
        {
            get { return HSLColor.FromArgb ( Alpha, Red, Green, Blue ); }
        }

        public string HexCode
        {
            get { return _selectedColor.GetHexCode ( ); }
            // The value is expected without a leading '#', which is prepended for ColorConverter;
            // e.g. "FF0000" parses as opaque red, and text the converter cannot parse makes it
            // throw.
            set { SelectedColor = (Color)ColorConverter.ConvertFromString ( "#" + value ); }
        }

        public byte Red
        {
            get { return SelectedColor.R; }
            set { SelectedColor = Color.FromArgb ( _selectedColor.A, value, _selectedColor.G, _selectedColor.B ); }
        }

        public byte Green
        {
            get { return SelectedColor.G; }
            set { SelectedColor = Color.FromArgb ( _selectedColor.A, _selectedColor.R, value, _selectedColor.B ); }
        }

        public byte Blue
        {
            get { return SelectedColor.B; }
            set { SelectedColor = Color.FromArgb ( _selectedColor.A, _selectedColor.R, _selectedColor.G, value ); }
        }

        public byte Alpha
        {
            get { return SelectedColor.A; }
            // Because the setter replaces alpha 0, setting Alpha to 0 on (255,10,20,30) leaves
            // (255,10,20,30).
            set { SelectedColor = Color.FromArgb ( value, _selectedColor.R, _selectedColor.G, _selectedColor.B ); }
        }

        protected void RaiseColorProperties ( )
        {
            RaisePropertyChanged ( ( ) => SelectedBrush );
            RaisePropertyChanged ( ( ) => HexCode );
            RaisePropertyChanged ( ( ) => Red );
            RaisePropertyChanged ( ( ) => Green );
            RaisePropertyChanged ( ( ) => Blue );
            RaisePropertyChanged ( ( ) => Alpha );
        }
    }
}
