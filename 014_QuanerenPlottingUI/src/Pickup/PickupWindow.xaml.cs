using System;
using System.ComponentModel;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Controls;
using Quaneren.Presentation.Core.Data;

namespace Quaneren.Plotting.UI.Pickup
{
	/// <summary>
	/// Interaction logic for PickupWindow.xaml; the window's size and place are kept in the pickup
	/// settings when it closes.
	/// </summary>
	public partial class PickupWindow : UniformWindow
	{
		private readonly IPickupSettings _pickupSettings;

		public PickupWindow(IPickupSettings pickupSettings)
		{
			_pickupSettings = pickupSettings ?? throw new ArgumentNullException(nameof(pickupSettings));

			InitializeComponent();
		}

		protected override void OnClosing(CancelEventArgs e)
		{
			base.OnClosing(e);

			if (!e.Cancel)
			{
				this.SetWindowState(_pickupSettings);
			}
		}
	}
}
