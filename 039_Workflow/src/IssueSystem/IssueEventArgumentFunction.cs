using System;
using System.Collections.ObjectModel;

namespace Workflow.IssueSystem
{
	/// <summary>
	/// Finds the issue that the arguments of an IssueResolved event refer to, or null.
	/// </summary>
	public delegate Issue IssueEventArgumentFunction( ObservableCollection<Issue> issues, EventArgs e );
}
