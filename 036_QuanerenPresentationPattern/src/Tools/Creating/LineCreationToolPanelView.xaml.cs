using System.Windows.Controls;

namespace Quaneren.Presentation.Pattern.Tools.Creating
{
	/// <summary>
	/// Interaction logic for LineCreationToolPanelView.xaml
	/// </summary>
	public partial class LineCreationToolPanelView : UserControl
	{
        /// <summary>
        /// Create and initial a new instance of <see cref="LineCreationToolPanelView"/>.
        /// </summary>
        public LineCreationToolPanelView()
		{
			// Loads the XAML layout, which holds the shared group panel and the accept button.
			InitializeComponent();
		}
	}
}
