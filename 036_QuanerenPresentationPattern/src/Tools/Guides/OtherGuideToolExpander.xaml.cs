/*
 * Code-behind that only loads the XAML for the other-guide-tools expander.
 */
using System.Windows.Controls;

namespace Quaneren.Presentation.Pattern.Tools.Guides
{
	public partial class OtherGuideToolsExpander : UserControl
	{
		public OtherGuideToolsExpander()
		{
			InitializeComponent();
		}
	}

}
