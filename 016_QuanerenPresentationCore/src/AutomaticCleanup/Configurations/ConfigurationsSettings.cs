/*
 * Editable view model for the configurations dialog, wrapping each stored configuration in a
 * ConfigurationSettings. It watches the EnabledChanged events of the current configuration's
 * settings, so Simple Optimize and the other cleanup groups cannot both be enabled. It adds
 * configurations by copying an existing one and removes unlocked ones. ImmutableConfigurations
 * turns the edited list back into AutomaticReplacementConfiguration objects, and ExitCommand
 * raises CloseRequested.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using Quaneren.Core;
using Quaneren.Core.PatternOptimizationEngine;
using GalaSoft.MvvmLight.CommandWpf;
using Quaneren.Presentation.Core.AutomaticCleanup.SimpleOptimize;
using Quaneren.Presentation.Core.Data;

namespace Quaneren.Presentation.Core.AutomaticCleanup.Configurations
{
	[Obfuscation(Exclude = true)]
	public class ConfigurationsSettings : AutomaticCleanupSettingsBase
	{
		ConfigurationSettings _currentConfiguration;

		/// <inheritdoc />
		public ConfigurationsSettings(IPresentationUnitSettings settingsSource, AutomaticReplacementConfigurationsSettings data)
			: base(settingsSource, false, true)
		{
			// The setter accepts null and only hooks handlers for a non-null value.
			CurrentConfiguration = null;
			Configurations = new ObservableCollection<ConfigurationSettings>();

			var currentConfig = data.CurrentConfiguration;

			foreach (var configuration in data.Configurations)
			{
				var newConfig = new ConfigurationSettings(settingsSource, configuration, configuration.Locked);
				Configurations.Add(newConfig);

				// The current configuration is matched by reference to the source object, not by
				// name. If there is no match, the first entry is selected.
				if (ReferenceEquals(configuration, currentConfig))
				{
					CurrentConfiguration = newConfig;
				}
			}

			if (CurrentConfiguration == null && Configurations.Count > 0)
			{
				CurrentConfiguration = Configurations[0];
			}
		}

		public ObservableCollection<ConfigurationSettings> Configurations { get; }

		public ConfigurationSettings CurrentConfiguration
		{
			get => _currentConfiguration;
			set
			{
				// Handlers on the previous configuration are detached, so only the selected
				// configuration's settings reach Settings_EnabledChanged.
				if (_currentConfiguration != null)
				{
					foreach (var setting in _currentConfiguration.AllSettings)
					{
						setting.EnabledChanged -= Settings_EnabledChanged;
					}
				}

				_currentConfiguration = value;

				if (_currentConfiguration != null)
				{
					foreach (var setting in _currentConfiguration.AllSettings)
					{
						setting.EnabledChanged += Settings_EnabledChanged;
					}
				}

				RaisePropertyChanged(() => CurrentConfiguration);
				RaisePropertyChanged(() => ConfigurationEnabled);
				RaisePropertyChanged(() => CanDeleteConfiguration);
			}
		}

		/// <summary>
		/// Handles the EnabledChanged event of the Settings control.
		/// Ensure Simple Optimize settings are mutually exclusive.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		private void Settings_EnabledChanged(object sender, EventArgs e)
		{
			// Enabling Simple Optimize turns off Filters, Breakpoints, Notches and Smoothing.
			// Enabling any other group turns Simple Optimize off.
			if (sender is SimpleOptimizeSettings simple)
			{
				if (simple.Enabled)
				{
					_currentConfiguration.Filters.Enabled = false;
					_currentConfiguration.Breakpoints.Enabled = false;
					_currentConfiguration.Notches.Enabled = false;
					_currentConfiguration.Smoothing.Enabled = false;
				}
			}
			else
			{
				// Disabling a group can raise EnabledChanged again, but with Enabled false it is
				// ignored here, so the two branches do not trigger each other.
				if (sender is AutomaticCleanupSettingsBase settings && settings.Enabled)
				{
					_currentConfiguration.SimpleSettings.Enabled = false;
				}
			}
		}

		public bool ConfigurationEnabled => _currentConfiguration != null;

		public bool CanDeleteConfiguration => _currentConfiguration != null && !_currentConfiguration.Locked;

		public Collection<AutomaticReplacementConfiguration> ImmutableConfigurations()
		{
			var result = new Collection<AutomaticReplacementConfiguration>();
			foreach (var configuration in Configurations)
			{
				var config = configuration.GetImmutable();
				result.Add(config);
			}
			return result;
		}

		/// <summary>
		/// A null source is ignored. The name is not checked against existing names.
		/// </summary>
		public void AddNewConfigurationFromCopy(string name, ConfigurationSettings oldConfiguration, bool selectConfiguration = false)
		{
			// Clone config
			if (oldConfiguration == null) return;

			var newConfig = oldConfiguration.CloneUnlocked();
			newConfig.Name = name;
			Configurations.Add(newConfig);
			RaisePropertyChanged(() => Configurations);

			// Set current config if required
			if (selectConfiguration)
			{
				CurrentConfiguration = newConfig;
			}
		}
		
		public void RemoveConfiguration(ConfigurationSettings config)
		{
			if (config == null || config.Locked) return;
			
			var selected = false;
			// The selection is cleared before removal so its handlers are detached first.
			if (ReferenceEquals(config, CurrentConfiguration))
			{
				selected = true;
				CurrentConfiguration = null;
			}
	
			Configurations.Remove(config);
			
			if (selected && Configurations.Count > 0)
			{
				// If no configuration is named "Default", GetConfig returns null and nothing stays
				// selected.
				CurrentConfiguration = GetConfig("Default");
			}
		}

		private ConfigurationSettings GetConfig(string name)
		{
			return Configurations.FirstOrDefault(c => c.Name == name);
		}

		public event EventHandler CloseRequested;
		private void OnCloseRequested()
		{
			var handler = CloseRequested;
			handler?.Invoke(this, new EventArgs());
		}

		RelayCommand _exitCommand;

		/// <summary>
		/// The command is created on first access and reused afterwards.
		/// </summary>
		public RelayCommand ExitCommand => _exitCommand ?? (_exitCommand = new RelayCommand(Exit, false));

		private void Exit() 
		{
			OnCloseRequested();
		}
	}
}
