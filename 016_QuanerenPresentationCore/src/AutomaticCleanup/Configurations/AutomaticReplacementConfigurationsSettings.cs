/*
 * Keeps the list of Auto Replace configurations, built from an XML file under the common
 * application data path and from an XML resource embedded in the assembly. On load, the embedded
 * entries are merged ahead of the user's entries, and breakpoint angles are converted from the
 * stored degrees to radians. On save, a degree copy is written back. The current configuration's
 * name is stored with the list and saved whenever it changes. SettingsManager's
 * AutoReplaceConfigurationChanged event triggers a full reload. ShowSettingsDialog replaces the
 * list with the dialog's results.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Windows;
using System.Xml;
using Quaneren.Core;
using Quaneren.Core.IO;
using Quaneren.Core.Mathematics;
using Quaneren.Core.PatternOptimizationEngine;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.Properties;

namespace Quaneren.Presentation.Core.AutomaticCleanup.Configurations
{
	[Obfuscation(Exclude = true)]
	public class AutomaticReplacementConfigurationsSettings : ObservableObject
	{
		public const string FileName = "AutoReplace.xml";
		/// <summary>
		/// The configuration the command line's /optimize runs on loaded projects: the one this class selects by default.
		/// </summary>
		public const string OptimizationOnLoadName = "Default";
		/// <summary>
		/// This is static, so every instance shares it. SaveConfigFile switches it to the common
		/// documents folder when the folder cannot be created, and FilePath then points there for
		/// all later loads and saves.
		/// </summary>
		private static string _autoReplacePath = Constants.QuanerenCommonApplicationDataPath;

		/// <summary>
		/// Holds the radian-form configurations plus the current name. Configurations is rebuilt
		/// from it, and CurrentConfiguration writes its name back here.
		/// </summary>
		private AutomaticReplacemantConfigurations _data;
		private ObservableCollection<AutomaticReplacementConfiguration> _configurations;
		private AutomaticReplacementConfiguration _currentConfiguration;

		/// <inheritdoc />
		public AutomaticReplacementConfigurationsSettings()
		{
			LoadConfigFile();

			SettingsManager.AutoReplaceConfigurationChanged += SettingsManager_OnAutoReplaceConfigurationChanged;
		}

		/// <summary>
		/// Called when [auto replace configuration changed].
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The e.</param>
		private void SettingsManager_OnAutoReplaceConfigurationChanged(object sender, EventArgs e)
		{
			LoadConfigFile();
		}

		public static string FilePath => Path.Combine(_autoReplacePath, FileName);

		public ObservableCollection<AutomaticReplacementConfiguration> Configurations
		{
			get => _configurations;
			private set
			{
				if (_configurations == value) return;
				_configurations = value;
				RaisePropertyChanged(() => Configurations);
			}
		}

		public AutomaticReplacementConfiguration CurrentConfiguration
		{
			get => _currentConfiguration;
			set
			{
				if (_currentConfiguration == value) return;
				_currentConfiguration = value;
				RaisePropertyChanged(() => CurrentConfiguration);

				// Update current config name
				var oldName = _data.CurrentConfigName;
				// A change of selected name is persisted at once. A new object with the same name
				// does not cause a save.
				_data.CurrentConfigName = value?.Name;

				if (!string.Equals(oldName, _data.CurrentConfigName))
				{
					SaveConfigFile();
				}
			}
		}

		/// <summary>
		/// Sets the currentConfiguration.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <returns><c>true</c> if configuration found, <c>false</c> otherwise.</returns>
		public bool SetCurrentConfiguration(string name)
		{
			var configurationFound = false;
			// Matching is by exact name, and the first match wins. With a null or empty list, or
			// no match, the result is false and the current configuration stays as it was.
			if (ConfigurationsAvailable)
			{
				foreach (var configuration in Configurations)
				{
					if (configuration.Name != name) continue;
					configurationFound = true;
					CurrentConfiguration = configuration;
					break;
				}
			}

			return configurationFound;
		}

		public bool ConfigurationsAvailable => Configurations != null && Configurations.Count > 0;

		public void SaveConfigFile()
		{
			// If the folder cannot be created, the save falls back to the common documents folder
			// instead of failing.
			if (!Directory.Exists(_autoReplacePath))
			{
				try
				{
					CommonFolderAccess.CreateFolders(_autoReplacePath);
				}
				catch (Exception)
				{
					_autoReplacePath = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments);
				}
			}

			// When _data is null, null itself is serialized.
			var data = _data;
			if (_data != null)
			{
				// Degree copies are built so the in-memory radian objects stay unchanged. For
				// example, a corner angle of π/2 is written as 90.
				var radianConfigurations = new List<AutomaticReplacementConfiguration>();
				foreach (var configuration in _data.Configurations)
				{
					var breaks = configuration.Breakpoints;
					var radianConfig = new AutomaticReplacementConfiguration(
						configuration.Name,
						configuration.Locked,
						configuration.Notches,
						configuration.Smoothing, 
						configuration.Filters,
						new AutomaticReplacementBreakpoints(
							breaks.Enabled,
							CallabexMath.ToDegrees(breaks.TransitionAngle),
							CallabexMath.ToDegrees(breaks.CornerAngle),
							CallabexMath.ToDegrees(breaks.AbsoluteCorner),
							breaks.Transitions,
							breaks.SoftCorners,
							breaks.HardCorners),
						configuration.Simple
					);

					radianConfigurations.Add(radianConfig);
				}

				data = new AutomaticReplacemantConfigurations(_data.CurrentConfigName, radianConfigurations);
			}

			try
			{
				// FileMode.Create replaces any existing file.
				using (var result = FileUtilities.CallabexOpenStream(FilePath, FileMode.Create, FileAccess.ReadWrite))
				{
					var serializer = new DataContractSerializer(typeof(AutomaticReplacemantConfigurations));
					serializer.WriteObject(result.Stream, data);
				}
			}
			catch (IOException exc)
			{
				// Save errors are reported in a message box and never rethrown to the caller.
				UniformMessageBox.ShowError("I/O error saving Auto Replace configurations:\n" + exc.Message);
			}
			catch (SerializationException exc)
			{
				UniformMessageBox.ShowError("Error saving Auto Replace configurations:\n" + exc.Message);
			}
			catch (Exception exc)
			{
				UniformMessageBox.ShowError("Internal error while saving Auto Replace configurations:\n" + exc.Message);
			}
		}

		public void LoadConfigFile()
		{
			AutomaticReplacemantConfigurations custom = null, embedded;

			// Any deserialization failure leaves custom null, so a corrupt file is ignored in
			// favour of the embedded set.
			if (File.Exists(FilePath))
			{
				using (var result = FileUtilities.CallabexOpenStream(FilePath, FileMode.Open, FileAccess.ReadWrite))
				{
					var reader = XmlDictionaryReader.CreateTextReader(result.Stream, new XmlDictionaryReaderQuotas());
					var ser = new DataContractSerializer(typeof(AutomaticReplacemantConfigurations));
					try
					{
						custom = (AutomaticReplacemantConfigurations)ser.ReadObject(reader, true);
					}
					catch (SerializationException)
					{
						custom = null;
					}
					catch (Exception)
					{
						custom = null;
					}
					finally
					{
						reader.Close();
					}
				}
			}

			// The embedded set is always read. Its entries are the built-in configurations that
			// the merge below places first.
			using (var stringReader = new StringReader(Resources.AutomaticCleanupConfig))
			{
				var reader = XmlReader.Create(stringReader);
				var ser = new DataContractSerializer(typeof(AutomaticReplacemantConfigurations));
				try
				{
					embedded = (AutomaticReplacemantConfigurations)ser.ReadObject(reader, true);
				}
				catch (SerializationException)
				{
					embedded = null;
				}
				catch (Exception)
				{
					embedded = null;
				}
			}

			if (custom == null)
			{
				_data = embedded;
			}
			else if (embedded == null)
			{
				_data = custom;
			}
			else
			{
				// Each embedded entry removes a custom entry that AutomaticReplaceConfigComparer
				// matches, then goes in at the next front position. With embedded [A,B] and custom
				// [X,B2,Y], where B2 matches B, the result is [A,B,X,Y]. The custom file's current
				// name is kept.
				var customConfigs = new List<AutomaticReplacementConfiguration>(custom.Configurations);
				var embeddedConfigs = new List<AutomaticReplacementConfiguration>(embedded.Configurations);

				var index = 0;
				foreach (var e in embeddedConfigs)
				{
					var oldIdx = customConfigs.IndexOf(e, new AutomaticReplaceConfigComparer());
					if (oldIdx >= 0)
					{
						customConfigs.RemoveAt(oldIdx);
					}

					customConfigs.Insert(index, e);
					index++;
				}

				_data = new AutomaticReplacemantConfigurations(custom.CurrentConfigName, customConfigs);
			}

			// The file and the resource hold degrees, and the rest of the program gets radians.
			if (_data != null)
			{
				var radianConfigurations = new List<AutomaticReplacementConfiguration>();
				foreach (var configuration in _data.Configurations)
				{
					var breaks = configuration.Breakpoints; 
					var radianConfig = new AutomaticReplacementConfiguration(
						configuration.Name,
						configuration.Locked,
						configuration.Notches,
						configuration.Smoothing, 
						configuration.Filters,
						new AutomaticReplacementBreakpoints(
							breaks.Enabled,
							CallabexMath.ToRadians(breaks.TransitionAngle),
							CallabexMath.ToRadians(breaks.CornerAngle),
							CallabexMath.ToRadians(breaks.AbsoluteCorner),
							breaks.Transitions,
							breaks.SoftCorners, 
							breaks.HardCorners),
						configuration.Simple
					);

					radianConfigurations.Add(radianConfig);
				}

				_data = new AutomaticReplacemantConfigurations(_data.CurrentConfigName, radianConfigurations);
			}

			// The current configuration is chosen in this order: the stored name, then "Default",
			// then the first entry, then null. The CurrentConfiguration setter saves the file if
			// the chosen name differs from the stored one.
			bool haveCurrentConfig = false;

			if (_data == null)
			{
				Configurations = null;
			}
			else
			{
				Configurations = new ObservableCollection<AutomaticReplacementConfiguration>(_data.Configurations);
				haveCurrentConfig = SetCurrentConfiguration(_data.CurrentConfigName);
			}

			if (!haveCurrentConfig)
			{
				if (!SetCurrentConfiguration("Default"))
				{
					CurrentConfiguration = ConfigurationsAvailable ? Configurations[0] : null;
				}
			}

			// On first run this writes the merged set so the file exists for later edits.
			if (!File.Exists(FilePath))
			{
				SaveConfigFile();
			}
		}

		public void ShowSettingsDialog(Window ownerWindow, IPresentationUnitSettings unitSettings, string helpUrl)
		{
			var settingsDialog = new AutomaticReplacementDialog();
			// A cancelled dialog leaves the configurations and the file untouched.
			if (!settingsDialog.ShowDialog(ownerWindow, unitSettings, this, helpUrl))
			{
				return;
			}

			// The stored name starts as "Default". Selecting the dialog's chosen configuration
			// below updates it through the CurrentConfiguration setter.
			_data = new AutomaticReplacemantConfigurations("Default", settingsDialog.Results);

			Configurations = new ObservableCollection<AutomaticReplacementConfiguration>(_data.Configurations);
			if (!SetCurrentConfiguration(settingsDialog.CurrentConfigurationName))
			{
				if (!SetCurrentConfiguration("Default"))
				{
					CurrentConfiguration = ConfigurationsAvailable ? Configurations[0] : null;
				}
			}
			// The file is saved even when the selection did not change, because the list itself
			// may have been edited.
			SaveConfigFile();
		}
	}
}
