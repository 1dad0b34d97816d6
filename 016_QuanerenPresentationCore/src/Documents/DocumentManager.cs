/*
 * Holds the open documents and tracks the active one, keeping each document's IsActive flag in
 * step with ActiveDocument. The loading and auto-saving flags raise plain change events alongside
 * property notifications. The close and new-document steps are events raised through public Raise
 * and Request methods, so callers drive the workflow and read back whether a handler cancelled.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Windows.Input;
using Quaneren.Core;

namespace Quaneren.Presentation.Core.Documents
{
	/// <summary>
	/// This class manages documents.
	/// </summary>
	[Obfuscation(Exclude = true)]
	public class DocumentManager : ObservableObject
	{
		private readonly ObservableCollection<Document> _documents = new ObservableCollection<Document>();

		private Document _activeDocument;

		private bool _isLoading;

		private bool _isAutoSaving;

		/// <summary>
		/// Forwards cleanup to every held document; the collection itself is left as it is.
		/// </summary>
		public override void Cleanup()
		{
			foreach (Document document in _documents)
				document.Cleanup();
		}

		#region Public Interfaces

		public ObservableCollection<Document> Documents => _documents;

		public event EventHandler ActiveDocumentChanged;

		public Document ActiveDocument
		{
			get { return _activeDocument; }
			set
			{
				// Deactivates the outgoing document before the switch; assigning the same document
				// again turns its IsActive off and back on, which calls its OnActivated again.
				if (_activeDocument != null)
				{
					_activeDocument.IsActive = false;
				}
				Set(() => ActiveDocument, ref _activeDocument, value);
				if (_activeDocument != null)
				{
					_activeDocument.IsActive = true;
				}

				// ActivateProperties and ActiveDocumentChanged run on every assignment, even when
				// the value is unchanged or null.
				value?.ActivateProperties();
                ActiveDocumentChanged?.Invoke(this, EventArgs.Empty);
			}
		}

		public event EventHandler IsLoadingChanged;

		public bool IsLoading
		{
			get { return _isLoading; }
			set
			{
				Set(() => IsLoading, ref _isLoading, value);
				IsLoadingChanged?.Invoke(this, EventArgs.Empty);
				// The AppStarting cursor shows while loading; null hands the cursor back to each
				// element.
				Mouse.OverrideCursor = value ? Cursors.AppStarting : null;

			}
		}

		public event EventHandler IsAutoSavingChanged;

		public bool IsAutoSaving
		{
			get { return _isAutoSaving; }
			set
			{
				Set(() => IsAutoSaving, ref _isAutoSaving, value);
				IsAutoSavingChanged?.Invoke(this, EventArgs.Empty);
			}
		}

		public event EventHandler<DocumentClosingEventArgs> Closing;

		/// <summary>
		/// Returns true only when a handler set Cancel; with no subscribers it returns false before
		/// any event args are built.
		/// </summary>
		public bool RaiseClosingEvent(Document document)
		{
			var handler = Closing;
			if (handler == null)
				return false;
			var args = new DocumentClosingEventArgs(document);
			handler(this, args);
			return args.Cancel;
		}

		public event EventHandler<DocumentClosedEventArgs> Closed;

		public void RaiseClosedEvent(Document document)
		{
			Closed?.Invoke(this, new DocumentClosedEventArgs(document));
		}

		public event EventHandler<DocumentsClosingEventArgs> ClosingMultiple;

		public bool RaiseClosingMultipleEvent(IReadOnlyList<Document> documents)
		{
			var handler = ClosingMultiple;
			if (handler == null)
				return false;
			var args = new DocumentsClosingEventArgs(documents);
			handler(this, args);
			return args.Cancel;
		}

		public event EventHandler NewDocumentRequested;

		public void RequestNewDocument()
		{
			NewDocumentRequested?.Invoke(this, EventArgs.Empty);
		}

		#endregion
	}
}
