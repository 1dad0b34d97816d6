/*
 * Carries the closed document as event data; the constructor throws ArgumentNullException on null,
 * so Document is never null.
 */
using System;

namespace Quaneren.Presentation.Core.Documents
{
	public class DocumentClosedEventArgs : EventArgs
	{
		private readonly Document _document;

		public DocumentClosedEventArgs(Document document)
		{
			if (document == null)
			{
				throw new ArgumentNullException("document");
			}
			_document = document;
		}

		public Document Document
		{
			get { return _document; }
		}
	}
}
