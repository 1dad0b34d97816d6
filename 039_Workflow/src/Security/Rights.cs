/*
 * Sets up the application's licensing by overriding settings of the base rights manager: trial
 * support with a 60-day trial, unlock and update product ids, unlock parameter bytes taken from a
 * resources class, and one extra unlockable feature. A single shared instance is reached through
 * Management. Callers ask it whether product creation or automatic nesting is unlocked, or have it
 * show a dialog when a command or plugin is not available.
 */
using Quaneren.Common.UI.Updates;
using System.Collections.Generic;
using Quaneren.Security;
using System;
using System.Windows;
using Workflow.Composition;

namespace Workflow.Security
{
    public class Rights : RightsManagementWithUpdates
    {
        private static readonly Guid ForgeAutoNestingRightId = new Guid(0xB6B778B0, 0x61D6, 0x487C, 0xA6, 0x79, 0x5B, 0x71, 0x40, 0xBD, 0x2B, 0x9C);
        private static readonly Guid ProductCreationRightId = new Guid(0x68D1E1F7, 0x5A48, 0x4BFF, 0x91, 0x15, 0xD5, 0xE6, 0x15, 0x50, 0x96, 0xD8);

        /// <summary>
        /// Each feature pairs a resource display name with its right id and a short key; the
        /// remaining arguments are passed to UnlockableFeature as given.
        /// </summary>
        public static readonly UnlockableFeature ForgeFeature = new UnlockableFeature(Properties.Resources.ForgeAutoNesting, ForgeAutoNestingRightId, "Autonest", false, 5);
        public static readonly UnlockableFeature ProductCreationFeature = new UnlockableFeature(Properties.Resources.ProductCreation, ProductCreationRightId, "Product", false, 5);

        static Rights _management;

        public override bool SupportsTrialUsage => true;
        public override bool DisplayActivationButtonsIfUnlocked => true;
        public override bool AllowProductUsageAfterTrial => true;
        public override byte[] Unlock4ObfuscationParameters => RightsResources.ObfuscationParameters;
        public override byte[] Unlock4PublicUnlockParameters => RightsResources.PublicUnlockParameters;
        public override byte[] Unlock5ObfuscationParameters => RightsResources.Unlock5ObfuscationParameters;
        public override byte[] Unlock5PublicUnlockParameters => RightsResources.Unlock5PublicUnlockParameters;
        public override byte[] Unlock5PublicSigningParameters => RightsResources.Unlock5PublicSigningParameters;
        public override string UnlockPath => ApplicationContainer.ApplicationPath;
        public override string UnlockProductId => "Workflow";
        public override string UpdateProductId => "Workflowv3";
        public override string ApplicationName => "Workflow";
        public string WhatIsDisabled => Properties.Resources.RightsWhatIsDisabled;
        public override IReadOnlyCollection<Quaneren.Security.DisableableFeature> FeaturesDisabledWhenLocked => new[] { new Quaneren.Security.DisableableFeature(WhatIsDisabled, ImageName) };
        public override string ImageName => "App";
        /// <summary>
        /// A new array is built on every read and holds ForgeFeature only; ProductCreationFeature
        /// is not in it and is queried directly in IsProductCreationUnlocked.
        /// </summary>
        public override IReadOnlyCollection<UnlockableFeature> AdditionalFeatures => new[]
        {
            ForgeFeature
        };

        public override bool AllowHideUnlockDialog => true;
        /// <summary>
        /// Reads and writes go straight to AppSettings.Default, so the value is the stored
        /// application setting.
        /// </summary>
        public override bool HideUnlockDialogPreference
        {
            get => AppSettings.Default.HideUnlockDialog;
            set => AppSettings.Default.HideUnlockDialog = value;
        }

        public override int DaysInTrialPeriod => 60;

        /// <summary>
        /// Hides the base Management member; the instance is created on first access and the same
        /// one is returned afterward.
        /// </summary>
        public new static Rights Management => _management ?? (_management = new Rights());

        /// <summary>
        /// Product creation counts as unlocked during the trial period even when its own feature is
        /// locked. Automatic nesting depends only on the plugin check, and order processing is
        /// always unlocked.
        /// </summary>
        public bool IsProductCreationUnlocked => ProductCreationFeature.IsUnlocked(this) || IsInTrialPeriod;
        public bool IsForgeAutoNestingUnlocked => IsPluginUnlocked(ForgeFeature);
        public bool IsOrderProcessingUnlocked => true;

        public void NotAvailableDialog(string command, Window owner = null)
        {
            NotAvailableDialog(command, Properties.Resources.CommandNotAvailable, owner);
        }

        public void PackagingNotAvailable(Window owner = null)
        {
            NotAvailableDialog(Properties.Resources.Packaging, owner);
        }

        public void ForgeAutoNestingNotAvailableDialog(Window owner = null)
        {
            PluginNotAvailableDialog(ForgeFeature, owner);
        }
    }
}
