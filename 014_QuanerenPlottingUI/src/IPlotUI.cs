using System;

namespace Quaneren.Plotting.UI
{
	/// <summary>
	/// Host callback for a user action in the plot window: an identifier such as "click-start" and
	/// its data.
	/// </summary>
	public delegate void UserEventDelegate(string id, string data);

	/// <summary>
	/// User interface of plotters driven from the host (such as the AxiDraw): the host shows the
	/// window, pushes data items to it and hears user actions back.
	/// </summary>
	[Obsolete("Plot jobs run through Job and the Polaris driver.")]
	public interface IPlotUI
	{
		void ShowWindow();

		void HideWindow();

		void CloseWindow();

		void UpdateData(string id, string data);

		event UserEventDelegate UserEvent;
	}
}
