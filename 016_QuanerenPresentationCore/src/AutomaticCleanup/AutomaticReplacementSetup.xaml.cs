/*
 * Code-behind for a UniformWindow whose constructor only builds the window from its markup.
 */
using Quaneren.Core;
using Quaneren.Presentation.Core.Controls;

namespace Quaneren.Presentation.Core.AutomaticCleanup
{
	public partial class AutomaticReplacementSetup : UniformWindow
	{
		public AutomaticReplacementSetup()
		{
			InitializeComponent();
		}
	}
}
