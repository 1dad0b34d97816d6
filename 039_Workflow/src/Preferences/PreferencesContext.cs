/*
 * Serves as the view model of the preferences window. It exposes the interface language, the
 * theme, decimal digits per length unit and an auto nesting context. Changing the language saves
 * the setting, then may close the main window and launch a new process through static close
 * handlers. The theme property passes straight through to UniformThemeManager. The length-unit
 * dialog command is created lazily and cached in a field.
 */
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;
using System.Windows;
using Quaneren.Presentation.Core.Data;
using Quaneren.Common.UI;
using Quaneren.Common.UI.DecimalDigits;
using Quaneren.Nesting;
using GalaSoft.MvvmLight.CommandWpf;
using Quaneren.Presentation.Core;
using Workflow.Composition;
using Workflow.Properties;
using Workflow.Utilities;

namespace Workflow.Preferences
{
    using Resources = global::Workflow.Properties.Resources;

    /// <summary>
    /// ViewModel of the Preferences window.
    /// </summary>
    [Obfuscation(Exclude = true)]
    public class PreferencesContext : Quaneren.Core.ObservableObject
    {
        RelayCommand _showLengthUnitsConfigurationDialogCommand;

        #region Properties

        /// <summary>
        /// Gets or sets the selected language.
        /// </summary>
        /// <value>The selected language.</value>
        [SuppressMessage("ReSharper", "UseStringInterpolation")]
        public string SelectedLanguage
        {
            get
            {
                // Performs a reverse lookup, finding the key whose code equals the stored
                // UiCulture. First throws InvalidOperationException if no key maps to that
                // culture.
                return UiSettingsBase.LanguageCodes.Keys.First(k => UiSettingsBase.LanguageCodes[k] == AppSettings.Default.UiCulture);
            }
            set
            {
                // The old culture is captured so a restart is offered only on a real change. For
                // example, re-selecting the current language saves but prompts nothing. An unknown
                // value throws KeyNotFoundException from the indexer before anything is saved.
                var origValue = AppSettings.Default.UiCulture;

                AppSettings.Default.UiCulture = UiSettingsBase.LanguageCodes[value];
                // Saving comes before the restart prompt, so the new culture stays stored even
                // when the user declines.
                AppSettings.Default.Save();
                if (origValue != AppSettings.Default.UiCulture)
                {
                    RestartApplicationForCultureChange();
                }
            }
        }

        static void RestartApplicationForCultureChange()
        {
            // Answering No returns without closing anything. The culture change remains saved.
            if (UniformMessageBox.ShowConfirmation(Resources.ApplicationRestartRequiredMessage, MessageBoxButton.YesNo, null) == MessageBoxResult.No)
            {
                return;
            }

            if (Application.Current == null || Application.Current.MainWindow == null)
            {
                return;
            }

            // Both handlers are attached before Close. Closed launches the new process, while
            // Closing detaches both handlers if the close is cancelled, so a later unrelated close
            // does not trigger a relaunch.
            Application.Current.MainWindow.Closed += Window_Closed;
            Application.Current.MainWindow.Closing += Window_Closing;
            Application.Current.MainWindow.Close();
        }

        static void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // When the close is not cancelled, the handlers stay attached and Closed runs next.
            if(!e.Cancel)
            {
                return;
            }
            var window = (Window)sender;
            window.Closed -= Window_Closed;
            window.Closing -= Window_Closing;
        }

        static void Window_Closed(object sender, System.EventArgs e)
        {
            Crashing.ProcessLauncher.Open();
        }

        /// <summary>
        /// Gets or sets the selected theme.
        /// </summary>
        /// <value>The selected theme.</value>
        public UniformTheme SelectedTheme
        {
            get => UniformThemeManager.GetCurrentTheme();
            set => UniformThemeManager.ChangeApplicationTheme(value);
        }
        #endregion

        void ShowLengthUnitsConfigurationDialog()
        {
            // The dialog works with System.Enum keys, so LengthUnits keys are cast here and cast
            // back when the result is stored.
            var inputValues = AppSettings.Default.LengthUnitsDigitCount.ToDictionary(p => (System.Enum) p.Key, p => p.Value);
            var (selected, configuredValues) = DecimalDigitsDialog.ShowDialog(ApplicationContainer.MainWindow, inputValues, 1, 6);
            // If the dialog is not confirmed, the stored digit counts are left untouched.
            if (!selected)
            {
                return;
            }
            AppSettings.Default.LengthUnitsDigitCount = configuredValues.ToDictionary(p => (Quaneren.Core.LengthUnits) p.Key, p => p.Value);
        }

        /// <summary>
        /// Gets the length units configuration dialog command.
        /// </summary>
        /// <value>The length units configuration dialog command.</value>
        public RelayCommand ShowLengthUnitsConfigurationDialogCommand
        {
            // The command is built on first access and reused afterwards. The false argument is
            // MvvmLight's keepTargetAlive flag.
            get { return _showLengthUnitsConfigurationDialogCommand ?? (_showLengthUnitsConfigurationDialogCommand = new RelayCommand(ShowLengthUnitsConfigurationDialog, false)); }
        }

        /// <summary>
        /// Gets the Auto Nesting Context.
        /// </summary>
        /// <value>The context.</value>
        public AutoNestingContext AutoNestingContext { get; } = new AutoNestingContext();

    }
}
