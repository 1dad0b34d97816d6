/*
 * View model for a dialog that names a new configuration and picks an existing one from
 * Configurations to base it on. Setting either input re-raises CanAccept so the OK state follows
 * the user's edits, and ShowDialog opens AddConfigurationWindow bound to this object.
 */
using System.Collections.ObjectModel;
using System.Windows;
using Quaneren.Presentation.Core.PatternEditing;

namespace Quaneren.Presentation.Core.AutomaticCleanup.Configurations
{
	public class AddConfigurationDialog : FocusableObject
	{
		private ConfigurationSettings _baseConfiguration;
		private string _configurationName;

		public AddConfigurationDialog(ObservableCollection<ConfigurationSettings> configurations)
		{
			Configurations = configurations;
		}

		public ObservableCollection<ConfigurationSettings> Configurations { get; }

		public ConfigurationSettings BaseConfiguration
		{
			get => _baseConfiguration;
			set
			{
				_baseConfiguration = value;
				RaisePropertyChanged(() => CanAccept);
			}
		}

		public string ConfigurationName
		{
			get => _configurationName;
			set
			{
				_configurationName = value;
				RaisePropertyChanged(() => CanAccept);
			}
		}

		/// <summary>
		/// The name must be non-null and longer than two characters after trimming, and a base must
		/// be chosen: " ab " trims to length 2 and fails, while "abc" passes.
		/// </summary>
		public bool CanAccept => _configurationName != null && _configurationName.Trim().Length > 2 && BaseConfiguration != null;

		public bool ShowDialog(Window owner)
		{
			var window = new AddConfigurationWindow
			{
				DataContext = this,
				Owner = owner
			};

			// Focus is requested only once the window has loaded, when its bound controls exist.
			window.Loaded += (s, e) => Focus();

			// A null dialog result, such as closing without OK, counts as false.
			return window.ShowDialog() ?? false;
		}
	}
}
