/*
 * Carries the name and content of a docking window that has closed, for WindowClosed subscribers.
 */
using System;

namespace Quaneren.Presentation.Core.DockingInterface
{
	public class DockingWindowClosedEventArgs : EventArgs
	{
		public DockingWindowClosedEventArgs(string name, object content)
		{
			Name = name;
			Content = content;
		}

		public string Name { get; private set; }
		public object Content { get; private set; }
	}
}
