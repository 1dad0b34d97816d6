/*
 * Backs the activation-key window: it validates the typed key, formats it and hands it to
 * SubscriptionUi to unlock the rights object it was given. ShowDialog creates the view model,
 * binds it to an ActivationKeyWindow owned by the caller, and records the owner before showing the
 * window, because applying the key passes that owner on. Each ActivationKey assignment is trimmed
 * and revalidated. The apply command can run only while the stored key is valid.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Media;
using Quaneren.Core;
using Quaneren.Presentation.Core.MarkupExtensions;
using GalaSoft.MvvmLight.CommandWpf;

namespace Quaneren.Common.UI.Security
{
	public class ActivationKeyDialog : ObservableObject, IServiceProvider
	{
		private readonly RightsManagementUIBase _rights;
		private Window _ownerWindow;
		private string _activationKey;
		private bool _isActivationKeyValid;
		private RelayCommand _applyActivationKeyCommand;

		public ActivationKeyDialog(RightsManagementUIBase rights)
		{
			_rights = rights;
		}

		/// <summary>
		/// This object is passed as the IServiceProvider context, and its GetService returns null
		/// for every request.
		/// </summary>
		public ImageSource Icon => BindImageExtension.Get(_rights.ImageName, 16, 16, this) as ImageSource;

		public string ActivationKey
		{
			get { return _activationKey; }
			set
			{
				Set(() => ActivationKey, ref _activationKey, value.Trim());
				IsActivationKeyValid = ValidateActivationKey(_activationKey);
			}
		}


		public bool IsActivationKeyValid
		{
			get { return _isActivationKeyValid; }
			private set { Set(() => IsActivationKeyValid, ref _isActivationKeyValid, value); }
		}

		private static bool ValidateActivationKey(string input)
		{
			if (string.IsNullOrWhiteSpace(input))
			{
				return false;
			}

			// Accepts four groups of four ASCII letters or digits, with each dash between groups
			// optional, so a key is 16 characters with no dashes or up to 19 with all three.
			var regex = new Regex("^[a-zA-Z0-9]{4}-?[a-zA-Z0-9]{4}-?[a-zA-Z0-9]{4}-?[a-zA-Z0-9]{4}$");
			return regex.IsMatch(input);
		}

		private string GetFormattedKey()
		{
			string result = _activationKey;

			// add in the dashes at regular intervals as needed
			for (int i = 4; i < result.Length; i += 5) // every 5th char,
			{
				if (result[i] != '-')
				{
					result = result.Insert(i, "-"); // add a dash
				}
			}

			return result;
		}

		public RelayCommand ApplyActivationKeyCommand => _applyActivationKeyCommand ?? (_applyActivationKeyCommand = new RelayCommand(ApplyActivationKey, CanApplyActivationKey));

		private void ApplyActivationKey()
		{
			SubscriptionUi.RequestUnlockWithActivationKey(_ownerWindow, _rights, GetFormattedKey());
		}

		private bool CanApplyActivationKey()
		{
			return IsActivationKeyValid;
		}

		public object GetService(Type serviceType)
		{
			return null;
		}

		public static void ShowDialog(Window owner, RightsManagementUIBase rights)
		{
			var vm = new ActivationKeyDialog(rights);

			var window = new ActivationKeyWindow
			{
				Owner = owner,
				DataContext = vm
			};

			// Set after the window is created but before it opens, so ApplyActivationKey has the
			// owner by the time the user can run it.
			vm._ownerWindow = owner;
			window.ShowDialog();
		}
	}
}
