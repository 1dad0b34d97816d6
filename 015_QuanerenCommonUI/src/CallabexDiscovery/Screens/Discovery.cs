/*
 * Abstract base for discovery wizard screens that keeps the discovery host for subclasses. It
 * always allows cancelling and turns a cancel into a close request with false. It also holds a
 * validity flag, true by default, that is re-announced each time the screen is shown.
 * Multi-selection stays off unless a subclass overrides CanMultiSelect.
 */
using System.Linq.Expressions;
using Quaneren.Core;
using GalaSoft.MvvmLight;

namespace Quaneren.Common.UI.CallabexDiscovery.Screens
{
	/// <summary>
	/// Base class for CALLABEX discovery screens.
	/// </summary>
	public abstract class Discovery : Quaneren.Common.UI.WizardFramework.Screen
	{
		protected Discovery(ICallabexDiscoveryHost callabexDiscoveryHost)
		{
			CallabexDiscoveryHost = callabexDiscoveryHost;
		}

		public override bool CanCancel
		{
			get { return true; }
		}

		protected override void Cancel()
		{
			OnCloseRequested(false);
		}

		private bool _validScreenState = true;

		public override void OnScreenShown(bool newScreen)
		{
			RaisePropertyChanged(() => ValidScreenState);
			base.OnScreenShown(newScreen);
		}

		public virtual bool ValidScreenState
		{
			get { return _validScreenState; }
			set {  Set(() => ValidScreenState, ref _validScreenState, value); }
		}

		protected ICallabexDiscoveryHost CallabexDiscoveryHost { get; }

		public virtual bool CanMultiSelect
		{
			get { return false; }
		}
	}
}
