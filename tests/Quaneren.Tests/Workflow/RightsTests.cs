/*
 * Subclasses RightsManagementBase so that it draws its five byte-array parameters from the
 * Workflow assembly's resources. It fixes the unlock path to the temp folder and the product id to
 * "Workflow". The test then checks that, with no parameters present, the base class neither
 * reports an unlocked status nor makes features available.
 */
using System.IO;
using System.Resources;
using Quaneren.Security;
using Xunit;

namespace Quaneren.Tests.Workflow
{
    public class RightsTests
    {
        /// <summary>Workflow's rights as its Rights class reads them (that class needs WPF), from its own resources.</summary>
        private sealed class WorkflowRights : RightsManagementBase
        {
            /// <summary>
            /// The lookup is bound to the assembly that holds Workflow's Config type, under the
            /// base name shown.
            /// </summary>
            private static readonly ResourceManager Resources =
                new ResourceManager("Workflow.Security.RightsResources", typeof(global::Workflow.Data.Configuration.Config).Assembly);

            /// <summary>
            /// Each cast passes a null from GetObject straight through, which is what the null
            /// checks in the test depend on.
            /// </summary>
            public override byte[] Unlock4ObfuscationParameters => (byte[])Resources.GetObject("ObfuscationParameters");
            public override byte[] Unlock4PublicUnlockParameters => (byte[])Resources.GetObject("PublicUnlockParameters");
            public override byte[] Unlock5ObfuscationParameters => (byte[])Resources.GetObject("Unlock5ObfuscationParameters");
            public override byte[] Unlock5PublicUnlockParameters => (byte[])Resources.GetObject("Unlock5PublicUnlockParameters");
            public override byte[] Unlock5PublicSigningParameters => (byte[])Resources.GetObject("Unlock5PublicSigningParameters");
            public override string UnlockPath => Path.GetTempPath();
            public override string UnlockProductId => "Workflow";
        }

        [Fact]
        public void WorkflowRightsFindNoUnlockParametersAndRefuse()
        {
            var rights = new WorkflowRights();

            // The parameters are not shipped: they read as absent, not as a missing resource.
            Assert.Null(rights.Unlock5PublicUnlockParameters);
            Assert.Null(rights.Unlock4ObfuscationParameters);
            // Only Unlocked is ruled out, so any other status satisfies this assertion.
            Assert.NotEqual(PermissionStatus.Unlocked, rights.GetUnlockStatus());
            Assert.False(rights.AreFeaturesAvailable());
        }
    }
}
