/*
 * Code-behind for a user control whose constructor only builds it from its markup.
 */
using System.Windows.Controls;

namespace Quaneren.Presentation.Core.AutomaticCleanup
{
	public partial class AngleUnitsLabel : UserControl
	{
		public AngleUnitsLabel()
		{
			InitializeComponent();
		}
	}
}
