/*
 * Event data for closing several documents at once; a null list throws, and any handler may set
 * Cancel to stop the close.
 */
using System;
using System.Collections.Generic;

namespace Quaneren.Presentation.Core.Documents
{
	public class DocumentsClosingEventArgs : EventArgs
	{
		public DocumentsClosingEventArgs(IReadOnlyList<Document> documents)
		{
			if (documents == null)
				throw new ArgumentNullException(nameof(documents));
			Documents = documents;
		}

		public IReadOnlyList<Document> Documents { get; }

		public bool Cancel { get; set; }
	}
}
