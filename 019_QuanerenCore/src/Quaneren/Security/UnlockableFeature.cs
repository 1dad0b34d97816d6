/*
 * A named feature tied to a permission GUID, with an optional trial-usage limit, whose unlocked
 * state is read from the rights object.
 */
using System;
using System.Security.Cryptography;

namespace Quaneren.Security
{
    public class UnlockableFeature : DisableableFeature
    {

        public UnlockableFeature(string name, Guid permissionId, string imageName, bool supportsTrialUsages = true, 
            int maxTrialUsages = 5)
            :base(name, imageName)
        {
            PermissionId = permissionId;
            SupportsTrialUsages = supportsTrialUsages;
            // When trials are not supported, MaxTrialUsages is forced to zero whatever was passed
            // in.
            MaxTrialUsages = supportsTrialUsages ? maxTrialUsages : 0;
        }

        public Guid PermissionId { get; }

        public bool SupportsTrialUsages { get; }

        public int MaxTrialUsages { get; }

        public bool IsUnlocked(RightsManagementBase rights)
        {
            // Unlocking is decided entirely by the rights object, which is looked up with this
            // feature's PermissionId.
            return rights.IsPluginAvailable(PermissionId);
        }
    }
}
