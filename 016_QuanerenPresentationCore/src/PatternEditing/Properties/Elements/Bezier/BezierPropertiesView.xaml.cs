using System.Windows.Controls;

namespace Quaneren.Presentation.Core.PatternEditing.Properties.Elements.Bezier
{
    public partial class BezierPropertiesView : UserControl
    {
        #region Constructors

        /// <summary>Initializes a new instance of the <see cref="BezierPropertiesView"/> class.</summary>
        public BezierPropertiesView()
        {
            // Loads the XAML layout for the Bezier properties panel.
            InitializeComponent();
        }

        #endregion
    }
}
