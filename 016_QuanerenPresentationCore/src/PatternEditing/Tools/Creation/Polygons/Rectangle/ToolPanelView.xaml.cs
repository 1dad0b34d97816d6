using System.Windows;
using System.Windows.Controls;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Creation.Polygons.Rectangle
{
    /// <summary>
    /// Interaction logic for ToolPanelView.xaml
    /// This shows the tool panel content.
    /// </summary>
    public partial class ToolPanelView : UserControl
    {
        #region Public Constructors

        /// <summary>
        /// The view only lays out the entry boxes; the owning tool sets itself as data context and
        /// moves focus between the named boxes.
        /// </summary>
        public ToolPanelView()
        {
            InitializeComponent();
        }

        #endregion Public Constructors
    }
}
