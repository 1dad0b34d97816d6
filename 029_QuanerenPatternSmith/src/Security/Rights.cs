using System;
using System.Collections.Generic;
using System.Windows;
using Quaneren.Common.UI.Updates;
using Quaneren.PatternSmith.Composition;
using Quaneren.PatternSmith.Properties;
using Quaneren.Security;

namespace Quaneren.PatternSmith.Security
{
    /// <summary>
    /// Licence management of PatternSmith and its plug-ins: the unlock file in the application data
    /// folder, a trial period, the plug-ins' own rights and the autonesting dongle.
    /// </summary>
    public class Rights : RightsManagementWithUpdates
    {
        /// <summary>
        /// The states of the Scapos autonesting licence; only the first four stop or warn before a
        /// nesting run.
        /// </summary>
        public enum ScaposLicense
        {
            NoScaposAvailable,
            UnsupportedScaposDongle,
            SubscriptionHasExpired,
            ScaposDongleNeedsUpgrade,
            Licensed
        }

        /// <summary>
        /// The oldest dongle licence version the autonester accepts, and the version this release
        /// expects; a dongle between the two still nests after a warning.
        /// </summary>
        public const int MinimumScaposDongleVersion = 1;
        public const int CurrentScaposDongleVersion = 2;

        private static readonly Guid ForgeRightId = new Guid(0x3C1B2A6E, 0x8F0D, 0x4E57, 0x9A, 0x41, 0x27, 0xD3, 0x65, 0x0B, 0xC8, 0x19);
        private static readonly Guid RevolverRightId = new Guid(0x5E7A9C02, 0x14B6, 0x4D3F, 0xB2, 0x88, 0x6A, 0x0F, 0xD1, 0x93, 0x47, 0xE5);
        private static readonly Guid SlicerRightId = new Guid(0x9B4F6D31, 0x2C8E, 0x4A70, 0x83, 0x1D, 0xE6, 0x52, 0x0A, 0x7C, 0xB4, 0x96);
        private static readonly Guid TemplatesRightId = new Guid(0x71D0E8A5, 0x6B39, 0x4C12, 0x95, 0x6E, 0x3F, 0xA8, 0x21, 0xC7, 0x0D, 0x54);
        private static readonly Guid HideShotRightId = new Guid(0xC2863F4B, 0x9D17, 0x4B85, 0xA0, 0x5C, 0x18, 0xE9, 0x7B, 0x36, 0xF2, 0x0A);

        public static readonly UnlockableFeature Forge = new UnlockableFeature(Resources.ForgeAutoNesting, ForgeRightId, "Forge");
        public static readonly UnlockableFeature Revolver = new UnlockableFeature(Resources.Revolver, RevolverRightId, "Revolver");
        public static readonly UnlockableFeature Slicer = new UnlockableFeature(Resources.Slicer, SlicerRightId, "Slicer");
        public static readonly UnlockableFeature Templates = new UnlockableFeature(Resources.Templates, TemplatesRightId, "Templates");
        public static readonly UnlockableFeature HideShot = new UnlockableFeature(Resources.HideShot, HideShotRightId, "HideShot", false);

        private static Rights _management;

        /// <summary>
        /// One shared instance, created on first access.
        /// </summary>
        public new static Rights Management => _management ?? (_management = new Rights());

        public override bool SupportsTrialUsage => true;

        public override bool DisplayActivationButtonsIfUnlocked => true;

        /// <summary>
        /// The product's unlock keys are not part of this source tree, so no unlock file can be
        /// read and every unlock is refused; the trial period and the locked state still apply.
        /// </summary>
        public override byte[] Unlock4ObfuscationParameters => null;
        public override byte[] Unlock4PublicUnlockParameters => null;
        public override byte[] Unlock5ObfuscationParameters => null;
        public override byte[] Unlock5PublicUnlockParameters => null;
        public override byte[] Unlock5PublicSigningParameters => null;

        public override string UnlockPath => ApplicationContainer.ApplicationDataPath;

        public override string UnlockProductId => "PatternSmith";

        public override string ApplicationName => Resources.PatternSmith;

        public override string ImageName => "App";

        public override IReadOnlyCollection<DisableableFeature> FeaturesDisabledWhenLocked => new[]
        {
            new DisableableFeature(Resources.RightsProjectSaving, "Save"),
            new DisableableFeature(Resources.RightsOptimizingPatterns, "Optimize"),
            new DisableableFeature(Resources.RightsScaposAutoNesting, "Scapos"),
        };

        public override IReadOnlyCollection<UnlockableFeature> AdditionalFeatures => new[]
        {
            Forge, Revolver, Slicer, Templates, HideShot
        };

        public override bool AllowHideUnlockDialog => true;

        public override bool HideUnlockDialogPreference
        {
            get => AppSettings.Default.HideUnlockDialog;
            set => AppSettings.Default.HideUnlockDialog = value;
        }

        /// <summary>
        /// Projects are saved and exported with an applied unlock or during the trial period.
        /// </summary>
        public bool CanSaveProject => GetUnlockStatus() == PermissionStatus.Unlocked || IsInTrialPeriod;

        /// <summary>
        /// The licence state of the autonester for the dongle version the engine reports (negative
        /// when no dongle is found).
        /// </summary>
        public ScaposLicense GetScaposLicense(int dongleVersion)
        {
            if (dongleVersion < 0)
                return ScaposLicense.NoScaposAvailable;

            if (!CanSaveProject)
                return GetUnlock().HasSubscriptionExpired ? ScaposLicense.SubscriptionHasExpired : ScaposLicense.NoScaposAvailable;

            if (dongleVersion < MinimumScaposDongleVersion)
                return ScaposLicense.UnsupportedScaposDongle;

            if (dongleVersion < CurrentScaposDongleVersion)
                return ScaposLicense.ScaposDongleNeedsUpgrade;

            return ScaposLicense.Licensed;
        }

        /// <summary>
        /// The licence version the autonester runs with, or -1 when it cannot run.
        /// </summary>
        public int GetScaposVersion(int dongleVersion)
        {
            switch (GetScaposLicense(dongleVersion))
            {
                case ScaposLicense.ScaposDongleNeedsUpgrade:
                case ScaposLicense.Licensed:
                    return dongleVersion;
                default:
                    return -1;
            }
        }
    }
}
