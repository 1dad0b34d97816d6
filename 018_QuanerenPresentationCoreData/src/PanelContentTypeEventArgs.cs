/*
 * Event data carrying one panel content type, typed as object.
 */
using System;

namespace Quaneren.Presentation.Core.Data {
	public class PanelContentTypeEventArgs : EventArgs {
		public PanelContentTypeEventArgs(object type) {
			this.PanelContentType = type;
		}

		public object PanelContentType { get; }
	}
}
