/*
 * Presents a fixed snapshot of one feature's unlock state for display: status text, remaining
 * trial uses, a name and a 16 by 16 image. All values come from the constructor and never change
 * afterwards. The second constructor reads the trial-support flag from the UnlockableFeature
 * itself.
 */
using Quaneren.Core;
using Quaneren.Security;

namespace Quaneren.Common.UI.Security
{
	public class UnlockableFeatureContext : IContextWithBindImage
	{
		private readonly bool _featureSupportsTrialUsages;
		private readonly bool _isUnlocked;
		private readonly bool _isSubscriptionBased;
		private readonly int _trialUsages;
		private readonly DisableableFeature _feature;

		public UnlockableFeatureContext(DisableableFeature feature, bool isUnlocked, bool supportsTrialUsages, int remainingTrialUsages, bool isSubscriptionBased)
		{
			_feature = feature;
			_isUnlocked = isUnlocked;
			_featureSupportsTrialUsages = supportsTrialUsages;
			_trialUsages = remainingTrialUsages;
			_isSubscriptionBased = isSubscriptionBased;
		}

		public UnlockableFeatureContext(UnlockableFeature feature, bool isUnlocked, int remainingTrialUsages, bool isSubscriptionBased)
			: this(feature, isUnlocked, feature.SupportsTrialUsages, remainingTrialUsages, isSubscriptionBased)
		{
		}

		/// <summary>
		/// Any locked feature shows the plugin-unavailable text, whatever the reason it is locked.
		/// </summary>
		public string Status => _isUnlocked ? SecurityStrings.UnlockStatusActivated : SecurityStrings.UnlockStatusPluginUnavailable;

		public string TrialUsages => string.Format(SecurityResources.RemainingTrials, _trialUsages);

		/// <summary>
		/// Trial uses are shown only for a locked feature that supports them, though TrialUsages is
		/// formatted either way.
		/// </summary>
		public bool ShowTrialUsages => IsLocked && _featureSupportsTrialUsages;

		public bool IsLocked => !_isUnlocked;

		/// <summary>
		/// For a subscription feature, the subscription label is appended after a space.
		/// </summary>
		public string Name => _isSubscriptionBased ? _feature.Name + " " + SecurityStrings.UnlockTypeSubscription : _feature.Name;

		public string ImageName => _feature.ImageName;
		public int ImageWidth => 16;
		public int ImageHeight => 16;
	}
}
