/*
 * Code-behind for a user control that only builds itself from markup.
 */
using System.Windows.Controls;
using Quaneren.Core;

namespace Quaneren.Presentation.Core.AutomaticCleanup
{
	public partial class Processes : UserControl
	{
		public Processes()
		{
			InitializeComponent();
		}
	}
}
