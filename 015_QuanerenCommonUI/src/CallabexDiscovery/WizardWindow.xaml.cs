/*
 * Loads the wizard window markup; PromptForDevice supplies its context.
 */
using Quaneren.Presentation.Core.Controls;

namespace Quaneren.Common.UI.CallabexDiscovery
{
    public partial class WizardWindow : UniformWindow
	{
		public WizardWindow()
		{
			InitializeComponent();
		}
	}
}
