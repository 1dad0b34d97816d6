/*
 * Holds one editable gradient stop as an offset and a hex colour string for a view to bind to. A
 * change to either value raises PropertyChanged and also a plain .NET event (OffsetChanged or
 * HexCodeChanged) that an owner can subscribe to. The colour and the brush are recomputed from the
 * hex string on each read. A command copies the shared ColorPicker's current hex code into the
 * stop through the HexCode setter, so the same notifications fire.
 */
namespace Quaneren.Presentation.Core.ThemeEditor.Brushes
{
    using System;
    using System.Windows.Media;

    using GalaSoft.MvvmLight.CommandWpf;

    using Quaneren.Core;
    using Quaneren.Presentation.Core.ExtensionMethods;
    using Quaneren.Presentation.Core.ThemeEditor.Colors;

    [System.Reflection.Obfuscation(Exclude = true)]
    public class GradientStopItem : ObservableObject
    {
        /// <summary>
        /// Shared picker that this item does not own; it is read only when the copy command runs.
        /// </summary>
        private readonly ColorPicker _picker;
    
        private double _offset;
        private string _hexCode;
        private RelayCommand _copyHexCodeFromPickerCommand;

        public GradientStopItem(ColorPicker picker, double offset, Color color)
        {
            if (picker == null)
            {
                throw new ArgumentNullException("picker");
            }

            this._picker = picker;

            this._offset = offset;
            this._hexCode = color.GetHexCode();
        }

        #region Offset
        public double Offset
        {
            get
            {
                return this._offset; 
            }

            set
            {
                this.Set(() => this.Offset, ref this._offset, value);
            
                // Raised after Set on every assignment, even when the value is unchanged and Set
                // raised no PropertyChanged.
                this.OnOffsetChanged();
            }
        }

        public event EventHandler OffsetChanged;
        private void OnOffsetChanged()
        {
            var handler = this.OffsetChanged;
            if (handler != null)
            {
                handler(this, new EventArgs());
            }
        }
        #endregion

        #region HexCode
        public string HexCode
        {
            get
            {
                return this._hexCode;
            }

            set
            {
                this.Set(() => this.HexCode, ref this._hexCode, value);
                
                this.OnHexCodeChanged();
                // Brush is derived from the hex code, so its bindings must be told to read it
                // again.
                this.RaisePropertyChanged(() => this.Brush);
            }
        }

        public event EventHandler HexCodeChanged;
        private void OnHexCodeChanged()
        {
            var handler = this.HexCodeChanged;
            if (handler != null)
            {
                handler(this, new EventArgs());
            }
        } 

        #endregion

        public Color ColorFromHexCode
        {
            get
            {
                // A blank or whitespace code gives Transparent without any attempt to parse it.
                if (string.IsNullOrWhiteSpace(this._hexCode))
                {
                    return Colors.Transparent;
                }

                // The stored code has no leading '#', so one is added before parsing; for example
                // "FF0000" becomes "#FF0000", which is opaque red.
                var convertedFromString = ColorConverter.ConvertFromString("#" + this._hexCode);
                if (convertedFromString == null)
                {
                    return Colors.Transparent;
                }

                return (Color)convertedFromString;
            }
        }

        public Brush Brush
        {
            get
            {
                // A new brush is built on each read from the current hex code.
                return new SolidColorBrush(this.ColorFromHexCode);
            }
        }

        private void CopyHexCodeFromPicker()
        {
            this.HexCode = this._picker.HexCode;
        }

        public RelayCommand CopyHexCodeFromPickerCommand
        {
            get
            {
                return this._copyHexCodeFromPickerCommand ??
                       (this._copyHexCodeFromPickerCommand = new RelayCommand(() => this.CopyHexCodeFromPicker()));
            }
        }
    }
}
