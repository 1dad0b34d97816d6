/*
 * Code-behind for a XAML-defined view; its constructor only loads the markup through
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Imaging
{
    public partial class ImageMarkerColorPickerView
    {
        #region Constructors



        public ImageMarkerColorPickerView()
        {
            this.InitializeComponent();
        }



        #endregion
    }
}
