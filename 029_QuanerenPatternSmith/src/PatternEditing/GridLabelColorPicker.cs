/*
 * Holds the two colors, primary and alternate, used for grid labels. Each GridColorProperties
 * exposes one color as channel bytes, a brush and a hex string for binding. Assigning
 * SelectedColor raises SelectedColorChanged, while ChangeSelectedColor updates quietly. The picker
 * listens to both instances. When IsColorsLinked is set, it copies a change to the other instance
 * through the quiet path, and in every case it then raises ColorsChanged.
 */
using System;
using System.Linq.Expressions;
using System.Windows.Media;
using Quaneren.Core;
using Quaneren.Presentation.Core.ExtensionMethods;

namespace Quaneren.PatternSmith.PatternEditing
{
    public class GridLabelColorPicker : ObservableObject
    {
        private bool _isColorsLinked;

        public GridLabelColorPicker()
        {
            this.Properties = new GridColorProperties();
            this.Properties.SelectedColorChanged += this.Properties_SelectedColorChanged;

            this.AlternateProperties = new GridColorProperties();
            this.AlternateProperties.SelectedColorChanged += this.AlternateProperties_SelectedColorChanged;
        }

        public GridColorProperties Properties { get; } 
        public GridColorProperties AlternateProperties { get; }

        public bool IsColorsLinked
        {
            get => this._isColorsLinked;
            set => Set(() => this.IsColorsLinked, ref this._isColorsLinked, value);
        }

        /// <summary>
        /// The quiet ChangeSelectedColor is used so the other instance does not raise its own event
        /// back here, which would bounce between the two handlers forever.
        /// </summary>
        private void Properties_SelectedColorChanged(object sender, EventArgs e)
        {
            if (this._isColorsLinked)
            {
                this.AlternateProperties.ChangeSelectedColor(this.Properties.SelectedColor);
            }
            this.ColorsChanged?.Invoke(this, EventArgs.Empty);
        }

        private void AlternateProperties_SelectedColorChanged(object sender, EventArgs e)
        {
            if (this._isColorsLinked)
            {
                this.Properties.ChangeSelectedColor(this.AlternateProperties.SelectedColor);
            }
            this.ColorsChanged?.Invoke(this, EventArgs.Empty);
        }

        public static readonly object ToolTipSizeGroup = new object();

        public event EventHandler ColorsChanged;
        /// <summary>
        /// Focus goes only to the primary Properties, which forwards it as a FocusRequested event.
        /// </summary>
        public void Focus()
        {
            this.Properties.Focus();
        }
    }

    public class GridColorProperties : ObservableObject
    {
        private Color _selectedColor;

        /// <summary>
        /// Updates the color without raising SelectedColorChanged. Every derived property is
        /// computed from _selectedColor, so each one is re-announced.
        /// </summary>
        public void ChangeSelectedColor(Color color)
        {
            this.Set(() => this.SelectedColor, ref this._selectedColor, color);
            RaisePropertyChanged(() => this.SelectedBrush);
            RaisePropertyChanged(() => this.Red);
            RaisePropertyChanged(() => this.Green);
            RaisePropertyChanged(() => this.Blue);
            RaisePropertyChanged(() => this.Alpha);
            RaisePropertyChanged(() => this.HexCode);
        }

        /// <summary>
        /// The setter raises SelectedColorChanged even when the new color equals the old one.
        /// </summary>
        public Color SelectedColor
        {
            get => this._selectedColor;
            set
            {
                ChangeSelectedColor(value);

                this.SelectedColorChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public event EventHandler SelectedColorChanged;


        /// <summary>
        /// A new brush is created on every read.
        /// </summary>
        public Brush SelectedBrush => new SolidColorBrush(this.SelectedColor);

        public byte Red
        {
            get => this._selectedColor.R;
            // The clamp to 0–255 keeps any byte unchanged, and the other channels are copied. For
            // example, Red = 200 on (A255, R10, G20, B30) gives (A255, R200, G20, B30).
            set => this.SelectedColor = Color.FromArgb(this.SelectedColor.A, 
                value.MinMax<byte>(0, 255), 
                this.SelectedColor.G, 
                this.SelectedColor.B);
        }

        public byte Green
        {
            get => this._selectedColor.G;
            set => this.SelectedColor = Color.FromArgb(this.SelectedColor.A, 
                this.SelectedColor.R, 
                value.MinMax<byte>(0, 255), 
                this.SelectedColor.B);
        }

        public byte Blue
        {
            get => this._selectedColor.B;
            set => this.SelectedColor = Color.FromArgb(this.SelectedColor.A, 
                this.SelectedColor.R, 
                this.SelectedColor.G, 
                value.MinMax<byte>(0, 255));
        }

        public byte Alpha
        {
            get => this._selectedColor.A;
            set => this.SelectedColor = Color.FromArgb(value.MinMax<byte>(0, 255), 
                this.SelectedColor.R, 
                this.SelectedColor.G, 
                this.SelectedColor.B);
        }

        /// <summary>
        /// The setter expects hex without the leading '#'. For example, "FF0000" is parsed as
        /// "#FF0000", which is opaque red.
        /// </summary>
        public string HexCode
        {
            get => this._selectedColor.GetHexCode();
            set
            {
                // Blank input leaves the color as it is and re-raises HexCode, so the bound text
                // shows the current value again.
                if (string.IsNullOrWhiteSpace(value))
                {
                    RaisePropertyChanged(() => this.HexCode);
                    return;
                }

                // When the parsed value is not a Color, the color is kept and the hex text is
                // refreshed.
                if ((ColorConverter.ConvertFromString("#" + value)) is Color color)
                    this.SelectedColor = color;
                else
                    RaisePropertyChanged(() => this.HexCode);
            }
        }

        /// <summary>
        /// Raised by Focus so that a view can move keyboard focus to this color's editor.
        /// </summary>
        public event EventHandler FocusRequested;
        public void Focus()
        {
            this.FocusRequested?.Invoke(this, EventArgs.Empty);
        }
    }
}
