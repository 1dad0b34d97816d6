/*
 * Backs the General pages of the preferences dialog. A Heading gives the group title and icon
 * name, MaterialLibrary exposes a named-pipe client context, and General binds language, theme,
 * settings source and four commands. General keeps no copies of its values: each property reads
 * from and writes to AppSettings.Default or the theme manager. Each command is created on first
 * read and then cached. Every dialog a command opens gets its owner window through the proxy held
 * by General.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Quaneren.Common.UI;
using Quaneren.Common.UI.DecimalDigits;
using Quaneren.Common.UI.Security;
using Quaneren.Core;
using Quaneren.Core.IO;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Actions;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.SelectFolder;
using Quaneren.PatternSmith.Composition;
using Quaneren.PatternSmith.Permissions;
using Quaneren.PatternSmith.Properties;
using GalaSoft.MvvmLight.CommandWpf;
using Unity;
using ApplicationResources = Quaneren.PatternSmith.Properties.Resources;

namespace Quaneren.PatternSmith.Preferences.Options
{
    /// <summary>
    /// Group header whose title comes from the localized General resource and whose icon is named
    /// by the fixed string Properties.
    /// </summary>
    public sealed class Heading : OptionHeaderContext
    {
        /****************************************************************************/
        public override string Header
        {
            get { return ApplicationResources.General; }
        }

        /****************************************************************************/
        public override string ImageName
        {
            get { return "Properties"; }
        }
    }

    public class MaterialLibrary:OptionItemContext
    {
        /****************************************************************************/
        public MaterialLibrary()
        {
            // Resolved once per page instance by its named registration, so the page uses whatever
            // client context the container returns under that name.
            Context = ApplicationContainer.Default.Resolve<NamedPipeClientContext>(ApplicationContainer.MaterialLibraryClientContext);
        }

        /****************************************************************************/
        public override string Header
        {
            get { return ApplicationResources.MaterialLibrary; }
        }

        /****************************************************************************/
        public NamedPipeClientContext Context { get; }

        /****************************************************************************/
        public override void Activate()
        {
            // Connection error messages are switched on only while this page is active, and
            // Deactivate switches them off again, so the two calls must come in pairs.
            Context.IsShowingConnectionErrorMessage = true;
        }

        /****************************************************************************/
        public override void Deactivate()
        {
            Context.IsShowingConnectionErrorMessage = false;
        }
    }

    public class General : OptionItemContext
    {
        /****************************************************************************/
        public General(RequestWindowReferenceProxy requestWindowReferenceProxy, bool isLaunchedFromMainWindow)
        {
            // A null proxy is replaced with a default instance, so the dialog commands below can
            // call GetWindowReference without a null check.
            RequestWindowReferenceProxy = requestWindowReferenceProxy ?? new RequestWindowReferenceProxy();
            IsLaunchedFromMainWindow = isLaunchedFromMainWindow;
        }

        /****************************************************************************/
        public bool IsLaunchedFromMainWindow { get; }

        /****************************************************************************/
        public RequestWindowReferenceProxy RequestWindowReferenceProxy { get; }

        /****************************************************************************/
        public override string Header
        {
            get { return ApplicationResources.General; }
        }

        /****************************************************************************/
        // ComboBox operations are string based, so we have to convert from string to enum and vice-versa.
        public string SelectedLanguage
        {
            // Reverse lookup that finds the first language key whose culture equals the stored
            // UiCulture. If no entry matches, First throws, so every culture that can be stored
            // must appear in LanguageCodes.
            get { return UiSettingsBase.LanguageCodes.Keys.First(k => UiSettingsBase.LanguageCodes[k] == AppSettings.Default.UiCulture); }
            // The value must be one of the LanguageCodes keys, and the culture it maps to is
            // written straight into the settings.
            set { AppSettings.Default.UiCulture = UiSettingsBase.LanguageCodes[value]; }
        }

        /****************************************************************************/
        public IPresentationSettingsSource SettingsSource
        {
            get { return AppSettings.Default; }
        }

        /****************************************************************************/
        // The Combo box operates described UniformTheme
        public UniformTheme SelectedTheme
        {
            // Reads the live theme from the manager rather than from a field, and the setter
            // switches the whole application's theme at once.
            get { return UniformThemeManager.GetCurrentTheme(); }
            set { UniformThemeManager.ChangeApplicationTheme(value); }
        }

        /****************************************************************************/
        private void ShowLengthUnitsConfigurationDialog()
        {
            // Keys are cast to Enum to build the Enum-keyed map handed to the dialog, and the
            // digit counts pass through unchanged.
            var decimalDigits = AppSettings.Default.LengthUnitsDigitCount.ToDictionary(p => (Enum)p.Key, p => p.Value);

            // The dialog returns whether it was confirmed, together with the edited map.
            var (dialogResult, result) = DecimalDigitsDialog.ShowDialog(
                RequestWindowReferenceProxy.GetWindowReference(),
                decimalDigits,
                1,
                6);

            // If the dialog is cancelled, the stored digit counts stay as they were.
            if (!dialogResult)
                return;

            // Keys are cast back to LengthUnits, and a new dictionary is assigned in place of the
            // old one rather than editing it.
            AppSettings.Default.LengthUnitsDigitCount = result.ToDictionary(p => (LengthUnits)p.Key, p => p.Value);
        }

        /****************************************************************************/
        #region ShowLengthUnitsConfigurationDialog command

        private RelayCommand _showLengthUnitsConfigurationDialogCommand;

        /// <summary>
        /// Built on first read and cached in the field, so every binding gets the same command
        /// instance.
        /// </summary>
        public RelayCommand ShowLengthUnitsConfigurationDialogCommand => _showLengthUnitsConfigurationDialogCommand ??
                                                                         (_showLengthUnitsConfigurationDialogCommand = new RelayCommand(ShowLengthUnitsConfigurationDialog));

        #endregion

        /****************************************************************************/
        private static void OpenJobDataFilesFolder()
        {
            // A missing folder, including a null or empty path, shows an information message
            // instead of reaching Process.Start.
            if (!Directory.Exists(AppSettings.Default.JobDataFilesFolder))
            {
                UniformMessageBox.ShowInformation(ApplicationResources.FolderDoesNotExist);
                return;
            }

            // Hands the folder path to Process.Start so the system opens it.
            Process.Start(AppSettings.Default.JobDataFilesFolder);
        }

        /****************************************************************************/
        #region OpenJobDataFilesFolder command

        private RelayCommand _openJobDataFilesFolderCommand;

        public RelayCommand OpenJobDataFilesFolderCommand => _openJobDataFilesFolderCommand ??
                                                             (_openJobDataFilesFolderCommand = new RelayCommand(OpenJobDataFilesFolder));

        #endregion

        /****************************************************************************/
        private void ChooseJobDataFilesFolder()
        {
            // The dialog starts from whatever ValidateInitialDirectory returns for the stored
            // folder.
            var dialog = new FolderSelectDialog
            {
                InitialDirectory = FileUtilities.ValidateInitialDirectory(AppSettings.Default.JobDataFilesFolder)
            };

            // Only a confirmed selection overwrites the setting; cancelling keeps the previous
            // folder.
            if (dialog.ShowDialog(RequestWindowReferenceProxy.GetWindowReference()))
            {
                AppSettings.Default.JobDataFilesFolder = dialog.FolderName;
            }
        }

        /****************************************************************************/
        #region ChooseJobDataFilesFolder command

        private RelayCommand _chooseJobDataFilesFolderCommand;

        public RelayCommand ChooseJobDataFilesFolderCommand => _chooseJobDataFilesFolderCommand ??
                                                               (_chooseJobDataFilesFolderCommand = new RelayCommand(ChooseJobDataFilesFolder));

        #endregion

        /****************************************************************************/
        #region ShowPermissionsDialogCommand command

        private void ShowPermissionsDialog()
        {
            // The password prompt appears only when a password is active, because the &&
            // short-circuits otherwise. The prompt checks the entry against the stored salt and
            // hash, and a false result ends the method before the permission dialog opens.
            if (AppSettings.Default.PermissionSettings.HasActivePassword &&
                PasswordDialog.ShowDialog(
                    RequestWindowReferenceProxy.GetWindowReference(),
                    ApplicationResources.PermissionPasswordPrompt,
                    AppSettings.Default.PermissionSettings.PasswordSalt,
                    AppSettings.Default.PermissionSettings.PasswordHash) == false)
            {
                return;
            }

            // Reached either when no password is active or after the prompt did not return false.
            PermissionSettingsDialog.ShowDialog(RequestWindowReferenceProxy.GetWindowReference());
        }

        private RelayCommand _showPermissionsDialogCommand;

        public RelayCommand ShowPermissionsDialogCommand => _showPermissionsDialogCommand ??
                                                            (_showPermissionsDialogCommand = new RelayCommand(ShowPermissionsDialog));

        #endregion
    }
}
