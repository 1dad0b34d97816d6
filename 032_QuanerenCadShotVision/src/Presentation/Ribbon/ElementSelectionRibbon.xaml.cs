/*
 * Code-behind whose constructor only loads the XAML markup through InitializeComponent.
 */
using ActiproSoftware.Windows.Controls.Ribbon;
using System.Windows;

namespace Quaneren.CadShotVision.Presentation.Ribbon
{
	public partial class ElementSelectionRibbon
	{
		public ElementSelectionRibbon()
		{
			InitializeComponent();
		}
	}
}
