using System.Windows.Controls;

namespace Quaneren.Presentation.Core.PatternEditing.Properties.Elements.Bezier
{
    public partial class BezierGeometryView : UserControl
    {
        #region Constructors

        /// <summary>Initializes a new instance of the <see cref="BezierGeometryView"/> class.</summary>
        public BezierGeometryView()
        {
            // Loads the XAML layout for the geometry panel.
            InitializeComponent();
        }

        #endregion
    }
}
