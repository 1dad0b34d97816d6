/*
 * Takes text commands from any thread, moves them onto the window's dispatcher thread, logs each
 * one at the top of a list view, and routes it by identifier prefix to code that sets labels,
 * toggle states, enabled flags and list contents. User clicks and checks go the other way as
 * WpfUserEvent with identifiers built from control names. Show, hide and close are marshalled the
 * same way. Two flags hold state: one keeps focus on the window while mouse capture is forced, and
 * the other blocks closing.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;

namespace Quaneren.Plotting.UI
{
	/// <summary>
	/// Interaction logic for PlotUIWindow.xaml
	/// </summary>
	public partial class PlotUIWindow : Window
	{
		/// <summary>
		/// Set by ForceMouseCapture. While it is true, losing focus or deactivation pulls focus
		/// back to this window.
		/// </summary>
		private bool _bCaptureForced = false;

		public PlotUIWindow()
		{
			InitializeComponent();
		}

		#region Inits

		/// <summary>
		/// True when the caller is not on the thread that owns this window's dispatcher. Each entry
		/// point checks it and reposts itself.
		/// </summary>
		private bool InvokeRequired
		{
			get
			{
				return Thread.CurrentThread != Dispatcher.Thread;
			}
		}

		[DllImport("user32.dll")]
		static extern IntPtr SetCapture(IntPtr hWnd);

		#endregion Inits

		#region Methods Public

		/// <summary>
		/// An off-thread call queues itself at Send priority and returns at once, without waiting
		/// for the update. On the UI thread the message is logged first, so unhandled ids still
		/// appear. For example, "Set-Status" is lowercased by Message to "set-status" and then ends
		/// up in SetData("status", data).
		/// </summary>
		internal void UpdateData(string id, string data)
		{
			if (InvokeRequired)
			{
				Dispatcher.BeginInvoke(
					System.Windows.Threading.DispatcherPriority.Send,
					new Action<string, string>(UpdateData),
					id,
					data
				);
				return;
			}

			Message m = new Message(id, data);

			messages.Items.Insert(0, new ListViewItem() { Content = m });
			HandleMessage(m);
		}

		private void HandleMessage(Message msg)
		{
			// The Substring lengths match each prefix: 4 for "set-" and "add-", 7 for "enable-"
			// and 6 for "clear-". For example, "enable-start" becomes "start".
			if (msg.ID.StartsWith("set-"))
			{
				SetData(msg.ID.Substring(4), msg.Value);
			}
			else if (msg.ID.StartsWith("add-"))
			{
				AddData(msg.ID.Substring(4), msg.Value);
			}
			else if (msg.ID.StartsWith("enable-"))
			{
				EnableItem(msg.ID.Substring(7), msg.Value);
			}
			else if (msg.ID.StartsWith("clear-"))
			{
				ClearList(msg.ID.Substring(6));
			}
			else
			{
				LogError("The last message was unhandled.");
			}
		}

		/// <summary>
		/// Clears only the two list boxes. The messages log keeps its entries.
		/// </summary>
		private void ClearList(string id)
		{
			switch (id)
			{
				case "message":
					lbMessages.Items.Clear();
					break;
				case "command":
					lbCommands.Items.Clear();
					break;
				default:
					LogError("Unknown clear destination.");
					break;
			}
		}

		private void AddData(string id, string data)
		{
			switch (id)
			{
				case "message":
					AddItem(lbMessages, data);
					break;
				case "command":
					AddItem(lbCommands, data);
					break;
				default:
					LogError("Unknown add destination.");
					break;
			}
		}

		/// <summary>
		/// Appends at the end, while the messages log inserts newest first.
		/// </summary>
		private void AddItem(ListBox box, string data)
		{
			ListBoxItem i = new ListBoxItem
			{
				Content = data
			};
			box.Items.Add(i);
		}

		private void EnableItem(string id, string data)
		{
			// bool.TryParse accepts "true" or "false" in any letter case, so "1" is logged and
			// changes nothing.
			if (!bool.TryParse(data, out bool value))
			{
				LogError("Enable parse failed: \"" + id + "\" = " + data);
				return;
			}

			switch (id)
			{
				case "home":
					btnHome.IsEnabled = value;
					break;
				case "cutoffleft":
					btnCutoffLeft.IsEnabled = value;
					break;
				case "cutoffright":
					btnCutoffRight.IsEnabled = value;
					break;
				case "framing":
					btnFraming.IsEnabled = value;
					break;
				case "pauseafterpen":
					btnPauseAfterPen.IsEnabled = value;
					break;
				case "connect":
					btnConnect.IsEnabled = value;
					break;
				case "start":
					btnStart.IsEnabled = value;
					break;
				case "cancel":
					btnCancel.IsEnabled = value;
					break;
				case "next":
					btnNextTable.IsEnabled = value;
					break;
				case "repeat":
					btnLastTable.IsEnabled = value;
					break;
				case "close":
					// Also updates the flag that OnClosing checks, so this blocks closing itself
					// and does not just grey out the menu item.
					EnableWindowsCloseButton(value);
					break;
				default:
					LogError("Unknown enable \"" + id + "\" = " + data);
					break;
			}
		}

		private void ForceMouseCapture(bool capture)
		{
			if (!IsActive)
			{
				Focus();
			}
			_bCaptureForced = capture;
			if (capture)
			{
				// The cast needs the window to have a native handle, so this only works once the
				// window has been shown.
				IntPtr handle = ((HwndSource)PresentationSource.FromVisual(this)).Handle;
				SetCapture(handle);
			}
			else
			{
				// Passes a zero handle instead of this window's handle.
				SetCapture(IntPtr.Zero);
			}
		}

		private void InFront(bool inFront)
		{
			if (!inFront)
			{
				return;
			}

			// Adds an "Activate" line to the message list before bringing the window forward. A
			// false value returns earlier and does nothing.
			AddData("message", "Activate");
			Activate();
		}

		private void SetData(string id, string data)
		{
			switch (id)
			{
				case "capture":
					ActOnBool(data, ForceMouseCapture);
					break;
				case "infront":
					ActOnBool(data, InFront);
					break;
				case "status":
					lblStatus.Text = data;
					break;
				case "connection":
					lblConnection.Text = data;
					break;
				case "details":
					jobDetails.Text = data;
					break;
				case "position":
					SetXY(data, currentX, currentY);
					break;
				case "maxstart":
					SetXY(data, maxStartX, maxStartY);
					break;
				case "plotspeed":
					SetDouble(data, speedPlot);
					break;
				case "cutspeed":
					SetDouble(data, speedCut);
					break;
				case "freespeed":
					SetDouble(data, speedFree);
					break;
				case "home":
					SetBool(data, btnHome, ToggleButton.IsCheckedProperty);
					break;
				case "cutoffleft":
					SetBool(data, btnCutoffLeft, ToggleButton.IsCheckedProperty);
					break;
				case "cutoffright":
					SetBool(data, btnCutoffRight, ToggleButton.IsCheckedProperty);
					break;
				case "framing":
					SetBool(data, btnFraming, ToggleButton.IsCheckedProperty);
					break;
				case "pauseafterpen":
					SetBool(data, btnPauseAfterPen, ToggleButton.IsCheckedProperty);
					break;
				default:
					LogError("Unknown setter \"" + id + "\"");
					break;
			}
		}

		private void ActOnBool(string data, Action<bool> action)
		{
			if (!bool.TryParse(data, out bool value))
			{
				LogError("Invalid boolean: \"" + data + "\"");
				return;
			}
			action(value);
		}

		/// <summary>
		/// IsChecked is a nullable bool, so an indeterminate (null) value counts as false. The
		/// value is written only when it differs, so an unchanged state does not set off change
		/// handling again.
		/// </summary>
		private void SetBool(string data, DependencyObject obj, DependencyProperty prop)
		{
			if (!bool.TryParse(data, out bool result))
			{
				LogError("Invalid boolean: \"" + data + "\"");
				return;
			}

			bool current = false;
			object val = obj.GetValue(prop);
			if (val == null)
			{
				current = false;
			}
			else
			{
				current = (bool)val;
			}

			if (current != result)
			{
				obj.SetValue(prop, result);
			}
		}

		private void SetDouble(string data, ContentControl label)
		{
			// Parses with the current culture, then formats the result again. For example, "2.50"
			// shows as "2.5".
			if (!double.TryParse(data, out double result))
			{
				LogError("Invalid double: \"" + data + "\"");
				return;
			}

			label.Content = result.ToString();
		}

		private void SetXY(string data, ContentControl x, ContentControl y)
		{
			Point p;
			try
			{
				// Point.Parse takes "x,y" or "x y" in the invariant culture. For example, "10,20"
				// puts "10" in x and "20" in y. Exceptions other than the two caught types
				// propagate.
				p = Point.Parse(data);
			}
			catch (InvalidOperationException ex)
			{
				LogError(ex);
				return;
			}
			catch (FormatException ex)
			{
				LogError(ex);
				return;
			}

			x.Content = p.X.ToString();
			y.Content = p.Y.ToString();
		}

		private void LogError(string error)
		{
			LogError("Error", error);
		}

		private void LogError(Exception ex)
		{
			LogError("Exception", ex.Message);
		}

		/// <summary>
		/// All LogError overloads end here. It marshals like UpdateData but does not route the
		/// entry through HandleMessage, so logging an error cannot start another dispatch.
		/// </summary>
		private void LogError(string id, string message)
		{
			if (InvokeRequired)
			{
				Dispatcher.BeginInvoke(
					System.Windows.Threading.DispatcherPriority.Send,
					new Action<string, string>(LogError),
					id,
					message
				);
				return;
			}

			Message m = new Message(id, message);

			messages.Items.Insert(0, new ListViewItem() { Content = m });
		}

		/// <summary>
		/// A thread-safe equivalent of Show.
		/// </summary>
		internal void SafeShow()
		{
			if (InvokeRequired)
			{
				// Normal priority runs after any queued Send-priority updates.
				Dispatcher.BeginInvoke(
					System.Windows.Threading.DispatcherPriority.Normal,
					new Action(SafeShow)
				);
				return;
			}

			Show();
		}

		/// <summary>
		/// A thread-safe equivalent of Hide.
		/// </summary>
		internal void SafeHide()
		{
			if (InvokeRequired)
			{
				Dispatcher.BeginInvoke(
					System.Windows.Threading.DispatcherPriority.Normal,
					new Action(SafeHide)
				);
				return;
			}

			Hide();
		}

		/// <summary>
		/// A thread-safe equivalent of Close.
		/// </summary>
		internal void SafeClose()
		{
			if (InvokeRequired)
			{
				Dispatcher.BeginInvoke(
					System.Windows.Threading.DispatcherPriority.Normal,
					new Action(SafeClose)
				);
				return;
			}

			Close();
		}

		/// <summary>
		/// Raised on the UI thread. PlotUI subscribes and forwards it as UserEvent.
		/// </summary>
		public event EventHandler<WpfUserEventArgs>? WpfUserEvent;

		protected void OnWpfUserEvent(string id, string data)
		{
			OnWpfUserEvent(new WpfUserEventArgs(id, data));
		}

		protected virtual void OnWpfUserEvent(WpfUserEventArgs e)
		{
			WpfUserEvent?.Invoke(this, e);
		}

		#endregion Methods Public

		#region Event Handlers

		private void Button_Click(object sender, RoutedEventArgs e)
		{
			// Builds the identifier from the control name. For example, "btnStart" becomes
			// "click-start". Names without the "btn" prefix raise nothing.
			Button btn = e.Source as Button;
			if (btn.Name.StartsWith("btn"))
			{
				OnWpfUserEvent("click-" + btn.Name.Substring(3).ToLower(), "");
			}
		}

		private void btnCancel_Click(object sender, RoutedEventArgs e)
		{
			OnWpfUserEvent("click-cancel", "");
		}

		/// <summary>
		/// Uses fixed identifiers, so "next" and "repeat" match the names EnableItem uses for these
		/// buttons rather than their control names.
		/// </summary>
		private void btnNextTable_Click(object sender, RoutedEventArgs e)
		{
			OnWpfUserEvent("click-next", "");
		}

		private void btnLastTable_Click(object sender, RoutedEventArgs e)
		{
			OnWpfUserEvent("click-repeat", "");
		}

		private void ImageToggleButton_Checked(object sender, RoutedEventArgs e)
		{
			if (e.Source is ImageToggleButton btn)
			{
				string n = btn.Name;
				if (n.StartsWith("btn"))
				{
					n = n.Substring(3);
				}

				// For example, checking "btnFraming" sends "check-framing" with "True", which
				// bool.TryParse reads back.
				OnWpfUserEvent("check-" + n.ToLower(), btn.IsChecked.GetValueOrDefault().ToString());
			}
		}

		protected override void OnClosed(EventArgs e)
		{
			// Raised before base.OnClosed fires Closed, which is where PlotUI drops its reference
			// to this window.
			OnWpfUserEvent("closed", "");
			base.OnClosed(e);
		}

		protected override void OnLostFocus(RoutedEventArgs e)
		{
			base.OnLostFocus(e);
			if (_bCaptureForced)
			{
				Focus();
			}
		}

		protected override void OnDeactivated(EventArgs e)
		{
			base.OnDeactivated(e);
			if (_bCaptureForced)
			{
				Focus();
			}
		}

		#endregion Event Handlers

		#region Close

		private void EnableWindowsCloseButton(bool enabled)
		{
			_bCloseEnabled = enabled;
			WindowExtensions.EnableWindowsCloseButton(this, enabled);
		}

		protected override void OnClosing(CancelEventArgs e)
		{
			base.OnClosing(e);
			// base.OnClosing runs the Closing handlers first. Close is cancelled only if they left
			// it open and closing is disabled. This also blocks Close from SafeClose.
			if (!e.Cancel && !_bCloseEnabled)
			{
				e.Cancel = true;
			}
		}

		/// <summary>
		/// Starts true, so closing is allowed until an "enable-close" message with false arrives.
		/// </summary>
		private bool _bCloseEnabled = true;

		#endregion Close
	}
}
