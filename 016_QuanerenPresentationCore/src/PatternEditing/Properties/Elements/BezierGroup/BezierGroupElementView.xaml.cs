using System.Windows.Controls;

namespace Quaneren.Presentation.Core.PatternEditing.Properties.Elements.BezierGroup
{
    public partial class BezierGroupElementView : UserControl
    {
        #region Constructors

        /// <summary>Initializes a new instance of the <see cref="BezierGroupElementView"/> class.</summary>
        public BezierGroupElementView()
        {
            // Loads the XAML layout for the Bezier group list entry.
            InitializeComponent();
        }

        #endregion
    }
}
