using System;
using System.Windows;
using Quaneren.Presentation.Core.Controls;

namespace Workflow.IssueSystem
{
	public partial class IssuesReportWindow : UniformWindow
	{
		#region Constructors

		public IssuesReportWindow() { InitializeComponent(); }

		#endregion Constructors

		/// <summary>
		/// The report asks for the window to come forward once every issue is resolved, and to
		/// close when its countdown ends.
		/// </summary>
		private void IssuesReportWindow_DataContextChanged( object sender, DependencyPropertyChangedEventArgs e )
		{
			if( e.OldValue is IssuesReportWindowContext oldContext )
			{
				oldContext.ActivateWindowRequested -= Context_ActivateWindowRequested;
				oldContext.CloseWindowRequested -= Context_CloseWindowRequested;
			}

			if( e.NewValue is IssuesReportWindowContext newContext )
			{
				newContext.ActivateWindowRequested += Context_ActivateWindowRequested;
				newContext.CloseWindowRequested += Context_CloseWindowRequested;
			}
		}

		private void Context_ActivateWindowRequested( object sender, EventArgs e ) { Activate(); }

		private void Context_CloseWindowRequested( object sender, EventArgs e ) { Close(); }
	}
}
