/*
 * Implements the docking interface over a DockSite, addressing tool windows by their
 * SerializationId. Open calls reuse an existing window with that id, replacing its title and
 * content and redocking it, or else create a new one. Setting DockSite moves the WindowsClosed
 * handler to the new site, and that handler forwards each closed window's name and content through
 * OnWindowClosed. The layout and cleanup methods only raise events, leaving the actual work to
 * subscribers.
 */
using ActiproSoftware.Windows.Controls.Docking;
using Quaneren.Presentation.Core.DockingInterface;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Quaneren.Common.UI.Actipro
{
	public class ActiproDockingManager : DockingManager
	{
		private DockSite _dockSite;

		/// <summary>
		/// Requires DockSite to be set; returns null when no tool window has this id, which
		/// IsToolWindowOpen treats as not open.
		/// </summary>
		private ToolWindow GetToolWindow(string name)
		{
			return _dockSite.ToolWindows.FirstOrDefault(w => w.SerializationId == name);
		}

		/// <summary>
		/// Maps WPF Dock values to the docking Side; any value outside the four named ones throws
		/// ArgumentOutOfRangeException.
		/// </summary>
		private static Side ConvertDockToSide(Dock dock)
		{
			switch (dock)
			{
				case Dock.Left:
					return Side.Left;
				case Dock.Top:
					return Side.Top;
				case Dock.Right:
					return Side.Right;
				case Dock.Bottom:
					return Side.Bottom;
				default:
					throw new ArgumentOutOfRangeException(nameof(dock), dock, null);
			}
		}

		public override void OpenToolWindow(string name, string title, object content, bool canClose, Dock dock = Dock.Left)
		{
			var toolWindow = GetToolWindow(name);
			if (toolWindow != null)
			{
				toolWindow.Title = title;
				toolWindow.Content = content;
				toolWindow.Dock(_dockSite, ConvertDockToSide(dock));
				toolWindow.Activate(false);
			}
			else
			{
				// New windows get a docked width of 310 and a minimum width of 100, with both
				// heights at 0. In this overload a new window is docked but not activated.
				toolWindow = new ToolWindow(_dockSite, name, title, null, content)
				{
					ContainerMinSize = new Size(100, 0),
					ContainerDockedSize = new Size(310, 0),
					CanClose = canClose
				};
				toolWindow.Dock(_dockSite, ConvertDockToSide(dock));
			}
		}

		private IDockTarget GetDockTarget(string targetName)
		{
			// An unknown target name falls back to the site itself, so the window docks at the
			// left of the whole site instead of beside another window.
			return GetToolWindow(targetName) ?? (IDockTarget) _dockSite;
		}

		public override void OpenToolWindow(string targetName, string name, string title, object content, bool canClose)
		{
			var dockTarget = GetDockTarget(targetName);
			var toolWindow = GetToolWindow(name);

			if (toolWindow != null)
			{
				toolWindow.Title = title;
				toolWindow.Content = content;
				toolWindow.Dock(dockTarget, Side.Left);
				toolWindow.Activate(false);
			}
			else
			{
				toolWindow = new ToolWindow(_dockSite, name, title, null, content)
				{
					ContainerMinSize = new Size(100, 0),
					ContainerDockedSize = new Size(310, 0),
					CanClose = canClose
				};
				// Unlike the other overload, a newly created window is also activated here.
				toolWindow.Dock(dockTarget, Side.Left);
				toolWindow.Activate(false);
			}
		}

		public override void CloseToolWindow(string name)
		{
			var toolWindow = GetToolWindow(name);
			if (toolWindow != null)
			{
				// Content is cleared after closing, so the WindowClosed notification still carries
				// the view and the window no longer holds it afterwards.
				toolWindow.Close();
				toolWindow.Content = null;
			}
		}

		public override bool IsToolWindowOpen(string name)
		{
			var toolWindow = GetToolWindow(name);
			return toolWindow != null && toolWindow.IsOpen;
		}

		public override void ActivateToolWindow(string name)
		{
			GetToolWindow(name)?.Activate(false);
		}

		public override event EventHandler SaveLayoutRequested;
		public override event EventHandler ReloadLayoutRequested;
		public override event EventHandler ResetLayoutRequested;
		public override event EventHandler CleanupRequested;

		private void DockSite_WindowsClosed(object sender, DockingWindowsEventArgs e)
		{
			// One close event can report several windows, and each one becomes its own
			// notification.
			foreach (var window in e.Windows)
				OnWindowClosed(new DockingWindowClosedEventArgs(window.Name, window.Content));
		}

		private void UnregisterDockSiteEvents()
		{
			if (_dockSite == null) return;
			_dockSite.WindowsClosed -= DockSite_WindowsClosed;
		}

		private void RegisterDockSiteEvents()
		{
			if (_dockSite == null) return;
			_dockSite.WindowsClosed += DockSite_WindowsClosed;
		}

		public override object DockSite
		{
			get => _dockSite;
			set
			{
				// The handler is detached from the old site before switching, so a replaced site
				// no longer reports closes. A value that is not a DockSite leaves the field null
				// with no handler attached.
				UnregisterDockSiteEvents();
				_dockSite = value as DockSite;
				RegisterDockSiteEvents();
			}
		}

		public override void SaveLayout()
		{
			SaveLayoutRequested?.Invoke(this, EventArgs.Empty);
		}

		public override void ReloadLayout()
		{
			ReloadLayoutRequested?.Invoke(this, EventArgs.Empty);
		}

		public override void ResetLayout()
		{
			ResetLayoutRequested?.Invoke(this, EventArgs.Empty);
		}

		public override void Cleanup()
		{
			CleanupRequested?.Invoke(this, EventArgs.Empty);
		}
	}
}
