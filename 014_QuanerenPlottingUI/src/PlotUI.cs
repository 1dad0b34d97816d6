using System;

namespace Quaneren.Plotting.UI
{
	/// <summary>
	/// Carries one user action from the window to the host as an identifier such as "click-start"
	/// and a string payload.
	/// </summary>
	public class WpfUserEventArgs : EventArgs
	{
		public string ID { get; private set; }
		public string Data { get; private set; }

		public WpfUserEventArgs(string id, string data)
		{
			ID = id;
			Data = data;
		}
	}

	/// <summary>
	/// Provides user interface functions for plotters like the AxiDraw.
	/// This class handles all operations and state associated with the buttons
	/// and components of the user interface.
	/// </summary>
#pragma warning disable CS0618 // Type or member is obsolete
	public class PlotUI : IPlotUI
#pragma warning restore CS0618 // Type or member is obsolete
	{
		private PlotUIWindow _window = new PlotUIWindow();

		public PlotUI()
		{
			_window.WpfUserEvent += Window_UserEvent;
			_window.Closed += Window_Closed;
		}

		/// <summary>
		/// Fires once the window has really closed, on any path, so the next ShowWindow builds a
		/// fresh window instead of reusing a closed one.
		/// </summary>
		private void Window_Closed(object? sender, EventArgs e)
		{
			lock (this)
			{
				if (ReferenceEquals(sender, _window))
				{
					_window = null;
				}
			}
		}

		/// <summary>
		/// Open the window to begin the plotting operation.
		/// </summary>
		public void ShowWindow()
		{
			lock (this)
			{
				// A closed window cannot be shown again, so a new one is created and wired with
				// the same two handlers as the constructor.
				if (_window == null)
				{
					_window = new PlotUIWindow();
					_window.WpfUserEvent += Window_UserEvent;
					_window.Closed += Window_Closed;
				}
				_window.SafeShow();
			}
		}

		/// <summary>
		/// The window is temporarily hidden.
		/// </summary>
		public void HideWindow()
		{
			lock (this)
			{
				if (_window != null)
				{
					_window.SafeHide();
				}
			}
		}

		/// <summary>
		/// Close the window completely.  From this class, this method is functionally
		/// equivalent to close.
		/// </summary>
		public void CloseWindow()
		{
			lock (this)
			{
				if (_window != null)
				{
					_window.SafeClose();
				}
				// Cleared here as well as in Window_Closed, because SafeClose may only queue the
				// close and Closed fires later on the UI thread.
				_window = null;
			}
		}

		/// <summary>
		/// Inform the window that data has changed and needs to be updated.
		/// </summary>
		/// <param name="id">Identifier of the data item.</param>
		/// <param name="data">Data of the data item.</param>
		public void UpdateData(string id, string data)
		{
			// While the window is closed or absent, updates are silently dropped rather than
			// queued.
			lock (this)
			{
				if (_window != null)
				{
					_window.UpdateData(id, data);
				}
			}
		}

		/// <summary>
		/// Notify the class that something has changed in the UI.  This is a 
		/// callback style event for reading changes back from the UI.
		/// </summary>
		public event UserEventDelegate? UserEvent;

		protected virtual void OnUserEvent(string id, string data)
		{
			UserEvent?.Invoke(id, data);
		}

		/// <summary>
		/// Re-raises window clicks and toggles under the host-facing delegate signature, passing
		/// identifier and data unchanged.
		/// </summary>
		private void Window_UserEvent(object? sender, WpfUserEventArgs e)
		{
			OnUserEvent(e.ID, e.Data);
		}
	}
}
