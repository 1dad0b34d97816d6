/*
 * Event data for a pending close of one document; a null document throws, and a handler sets
 * Cancel to veto.
 */
using System;

namespace Quaneren.Presentation.Core.Documents
{
	public class DocumentClosingEventArgs : EventArgs
	{
		public DocumentClosingEventArgs(Document document)
		{
			if (document == null)
				throw new ArgumentNullException(nameof(document));
			Document = document;
		}

		public Document Document { get; }

		public bool Cancel { get; set; }
	}
}
