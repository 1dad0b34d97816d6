/*
 * Acts as the view model of the permission settings window. It copies the current flags from
 * AppSettings, tracks both password boxes through commands, and derives PasswordsMatch, the
 * mismatch visibility and CanAccept. ShowDialog writes the flags, the switch and a salted hash
 * back only when the window returns true, and then raises the settings' change event.
 */
using System.Windows;
using System.Windows.Controls;
using Quaneren.Core;
using Quaneren.Security;
using GalaSoft.MvvmLight.CommandWpf;

namespace Quaneren.PatternSmith.Permissions
{
	public class PermissionSettingsDialog : ObservableObject
	{
		private string _password;
		private string _confirmPassword;
		private bool _usePassword;

		private RelayCommand<RoutedEventArgs> _passwordChangedCommand;
		private RelayCommand<RoutedEventArgs> _confirmPasswordChangedCommand;

		private bool _passwordsMatch = true;

		/// <summary>
		/// Edits here leave AppSettings untouched until ShowDialog accepts them. The switch is
		/// written straight to its field, skipping the setter, so PasswordsMatch keeps its initial
		/// true. The passwords start null, so a dialog opened with the switch on cannot be accepted
		/// until both boxes are filled again.
		/// </summary>
		public PermissionSettingsDialog()
		{
			PermissionSettings settings = AppSettings.Default.PermissionSettings;

			AllowEditingPatterns = settings.AllowEditingPatterns;
			AllowAddingPatterns = settings.AllowAddingPatterns;
			AllowRemovingPatterns = settings.AllowRemovingPatterns;
			AllowChangingPatternLocation = settings.AllowChangingPatternLocation;
			AllowProjectSaving = settings.AllowProjectSaving;
			AllowNestingPatterns = settings.AllowNestingPatterns;
			AllowChangingCopyProperties = settings.AllowChangingCopyProperties;
			AllowChangingNestProperties = settings.AllowChangingNestProperties;
			AllowProActiveSettings = settings.AllowProActiveSettings;
			_usePassword = settings.UsePassword;
		}

		public bool AllowEditingPatterns { get; set; }
		public bool AllowAddingPatterns { get; set; }
		public bool AllowRemovingPatterns { get; set; }
		public bool AllowChangingPatternLocation { get; set; }
		public bool AllowProjectSaving { get; set; }
		public bool AllowNestingPatterns { get; set; }
		public bool AllowChangingCopyProperties{ get; set; }
		public bool AllowChangingNestProperties { get; set; }
		public bool AllowProActiveSettings { get; set; }
		
		public bool UsePassword
		{
			get => _usePassword;
			// Turning the switch on rechecks the typed passwords; turning it off forces
			// PasswordsMatch to true, which hides the warning.
			set
			{
				Set(() => UsePassword, ref _usePassword, value);

				if(_usePassword)
				{
					PasswordsMatch = CheckPasswordsMatch();
				}
				else
				{
					PasswordsMatch = true;
				}
			}
		}

		public RelayCommand<RoutedEventArgs> PasswordChangedCommand => _passwordChangedCommand ??
			(_passwordChangedCommand = new RelayCommand<RoutedEventArgs>(PasswordChanged));

		/// <summary>
		/// PasswordBox.Password is not bindable, so the command takes the event arguments and reads
		/// the text from their Source, which must be a PasswordBox or the cast throws.
		/// </summary>
		private void PasswordChanged(RoutedEventArgs args)
		{
			_password = ((PasswordBox) args.Source).Password;
			PasswordsMatch = CheckPasswordsMatch();
		}

		public RelayCommand<RoutedEventArgs> ConfirmPasswordChangedCommand => _confirmPasswordChangedCommand ??
			(_confirmPasswordChangedCommand = new RelayCommand<RoutedEventArgs>(ConfirmPasswordChanged));

		private void ConfirmPasswordChanged(RoutedEventArgs args)
		{
			_confirmPassword = ((PasswordBox) args.Source).Password;
			PasswordsMatch = CheckPasswordsMatch();
		}

		public bool PasswordsMatch
		{
			get => _passwordsMatch;
			// Also raises notifications for PasswordMismatchVisibility and CanAccept, which are
			// computed from this field, so the view refreshes them.
			private set
			{
				Set(() => PasswordsMatch, ref _passwordsMatch, value);
				RaisePropertyChanged(() => PasswordMismatchVisibility);
				RaisePropertyChanged(() => CanAccept);
			}
		}

		public Visibility PasswordMismatchVisibility => GetHiddenVisibility(!_passwordsMatch);

		/// <summary>
		/// Example: the switch is on, a password is typed and the confirmation is still empty.
		/// CheckPasswordsMatch reports a match, so no warning shows, yet this returns false.
		/// </summary>
		public bool CanAccept
		{
			get
			{
				if(!_passwordsMatch)
				{
					return false;
				}

				if(_usePassword)
				{
					if(string.IsNullOrEmpty(_password) || string.IsNullOrEmpty(_confirmPassword))
					{
						return false;
					}
				}

				return true;
			}
		}

		/// <summary>
		/// An empty or unset box counts as a match, so the warning stays hidden while the user is
		/// still typing; only two filled, differing entries give false.
		/// </summary>
		private bool CheckPasswordsMatch()
		{
			if(!_usePassword)
			{
				return true;
			}

			if(string.IsNullOrEmpty(_password) || string.IsNullOrEmpty(_confirmPassword))
			{
				return true;
			}

			if(_password.Length != _confirmPassword.Length)
			{
				return false;
			}

			return _password == _confirmPassword;
		}

		public static bool ShowDialog(Window owner)
		{
			PermissionSettingsDialog dataContext = new PermissionSettingsDialog();
			PermissionSettingsWindow dialog = new PermissionSettingsWindow
			{
				DataContext = dataContext,
				Owner = owner
			};

			// The window's ShowDialog returns a nullable bool; a null result is treated as
			// cancelled.
			bool result = dialog.ShowDialog() ?? false;

			if(result)
			{
				PermissionSettings permissionSettings = AppSettings.Default.PermissionSettings;

				permissionSettings.AllowEditingPatterns = dataContext.AllowEditingPatterns;
				permissionSettings.AllowProjectSaving = dataContext.AllowProjectSaving;
				permissionSettings.AllowAddingPatterns = dataContext.AllowAddingPatterns;
				permissionSettings.AllowRemovingPatterns = dataContext.AllowRemovingPatterns;
				permissionSettings.AllowChangingPatternLocation = dataContext.AllowChangingPatternLocation;
				permissionSettings.AllowNestingPatterns = dataContext.AllowNestingPatterns;
				permissionSettings.AllowChangingCopyProperties = dataContext.AllowChangingCopyProperties;
				permissionSettings.AllowChangingNestProperties = dataContext.AllowChangingNestProperties;
				permissionSettings.AllowProActiveSettings = dataContext.AllowProActiveSettings;
				permissionSettings.UsePassword = dataContext._usePassword;

				// A hash of the new password is made with the stored salt only when the switch is
				// on; with the switch off, the previous hash stays stored but HasActivePassword
				// reports false.
				if(dataContext._usePassword)
				{
					permissionSettings.PasswordHash = HashUtilities.GenerateHash(AppSettings.Default.PermissionSettings.PasswordSalt, dataContext._password);
				}

				permissionSettings.InvokePermissionSettingsChanged();
			}

			// The plain passwords are cleared whether the dialog was accepted or cancelled.
			dataContext._password = null;
			dataContext._confirmPassword = null;

			return result;
		}
	}
}
