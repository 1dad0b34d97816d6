using System;

namespace Workflow.IssueSystem
{
	/// <summary>
	/// Shows issues to the user and tells the open issue reports when issues are resolved or must be
	/// removed.
	/// </summary>
	public interface IIssueController
	{
		event EventHandler<EventArgs> IssueResolved;

		event EventHandler<IssueRemovalRequestEventArgs> IssueRemovalRequested;

		void ViewIssue( Issue issue );

		void ResolvedIssue( EventArgs e );

		void ResolvedAllIssues( object data );

		void RequestIssueRemoval( Func<Issue, bool> predicate );
	}
}
