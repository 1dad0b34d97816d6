/*
 * Code-behind for the help view; the constructor only loads the XAML-defined content through
 * InitializeComponent.
 */
using System.CodeDom.Compiler;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Diagnostics.CodeAnalysis;

namespace Plugin.Revolver.Help
{
	/// <summary>
	/// Interaction logic for HelpView.xaml
	/// </summary>
	public partial class HelpView : UserControl
	{
		public HelpView()
		{
			this.InitializeComponent();
		}
	}
}
