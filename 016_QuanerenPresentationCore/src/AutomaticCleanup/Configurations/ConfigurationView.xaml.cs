/*
 * Code-behind for a user control that only builds itself from markup.
 */
using System.Windows.Controls;

namespace Quaneren.Presentation.Core.AutomaticCleanup.Configurations
{
	public partial class ConfigurationView : UserControl
	{
		public ConfigurationView()
		{
			InitializeComponent();
		}
	}
}
