using System.Windows;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using Plugin.Templates.UI.Properties;
using Plugin.Templates.UI.Settings;
using Templates.Engine.Utilities;

namespace Plugin.Templates.UI.Preferences
{
    /// <summary>
    /// The template editor's preferences. The window edits a copy of the settings; OK copies it
    /// back into the settings the editor uses, Cancel leaves them as they were.
    /// </summary>
    public class PreferencesDialog : ObservableObject
    {
        private readonly PreferencesWindow _window;
        private RelayCommand _okCommand;
        private RelayCommand _resetAllCommand;

        private PreferencesDialog(PreferencesWindow window, TemplatesSettings settings)
        {
            _window = window;
            Settings = new TemplatesSettings();
            Settings.CopyFrom(settings);
        }

        /// <summary>
        /// The copy the window edits.
        /// </summary>
        public TemplatesSettings Settings { get; }

        public ControlLabelFormat[] ControlLabelFormats { get; } =
            { ControlLabelFormat.VariableName, ControlLabelFormat.Value, ControlLabelFormat.Both };

        public RelayCommand OkCommand => _okCommand ?? (_okCommand = new RelayCommand(() => _window.DialogResult = true));

        public RelayCommand ResetAllCommand => _resetAllCommand ?? (_resetAllCommand = new RelayCommand(ResetAll));

        /// <summary>
        /// Shows the preferences over the owner; returns true when the changes were accepted and
        /// copied into <paramref name="settings"/>.
        /// </summary>
        public static bool ShowDialog(Window owner, TemplatesSettings settings)
        {
            var window = new PreferencesWindow { Owner = owner };
            var context = new PreferencesDialog(window, settings);
            window.DataContext = context;

            if (window.ShowDialog() != true)
                return false;

            // The settings source is resolved from the application, not carried by the copy.
            var source = settings.SettingsSource;
            settings.CopyFrom(context.Settings);
            if (settings.SettingsSource == null)
                settings.SettingsSource = source;
            return true;
        }

        private void ResetAll()
        {
            if (MessageBox.Show(_window, Resources.ResetAllPreferencesWarning, Resources.TemplatesPreferences,
                    MessageBoxButton.OKCancel, MessageBoxImage.Warning) != MessageBoxResult.OK)
                return;

            var source = Settings.SettingsSource;
            Settings.CopyFrom(new TemplatesSettings { SettingsSource = source });
            RaisePropertyChanged(nameof(Settings));
        }
    }
}
