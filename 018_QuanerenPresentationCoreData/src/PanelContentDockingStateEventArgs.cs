/*
 * Event data carrying a docking state and a dock side, both settable.
 */
using System;
using System.Windows.Controls;

namespace Quaneren.Presentation.Core.Data {

	public class PanelContentDockingStateEventArgs : EventArgs {
		public PanelContentDockingState State
		{
			get;
			set;
		}

		public Dock Side
		{
			get;
			set;
		}
	}
}
