/*
 * Specializes the shared CadShotProperties panel by overriding three members: the help file name,
 * the rights manager used to activate it, and the label text for the output directory. The
 * constructor passes the window reference proxy straight to the base class and keeps no state of
 * its own.
 */
using Quaneren.Common.UI.CadShot;
using Quaneren.Common.UI.Security;
using Quaneren.PatternSmith.Security;
using Quaneren.Presentation.Core.Actions;

namespace Quaneren.PatternSmith.Preferences.Options.Plugins
{
    /// <summary>
    /// PatternSmith's CAD-SHOT Mobile panel: the shared properties, activated through PatternSmith's rights.
    /// </summary>
    public sealed class CadShotMobileProperties : CadShotProperties
    {
        public CadShotMobileProperties(RequestWindowReferenceProxy requestWindowReferenceProxy)
            : base(requestWindowReferenceProxy)
        {
        }

        protected override string HelpFileName
        {
            get { return "CadShotMobile.pdf"; }
        }

        protected override RightsManagementUIBase RightsManagement
        {
            get { return Rights.Management; }
        }

        public override string OutputDirectoryLabel
        {
            get { return CadShotResources.CadShotMobileOutputDirectory; }
        }
    }
}
