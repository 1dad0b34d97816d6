namespace Quaneren.Presentation.Pattern.Elements.Rectangle
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for ConsolidatedRectanglePropertiesView.xaml.
    /// </summary>
    public partial class ConsolidatedRectanglePropertiesView : UserControl
    {
        #region Construction and Destruction

        /// <summary>
        /// Initializes a new instance of the <see cref="ConsolidatedRectanglePropertiesView"/> class.
        /// </summary>
        public ConsolidatedRectanglePropertiesView()
        {
            // Loads the XAML-defined layout.
            this.InitializeComponent();
        }

        #endregion // Construction and Destruction
    }
}
