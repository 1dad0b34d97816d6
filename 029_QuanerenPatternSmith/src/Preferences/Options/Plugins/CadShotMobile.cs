/*
 * Options page for the CadShot mobile plugin, exposing its property object and whether the plugin
 * is installed.
 */
using System.Windows.Controls;
using Quaneren.PatternSmith.Properties;
using Quaneren.Presentation.Core.Actions;
using Quaneren.Common.UI.CadShotMobile;
using ApplicationResources = Quaneren.PatternSmith.Properties.Resources;

namespace Quaneren.PatternSmith.Preferences.Options.Plugins
{
    public sealed class CadShotMobile : OptionItemContext
    {
        public CadShotMobile(RequestWindowReferenceProxy requestWindowReference)
        {
            CadShotProperties = new CadShotMobileProperties(requestWindowReference);
        }

        public override string Header
        {
            get { return ApplicationResources.CadShotMobile; }
        }

        public CadShotMobileProperties CadShotProperties { get; }

        /// <summary>
        /// The initializer runs once per page instance, before the constructor body, so an install
        /// made while the page exists is not reflected.
        /// </summary>
        public bool IsCadShotMobileInstalled { get; } = CadShotMobileServerUtility.IsCadShotMobileInstalled();
    }
}
