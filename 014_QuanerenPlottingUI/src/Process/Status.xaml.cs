using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Quaneren.Common.UI;
using Quaneren.Core;
using Quaneren.Core.CallabexDiscovery;
using Quaneren.Core.States;
using Quaneren.Plotting.Drivers;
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
			// All four child views are created here and stacked in one Grid; the job's state decides
			// which one is seen, so every child exists even while hidden.
			InitializeComponent();
			DataContextChanged += Status_DataContextChanged;
			ShowPane(State.NullState);
		}

		private void Status_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			if (e.OldValue is Job oldJob)
				oldJob.PropertyChanged -= Job_PropertyChanged;
			if (e.NewValue is Job newJob)
				newJob.PropertyChanged += Job_PropertyChanged;
			ShowPane((e.NewValue as Job)?.State ?? State.NullState);
		}

		private void Job_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == nameof(Job.State))
				ShowPane(((Job)sender).State);
		}

		/// <summary>
		/// Finished once the job has completed, Renew Connection after a failed connection,
		/// Continue while the job waits on a low ink level, and Cancel otherwise.
		/// </summary>
		private void ShowPane(State state)
		{
			var finished = state == PolarisDriver.JobCompleted;
			var noConnection = state == PolarisDriver.ConnectionFailure ||
			                   state == PolarisDriver.PrinterConnectionFailure ||
			                   state == PolarisDriver.PrinterStatusChannelConnectionFailure ||
			                   state == PolarisDriver.LabelPrinterConnectionFailure ||
			                   state == PolarisDriver.LabelPrinterStatusChannelConnectionFailure;
			var okCancel = state == PolarisDriver.PrinterInkLow;
			StatusFinishedView.Visibility = finished ? Visibility.Visible : Visibility.Collapsed;
			StatusNoConnectView.Visibility = noConnection ? Visibility.Visible : Visibility.Collapsed;
			StatusOkCancelView.Visibility = okCancel ? Visibility.Visible : Visibility.Collapsed;
			StatusCancelView.Visibility = finished || noConnection || okCancel ? Visibility.Collapsed : Visibility.Visible;
		}

		#endregion
	}
}
