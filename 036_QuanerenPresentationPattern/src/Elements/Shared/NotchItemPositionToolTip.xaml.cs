/*
 * Code-behind that loads the XAML layout for the notch position tooltip.
 */
using System.Windows;
using System.Windows.Controls;

namespace Quaneren.Presentation.Pattern.Elements.Shared
{
	public partial class NotchItemPositionToolTip : UserControl
	{
		public NotchItemPositionToolTip()
		{
			InitializeComponent();
		}
	}
}
