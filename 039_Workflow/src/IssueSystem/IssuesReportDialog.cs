/*
 * Shows an issues report window owned by the main window, with a fresh context built from the
 * issues and event-argument functions. When the window closes, the handler detaches itself and
 * calls Cleanup on the context, provided the data context still holds one.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Workflow.Composition;

namespace Workflow.IssueSystem
{
	public static class IssuesReportDialog
	{
		#region Private/Internal Methods

		private static void Window_Closed( object sender, EventArgs e )
		{
			var window = (IssuesReportWindow)sender;

			window.Closed -= Window_Closed;

			if( window.DataContext is IssuesReportWindowContext context ) context.Cleanup();
		}

		#endregion Private/Internal Methods

		#region Instance Methods

		public static void Show
			( IEnumerable<Issue> issues, Dictionary<Type, IssueEventArgumentFunction> eventArgumentFunctions )
		{
			var context = new IssuesReportWindowContext( issues, eventArgumentFunctions );

			var radDialog = new IssuesReportWindow
			{
				DataContext = context,
				Owner = ApplicationContainer.MainWindow,
			};

			radDialog.Closed += Window_Closed;

			radDialog.Show();
		}

		#endregion Instance Methods
	}
}
