/*
 * Code-behind for the StatusCancel user control. The constructor only loads the XAML content, so
 * its layout and behaviour come from markup and the data context it inherits.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Quaneren.Common.UI;
using Quaneren.Core.CallabexDiscovery;
using Quaneren.Presentation.Core.Controls;
using HorizontalAlignment = System.Windows.HorizontalAlignment;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;
using Point = System.Windows.Point;

namespace Quaneren.Plotting.UI.Process
{
	/// <summary>
	/// Interaction logic for StatusCancel.xaml
	/// </summary>
	public partial class StatusCancel : UserControl
	{
		public StatusCancel()
		{
			InitializeComponent();
		}
	}
}
