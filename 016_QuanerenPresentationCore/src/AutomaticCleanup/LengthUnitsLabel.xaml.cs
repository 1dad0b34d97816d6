/*
 * Code-behind for a user control that only builds itself from markup.
 */
using System.Windows.Controls;

namespace Quaneren.Presentation.Core.AutomaticCleanup
{
	public partial class LengthUnitsLabel : UserControl
	{
		public LengthUnitsLabel()
		{
			InitializeComponent();
		}
	}
}
