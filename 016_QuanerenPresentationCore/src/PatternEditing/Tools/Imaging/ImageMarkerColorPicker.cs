/*
 * Holds the state behind a color picker: the currently selected color and the accept and cancel
 * commands the view binds to. The starting WPF color is converted once into the core HSL form, and
 * later changes to the selection raise change notifications so bound controls update.
 */
using System.Reflection;
using System.Windows.Media;
using Quaneren.Core;
using GalaSoft.MvvmLight.CommandWpf;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Imaging
{
    [Obfuscation(Exclude = true)]
    public class ImageMarkerColorPicker : ObservableObject
    {
        #region Fields



        private HSLColor _selected;

        private readonly RelayCommand _acceptCommand;

        private readonly RelayCommand _cancelCommand;



        #endregion

        #region Constructors



        public ImageMarkerColorPicker(Color color, RelayCommand acceptCommand, RelayCommand cancelCommand)
        {
            // Alpha, red, green and blue are passed in that order, matching the argument order of
            // FromArgb.
            this._selected = HSLColor.FromArgb(color.A, color.R, color.G, color.B);

            // Both commands come from the caller, so what accepting or cancelling does is decided
            // outside this class.
            this._acceptCommand = acceptCommand;
            this._cancelCommand = cancelCommand;
        }



        #endregion
        #region Properties



        public HSLColor Selected
        {
            get
            {
                return this._selected;
            }
            set
            {
                // The lambda names the Selected property, so the base class's Set can both store
                // the value and notify bindings of that property.
                this.Set(() => this.Selected, ref this._selected, value);
            }
        }

        public RelayCommand AcceptCommand
        {
            get
            {
                return this._acceptCommand;
            }
        }

        public RelayCommand CancelCommand
        {
            get
            {
                return this._cancelCommand;
            }
        }



        #endregion
    }
}
