/*
 * Code-behind for a user control whose constructor only calls InitializeComponent to build it from
 * markup.
 */
using System.Windows.Controls;
using Microsoft.Win32;

namespace Quaneren.Presentation.Core.AutomaticCleanup
{
	public partial class AutomaticReplacementView : UserControl
	{
		public AutomaticReplacementView()
		{
			InitializeComponent();
		}
	}
}
