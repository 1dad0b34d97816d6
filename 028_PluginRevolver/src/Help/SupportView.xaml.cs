/*
 * Code-behind for the support view; the constructor only loads the XAML-defined content through
 * InitializeComponent.
 */
using System.CodeDom.Compiler;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Diagnostics.CodeAnalysis;

namespace Plugin.Revolver.Help
{
	/// <summary>
	/// Interaction logic for SupportView.xaml
	/// </summary>
	public partial class SupportView : UserControl
	{
		public SupportView()
		{
			this.InitializeComponent();
		}
	}
}
