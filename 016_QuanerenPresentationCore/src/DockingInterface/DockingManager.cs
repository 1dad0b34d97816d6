/*
 * Defines the contract a concrete docking host implements: opening, closing and activating tool
 * windows, saving and restoring layouts, and the events those operations raise. Subclasses assign
 * the four window commands through settable properties, which send change notifications so
 * bindings pick them up later. Document activation runs through ActivateDocument and then the
 * virtual OnActivateDocumentRequested, which raises ActivateDocumentRequested carrying the
 * context. Subclasses report closed tool windows by calling OnWindowClosed.
 */
using System;
using System.Reflection;
using System.Windows.Controls;
using Quaneren.Core;
using GalaSoft.MvvmLight.CommandWpf;

namespace Quaneren.Presentation.Core.DockingInterface
{
	[Obfuscation(Exclude = true)]
	public abstract class DockingManager : ObservableObject
	{
		private RelayCommand _closeAllCommand;
		private RelayCommand _changeWorkspaceHostCommand;
		private RelayCommand _cascadeDocumentsCommand;
		private RelayCommand<TileMode> _tileDocumentsCommand;

		public abstract void OpenToolWindow(string name, string title, object content, bool canClose, Dock dock = Dock.Left);
		public abstract void OpenToolWindow(
			string target,
			string name,
			string title,
			object content,
			bool canClose
		);
		public abstract void CloseToolWindow(string name);
		public abstract bool IsToolWindowOpen(string name);
		public abstract void ActivateToolWindow(string name);

		public abstract object DockSite { get; set; }

		public abstract void SaveLayout();
		public abstract void ReloadLayout();
		public abstract void ResetLayout();

		public abstract event EventHandler SaveLayoutRequested;
		public abstract event EventHandler ReloadLayoutRequested;
		public abstract event EventHandler ResetLayoutRequested;
		public abstract event EventHandler CleanupRequested;

		/// <summary>
		/// Raised only through OnWindowClosed, which subclasses call when a docked window closes.
		/// </summary>
		public event EventHandler<DockingWindowClosedEventArgs> WindowClosed;
		protected virtual void OnWindowClosed(DockingWindowClosedEventArgs e)
		{
			WindowClosed?.Invoke(this, e);
		}

		/// <summary>
		/// Starts null until a subclass assigns it, and Set raises a change only when the value
		/// differs.
		/// </summary>
		public RelayCommand CloseAllCommand
		{
			get { return _closeAllCommand; }
			set { Set(() => CloseAllCommand, ref _closeAllCommand, value); }
		}

		public RelayCommand ChangeWorkspaceHostCommand
		{
			get { return _changeWorkspaceHostCommand; }
			set { Set(() => ChangeWorkspaceHostCommand, ref _changeWorkspaceHostCommand, value); }
		}

		public RelayCommand CascadeDocumentsCommand
		{
			get { return _cascadeDocumentsCommand; }
			set { Set(() => CascadeDocumentsCommand, ref _cascadeDocumentsCommand, value); }
		}
		public RelayCommand<TileMode> TileDocumentsCommand
		{
			get { return _tileDocumentsCommand; }
			set { Set(() => TileDocumentsCommand, ref _tileDocumentsCommand, value); }
		}

		/// <summary>
		/// Virtual so a host can act directly, while the default passes the request to listeners of
		/// ActivateDocumentRequested.
		/// </summary>
		public virtual void ActivateDocument(object context)
		{
			OnActivateDocumentRequested(context);
		}

		public event EventHandler<EventArgs<object>> ActivateDocumentRequested;
		protected virtual void OnActivateDocumentRequested(object context)
		{
			if (this.ActivateDocumentRequested != null)
				this.ActivateDocumentRequested(this, new EventArgs<object>(context));
		}
	}
}
