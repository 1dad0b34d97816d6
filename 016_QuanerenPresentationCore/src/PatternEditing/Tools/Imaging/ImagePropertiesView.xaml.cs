/*
 * Code-behind for a XAML-defined view whose constructor just loads its markup via
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Imaging
{
    public partial class ImagePropertiesView
    {
        #region Constructors



        public ImagePropertiesView()
        {
            this.InitializeComponent();
        }



        #endregion
    }
}
