/*
 * Notifying properties over the security backing fields: three lists and two rights values.
 * Assigning a new list through a setter notifies bindings. Adding or removing items in the current
 * list goes through no code here and raises no notification.
 */
using System.Collections.Generic;
using Quaneren.MaterialLibrary.Server.Data;

namespace Quaneren.MaterialLibrary.Server
{
    public partial class AppSettings
    {
        public List<SecurityRole> SecurityRoles
        {
            get => _securityRoles;
            set => Set(() => SecurityRoles, ref _securityRoles, value);
        }

        public List<SecurityUser> SecurityUsers
        {
            get => _securityUsers;
            set => Set(() => SecurityUsers, ref _securityUsers, value);
        }

        public List<SecurityPermission> SecurityPermissions
        {
            get => _securityPermissions;
            set => Set(() => SecurityPermissions, ref _securityPermissions, value);
        }

        public SecurityRights SecurityRightsForEveryone
        {
            get => _securityRightsForEveryone;
            set => Set(() => SecurityRightsForEveryone, ref _securityRightsForEveryone, value);
        }

        public SecurityRights SecurityRightsForUser
        {
            get => _securityRightsForUser;
            set => Set(() => SecurityRightsForUser, ref _securityRightsForUser, value);
        }
    }
}
