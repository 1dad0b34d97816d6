/*
 * Code-behind for the device properties view; the constructor only loads the XAML-defined content.
 */
using System.Windows.Controls;
using Quaneren.Common.UI.Properties;
using Quaneren.Core;
using Quaneren.Core.CallabexDiscovery;
using Quaneren.Presentation.Core;

namespace Quaneren.Common.UI.CallabexDiscovery.Screens
{
	public partial class DevicePropertiesView : UserControl
	{
		public DevicePropertiesView()
		{
			InitializeComponent();
		}
	}
}
