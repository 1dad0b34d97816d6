using Quaneren.Core;
using Quaneren.Presentation.Core.ExtensionMethods;
using System;
using System.Windows.Media;
using ColorConverter = System.Windows.Media.ColorConverter;
using Color = System.Windows.Media.Color;
using System.Reflection;

namespace Quaneren.Presentation.Core.ThemeEditor.Colors
{
    /// <summary>
    /// This is used in the ViewModel to maintain data.
    /// </summary>
    [Obfuscation(Exclude=true)]
    public class ColorPicker : ObservableObject
    {
        #region Fields

        private readonly Brush _originalBrush;
        private Color _selectedColor;

        #endregion
        #region Constructors

        /// <summary>
        /// Initialises a color picker.
        /// </summary>
        /// <param name="originalBrush">The original brush (to start the color picker with).</param>
        /// <param name="selectedColor">The original color (to start the color picker with).</param>
        public ColorPicker( Brush originalBrush, Color selectedColor ) {
            // A null brush is accepted here, unlike in BrushPicker.
            _originalBrush = originalBrush;
            _selectedColor = selectedColor;
        }

        #endregion
        #region Methods

        private void OnSelectedColorChanged() {
            var handler = SelectedColorChanged;
            if ( handler != null ) {
                handler( this, new EventArgs() );
            }
        }

        #endregion
        #region Events

        /// <summary>
        /// Occurs when the selected color changes.
        /// </summary>
        public event EventHandler SelectedColorChanged;

        #endregion
        #region Properties

        /// <summary>
        /// Gets the original brush.
        /// </summary>
        public Brush OriginalBrush { get { return _originalBrush; } }

        /// <summary>
        /// Gets or sets the selected color.
        /// </summary>
        public Color SelectedColor {
            // The colour is held as a single value, so the hex and channel properties are all
            // views of it.
            get {
                return _selectedColor;
            }
            set {
                // Dependent notifications and the event fire even when Set finds the value
                // unchanged.
                Set( () => SelectedColor, ref _selectedColor, value );
                RaisePropertyChanged( () => SelectedBrush );
                RaisePropertyChanged( () => HexCode );
                RaisePropertyChanged( () => Red );
                RaisePropertyChanged( () => Green );
                RaisePropertyChanged( () => Blue );
                RaisePropertyChanged( () => Alpha );
                RaisePropertyChanged( () => Hue );
                RaisePropertyChanged( () => Saturation );
                RaisePropertyChanged( () => Lightness );
                OnSelectedColorChanged();
            }
        }

        /// <summary>
        /// Gets the selected brush.
        /// </summary>
        public Brush SelectedBrush {
            // A new brush is made on every read, so bindings never share a brush instance.
            get { return new SolidColorBrush( _selectedColor ); }
        }

        /// <summary>
        /// Gets or sets the hex code.
        /// </summary>
        public string HexCode {
            get { return _selectedColor.GetHexCode(); }
            set {
                // Re-raising the change makes the bound view revert to the current colour instead
                // of keeping the rejected text.
                if ( String.IsNullOrWhiteSpace( value ) ) {
                    RaisePropertyChanged( () => HexCode );
                    return;
                }

                // The "#" prefix lets an entry such as "FF0080FF" parse as ARGB; text that does
                // not parse throws FormatException from ColorConverter.
                object convert = ColorConverter.ConvertFromString( String.Format( "#{0}", value ) );
                if ( !(convert is Color) ) {
                    RaisePropertyChanged( () => HexCode );
                    return;
                }

                SelectedColor = (Color)convert;
            }
        }

        /// <summary>
        /// Gets or sets the Alpha value.
        /// </summary>
        public byte Alpha {
            get { return SelectedColor.A; }
            set {
                // Each channel setter rebuilds the whole colour so that one update raises every
                // dependent notification.
                SelectedColor = Color.FromArgb( value, _selectedColor.R, _selectedColor.G,
                                                     _selectedColor.B );
            }
        }

        /// <summary>
        /// Gets or sets the Red value.
        /// </summary>
        public byte Red {
            get { return SelectedColor.R; }
            set {
                SelectedColor = Color.FromArgb( _selectedColor.A, value, _selectedColor.G,
                                                     _selectedColor.B );
            }
        }

        /// <summary>
        /// Gets or sets the Green value.
        /// </summary>
        public byte Green {
            get { return SelectedColor.G; }
            set {
                SelectedColor = Color.FromArgb( _selectedColor.A, _selectedColor.R, value,
                                                     _selectedColor.B );
            }
        }

        /// <summary>
        /// Gets or sets the Blue value.
        /// </summary>
        public byte Blue {
            get { return SelectedColor.B; }
            set {
                SelectedColor = Color.FromArgb( _selectedColor.A, _selectedColor.R, _selectedColor.G,
                                                     value );
            }
        }

        /// <summary>
        /// Gets or sets the hue, as a fraction of a full turn from 0 to 1.
        /// </summary>
        public double Hue {
            get { return HSLColor.FromMediaColor( _selectedColor ).Hue; }
            set { SelectedColor = HSLColor.FromMediaColor( _selectedColor ).With( hue: Fraction( value ) ).Color; }
        }

        /// <summary>
        /// Gets or sets the saturation, from 0 to 1.
        /// </summary>
        public double Saturation {
            get { return HSLColor.FromMediaColor( _selectedColor ).Saturation; }
            set { SelectedColor = HSLColor.FromMediaColor( _selectedColor ).With( saturation: Fraction( value ) ).Color; }
        }

        /// <summary>
        /// Gets or sets the lightness, from 0 to 1.
        /// </summary>
        public double Lightness {
            get { return HSLColor.FromMediaColor( _selectedColor ).Lightness; }
            set { SelectedColor = HSLColor.FromMediaColor( _selectedColor ).With( lightness: Fraction( value ) ).Color; }
        }

        /// <summary>
        /// HSLColor does not clamp its parts, and a part outside 0 to 1 gives a wrong colour.
        /// </summary>
        private static double Fraction( double value ) {
            return Math.Max( 0.0, Math.Min( 1.0, value ) );
        }
        #endregion
    }
}
