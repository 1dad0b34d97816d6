/*
 * Asks the user for a password, checks it against a stored salt and hash, and tells the caller
 * whether it matched. ShowDialog first refuses hashes that are not FIPS-compatible when the system
 * allows only FIPS algorithms, then shows a PasswordWindow bound to a new view model. The password
 * reaches the view model through PasswordChangedCommand on each change. EnterPasswordCommand
 * checks it and either raises CloseRequested with true or shows an error. Once the window closes,
 * the held password is cleared.
 */
using System;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;
using Quaneren.Common.UI.Properties;
using Quaneren.Core;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Actions;
using Quaneren.Security;
using GalaSoft.MvvmLight.CommandWpf;

namespace Quaneren.Common.UI.Security
{
	public class PasswordDialog : ObservableObject
	{
		private readonly int _salt;
		private readonly string _passwordHash;
		private string _password;
		private RelayCommand<RoutedEventArgs> _passwordChangedCommand;
		private RelayCommand _enterPasswordCommand;
		private bool _isShowingErrorMessage;
		private string _errorMessage;

		public PasswordDialog(string prompt, int salt, string passwordHash)
		{
			Prompt = prompt;
			_salt = salt;
			_passwordHash = passwordHash;
		}

		public string Prompt { get; }

		public RelayCommand<RoutedEventArgs> PasswordChangedCommand => _passwordChangedCommand ?? (_passwordChangedCommand = new RelayCommand<RoutedEventArgs>(PasswordChanged));
		/// <summary>
		/// PasswordBox.Password is not a dependency property and cannot be bound, so the value is
		/// read from the event source; the command parameter must be a RoutedEventArgs whose Source
		/// is a PasswordBox.
		/// </summary>
		private void PasswordChanged(RoutedEventArgs args) => _password = ((PasswordBox) args.Source).Password;

		public RelayCommand EnterPasswordCommand => _enterPasswordCommand ?? (_enterPasswordCommand = new RelayCommand(EnterPassword));
		private void EnterPassword()
		{
			try
			{
				if (HashUtilities.ValidateHash(_salt, _password, _passwordHash))
				{
					// A match clears any earlier error before asking the window to close.
					IsShowingErrorMessage = false;
					ErrorMessage = "";
					CloseRequested?.Invoke(this, new CloseWindowEventArgs(true));
				}
				else
				{
					IsShowingErrorMessage = true;
					ErrorMessage = Resources.IncorrectPassword;
				}
			}
			catch (FipsEnabledException)
			{
				// A FipsEnabledException from the check shows the same FIPS message that
				// ShowDialog uses, instead of propagating.
				IsShowingErrorMessage = true;
				ErrorMessage = Resources.UnableToDecryptPasswordFipsEnabled;
			}
		}

		public bool IsShowingErrorMessage
		{
			get { return _isShowingErrorMessage; }
			private set { Set(() => IsShowingErrorMessage, ref _isShowingErrorMessage, value); }
		}

		public string ErrorMessage
		{
			get { return _errorMessage; }
			private set { Set(() => ErrorMessage, ref _errorMessage, value); }
		}

		public static bool ShowDialog(Window owner, string prompt, int salt, string passwordHash)
		{
			if (HashUtilities.IsHashFipsCompatible(passwordHash) == false && CryptoConfig.AllowOnlyFipsAlgorithms)
			{
				// error: password was stored encrypted in a non-fips-compatible way, and FIPS mode is enabled
				UniformMessageBox.ShowError(Resources.UnableToDecryptPasswordFipsEnabled);
				return false;
			}

			var vm = new PasswordDialog(prompt, salt, passwordHash);
			var window = new PasswordWindow {DataContext = vm, Owner = owner};
			// A null dialog result counts as not validated.
			var validated = window.ShowDialog() ?? false;
			// The typed password is dropped from the view model once the dialog returns, whatever
			// the outcome.
			vm._password = null;
			return validated;
		}

		public event EventHandler<CloseWindowEventArgs> CloseRequested;
	}
}
