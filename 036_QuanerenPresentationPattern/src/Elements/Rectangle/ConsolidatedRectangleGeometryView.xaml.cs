namespace Quaneren.Presentation.Pattern.Elements.Rectangle
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for ConsolidatedRectangleGeometryView.xaml.
    /// </summary>
    public partial class ConsolidatedRectangleGeometryView : UserControl
    {
        #region Construction and Destruction

        /// <summary>
        /// Initializes a new instance of the <see cref="ConsolidatedRectangleGeometryView"/> class.
        /// </summary>
        public ConsolidatedRectangleGeometryView()
        {
            // Loads the XAML-defined layout.
            this.InitializeComponent();
        }

        #endregion // Construction and Destruction
    }
}
