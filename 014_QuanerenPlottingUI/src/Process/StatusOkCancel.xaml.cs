using System.Windows;
using System.Windows.Controls;



namespace Quaneren.Plotting.UI.Process
{
	/// <summary>
	/// Interaction logic for StatusOkCancel.xaml
	/// </summary>
	public partial class StatusOkCancel : UserControl
	{
		/// <summary>
		/// The OK and Cancel buttons get their behaviour from bindings, not from handlers in this
		/// file.
		/// </summary>
		public StatusOkCancel()
		{
			InitializeComponent();
		}
	}
}
