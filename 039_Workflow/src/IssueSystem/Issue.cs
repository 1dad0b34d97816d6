/*
 * Base class for a reported issue: subclasses supply the message and grouping key, and by default
 * viewing an issue hands it to its assigned controller, doing nothing while none is set.
 */
using System.Reflection;
using GalaSoft.MvvmLight.Command;
using Quaneren.Core;

namespace Workflow.IssueSystem
{
	[Obfuscation( Exclude = true )]
	public abstract class Issue : ObservableObject
	{
		#region Private/Internal Fields

		private RelayCommand _viewIssueCommand;

		#endregion Private/Internal Fields

		#region Instance Methods

		protected virtual void ViewIssue() { IssueController?.ViewIssue( this ); }

		#endregion Instance Methods

		#region Instance Properties

		public IIssueController   IssueController { get; set; }
		public abstract   string  IssueMessage    { get; }
		/// <summary>
		/// Built on first read and then reused for every later read.
		/// </summary>
		public            RelayCommand ViewIssueCommand => _viewIssueCommand ?? (_viewIssueCommand = new RelayCommand( ViewIssue ));
		public abstract   string  GroupKey        { get; }

		#endregion Instance Properties
	}
}
