using System.Collections.Generic;
using Quaneren.CadShotVision.Composition;
using Quaneren.CadShotVision.Settings;
using Quaneren.Common.UI.Updates;
using Quaneren.Security;
using Quaneren.CadShotVision.Properties;

namespace Quaneren.CadShotVision.Security
{
    /// <summary>
    /// Manages the unlock status of the application.
    /// </summary>
    public class Rights : RightsManagementWithUpdates
    {
        /// <summary>
        /// Created lazily on first access to Management and reused afterwards; the creation is not
        /// guarded against concurrent first calls.
        /// </summary>
        private static Rights _management;

        /// <summary>
        /// Retrieves the current instance of <see cref="Rights"/> used to manage application security. 
        /// </summary>
        public static Rights Management
        {
            get { return _management ?? (_management = new Rights()); }
        }

        /// <summary>
        /// Indicates whether the operator is permitted to generate outputs when the rights system has been disabled. 
        /// If the rights system is disabled, <see cref="RightsManagement.UnlockStatus"/> will always be set to 
        /// <see cref="PermissionStatus.Unlocked"/>, even if valid unlock parameters have not be supplied. By returning
        /// <b>true</b> from this property, the user will receive a reminder without allowing them to export data.
        /// </summary>
        public override bool SupportsTrialUsage
        {
            get
            {
                // Returning true means a disabled rights system still withholds export and shows a
                // reminder.
                return true;
            }
        }

        /// <summary>
        /// Indicates whether to display 'Install' and 'Install File...' buttons even if the application
        /// a valid unlock file.
        /// </summary>
        public override bool DisplayActivationButtonsIfUnlocked
        {
            get 
            { 
                // Keeps the install buttons available so a licence can be replaced even while
                // unlocked.
                return true;
            }
        }

        /// <summary>
        /// 4.0 Obfuscation parameters.
        /// </summary>
        public override byte[] Unlock4ObfuscationParameters
        {
            get { return RightsResources.Unlock4ObfuscationParameters; }
        }

        /// <summary>
        /// 4.0 Unlock parameters.
        /// </summary>
        public override byte[] Unlock4PublicUnlockParameters
        {
            get { return RightsResources.Unlock4PublicUnlockParameters; }
        }

        /// <summary>
        /// 5.0 Obfuscation parameters.
        /// </summary>
        public override byte[] Unlock5ObfuscationParameters
        {
            get { return RightsResources.Unlock5ObfuscationParameters; }
        }

        /// <summary>
        /// 5.0 Unlock parameters.
        /// </summary>
        public override byte[] Unlock5PublicUnlockParameters
        {
            get { return RightsResources.Unlock5PublicUnlockParameters; }
        }

        /// <summary>
        /// 5.0 Signing parameters.
        /// </summary>
        public override byte[] Unlock5PublicSigningParameters
        {
            get { return RightsResources.Unlock5PublicSigningParameters; }
        }

        /// <summary>
        /// Retrieves the path to the directory containing the unlock file.
        /// </summary>
        public override string UnlockPath
        {
            get { return ApplicationContainer.ApplicationDataPath; }
        }

        /// <summary>
        /// Retrieves the identifier of the product in the unlock file.
        /// </summary>
        public override string UnlockProductId
        {
            // Must match the product identifier written in issued unlock files, or they will not
            // be accepted.
            get { return "CadShotVision"; }
        }

        /// <summary>
        /// Retrieves the application name as displayed in messages.
        /// </summary>
        public override string ApplicationName
        {
            get { return Resources.CadShot; }
        }

        /// <summary>
        /// Indicates what will be disabled if security is not unlocked.
        /// </summary>
        public string WhatIsDisabled
        {
            get { return "file creation"; }
        }

        /// <summary>
        /// File creation, the one feature withheld while locked, as the unlock dialog lists it.
        /// </summary>
        public override IReadOnlyCollection<DisableableFeature> FeaturesDisabledWhenLocked
        {
            get { return new[] { new DisableableFeature(WhatIsDisabled, ImageName) }; }
        }

        /// <summary>
        /// Retrieves the name of the image resource used to 
        /// display the unlock dialog's icon.
        /// </summary>
        public override string ImageName
        {
            get { return "App"; }
        }

        /// <summary>
        /// <b>True</b> if the unlock dialog can be hidden, <b>false</b> otherwise.
        /// </summary>
        public override bool AllowHideUnlockDialog
        {
            get
            {
                // Lets the user hide the unlock prompt; the choice is persisted through
                // HideUnlockDialogPreference.
                return true;
            }
        }

        /// <summary>
        /// <b>True</b> if the unlock dialog should be hidden, <b>false</b> otherwise.
        /// </summary>
        public override bool HideUnlockDialogPreference
        {
            get
            {
                // The preference lives in the saved application settings, so it survives restarts
                // along with the other settings.
                return global::Quaneren.CadShotVision.Settings.Settings.Default.HideUnlockDialog;
            }
            set
            {
                global::Quaneren.CadShotVision.Settings.Settings.Default.HideUnlockDialog = value;
            }
        }

        /// <summary>
        /// Indicates whether output can be generated based on current unlock status.
        /// </summary>
        public bool CanGenerateOutput
        {
            get
            {
                // Output is allowed either with a full unlock or during the trial period; both
                // checks are needed for trial users to create files.
                return GetUnlockStatus() == PermissionStatus.Unlocked ||
                       IsInTrialPeriod;
            }
        }
    }
}
