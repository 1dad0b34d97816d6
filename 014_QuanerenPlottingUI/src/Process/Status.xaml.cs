using System.Windows;
using System.Windows.Controls;
using Quaneren.Common.UI;
using Quaneren.Core;
using Quaneren.Core.CallabexDiscovery;
using Quaneren.Presentation.Core.Controls;
using Quaneren.Presentation.Core.Data;
using HorizontalAlignment = System.Windows.HorizontalAlignment;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;
using Point = System.Windows.Point;

namespace Quaneren.Plotting.UI.Process
{
	/// <summary>
	/// Interaction logic for Status.xaml
	/// </summary>
	public partial class Status : UserControl
	{
		#region public instance constructors

		/// <summary>
		/// Sole constructor.
		/// </summary>
		public Status()
		{
			// All four child views are created here and stacked in one Grid; the visual state set
			// from outside decides which one is seen, so every child exists even while hidden.
			InitializeComponent();
		}

		#endregion
	}
}
