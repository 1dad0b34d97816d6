/*
 * Backing fields for the security settings. Each list starts as a new empty list from its default
 * property, so instances never share one collection.
 */
using System.Collections.Generic;
using Quaneren.MaterialLibrary.Server.Data;

namespace Quaneren.MaterialLibrary.Server
{
    public partial class AppSettings
    {
        private List<SecurityRole> _securityRoles = SecurityRolesDefault;
        private List<SecurityUser> _securityUsers = SecurityUsersDefault;
        private List<SecurityPermission> _securityPermissions = SecurityPermissionsDefault;
        private SecurityRights _securityRightsForEveryone = SecurityRightsForEveryoneDefault;
        private SecurityRights _securityRightsForUser = SecurityRightsForUserDefault;
    }
}
