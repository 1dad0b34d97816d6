/*
 * Code-behind for this ribbon: its constructor only builds the XAML-defined content through
 * InitializeComponent.
 */
using System.Windows;
using ActiproSoftware.Windows.Controls.Ribbon;

namespace Quaneren.CadShotVision.Presentation.Ribbon
{
	public partial class PerimeterConfirmationRibbon
	{
		public PerimeterConfirmationRibbon()
		{
			InitializeComponent();
		}
	}
}
