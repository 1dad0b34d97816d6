/*
 * Code-behind for a XAML-defined marker element; its constructor only loads that markup.
 */
using System.Windows.Controls;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Imaging
{
    public partial class ImageMarker
    {
        #region Constructors



        public ImageMarker()
        {
            this.InitializeComponent();
        }



        #endregion
    }
}
