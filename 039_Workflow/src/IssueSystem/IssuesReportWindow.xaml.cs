using Quaneren.Presentation.Core.Controls;

namespace Workflow.IssueSystem
{
	public partial class IssuesReportWindow : UniformWindow
	{
		#region Constructors

		/// <summary>
		/// The XAML declares no content, so everything shown comes from the DataContext.
		/// </summary>
		public IssuesReportWindow() { InitializeComponent(); }

		#endregion Constructors
	}
}
