/*
 * Carries a single read-only flag, UseTrial, fixed by the constructor.
 */
namespace Quaneren.Common.UI.Security
{
	internal sealed class PluginTrialDialogResult
	{
		public PluginTrialDialogResult( bool useTrial )
		{
			UseTrial = useTrial;
		}

		public bool UseTrial { get; }
	}
}
