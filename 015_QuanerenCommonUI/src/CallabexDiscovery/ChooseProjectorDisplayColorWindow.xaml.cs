/*
 * Code-behind that only loads the color picker markup; ChooseProjectorDisplayColorDialog supplies
 * its data context.
 */
using Quaneren.Presentation.Core.Controls;
using System.Windows.Controls;

namespace Quaneren.Common.UI.CallabexDiscovery
{
	/// <summary>
	/// Interaction logic for ChooseProjectorDisplayColorWindow.xaml
	/// </summary>
	public partial class ChooseProjectorDisplayColorWindow : UniformWindow
	{
		public ChooseProjectorDisplayColorWindow()
		{
			InitializeComponent();
		}
	}
}
