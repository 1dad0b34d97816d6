/*
 * Code-behind that loads the XAML layout for the list of notches.
 */
using System.Reflection;
using System.Windows.Controls;

namespace Quaneren.Presentation.Pattern.Elements.Shared
{
	[Obfuscation(Exclude = true)]
	public partial class NotchesView : UserControl
	{
		public NotchesView()
		{
			InitializeComponent();
		}
	}
}
