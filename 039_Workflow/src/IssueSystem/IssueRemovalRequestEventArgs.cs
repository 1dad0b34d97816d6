/*
 * Carries a request to remove issues, either as a one-issue test or as a given issue plus an
 * optional two-issue test; properties the chosen constructor does not set stay null.
 */
using System;

namespace Workflow.IssueSystem
{
	public class IssueRemovalRequestEventArgs : EventArgs
	{
		#region Constructors

		public IssueRemovalRequestEventArgs( Func<Issue, bool> predicate ) { RegularPredicate = predicate; }

		public IssueRemovalRequestEventArgs( Issue issue, Func<Issue, Issue, bool> predicate = null )
		{
			Issue = issue;

			RelationPredicate = predicate;
		}

		#endregion Constructors

		#region Instance Properties

		public Issue Issue { get; }
		public Func<Issue, bool> RegularPredicate { get; }
		public Func<Issue, Issue, bool> RelationPredicate { get; }

		#endregion Instance Properties
	}
}
