/*
 * Observable record that links a user name to a role name, with static descriptors that map both
 * backing fields to version-1 serialized elements. The static constructor fills the defaults
 * before any instance exists, so the field initializers always start from those defaults.
 */
using System.Linq.Expressions;
using Quaneren.Core;
using Quaneren.Core.Serialization;

namespace Quaneren.MaterialLibrary.Server.Data
{
    public class SecurityPermission : ObservableObject
    {
        #region Constructor

        public SecurityPermission()
        {
        }

        /// <summary>
        /// This constructor assigns through the properties, so both values go through the base Set
        /// helper.
        /// </summary>
        public SecurityPermission(string userName, string roleName)
        {
            UserName = userName;
            RoleName = roleName;
        }

        #endregion

        #region Properties

        public string RoleName
        {
            get => _roleName;
            set => Set(() => RoleName, ref _roleName, value);
        }

        public string UserName
        {
            get => _userName;
            set => Set(() => UserName, ref _userName, value);
        }

        #endregion

        #region Overridden Methods

        /// <summary>
        /// For example, UserName "u1" and RoleName "r1" give "UserName: u1\nRoleName: r1", and a
        /// null value concatenates as empty.
        /// </summary>
        public override string ToString()
        {
            return "UserName: " + UserName + "\nRoleName: " + RoleName;
        }

        #endregion

        #region Fields

        private string _roleName = RoleNameDefault;
        private string _userName = UserNameDefault;

        #endregion

        #region Serialization

        public static readonly string RoleNameDefault;
        public static readonly AtomicElement<string> RoleNameElement;
        public static readonly string UserNameDefault;
        public static readonly AtomicElement<string> UserNameElement;

        static SecurityPermission()
        {
            RoleNameDefault = "";
            // Each element pairs the backing field's name, the default, and a version-1 entry with
            // the XML name constant, a string reader and an as-is builder.
            RoleNameElement = new AtomicElement<string>("_roleName",
                RoleNameDefault,
                new AtomicVersion<string>(1, SecurityPermissionXml.Constants.V0001.RoleName,
                    AtomicReader.ReadAsString, AtomicBuilder.BuildAsIs));
            UserNameDefault = "";
            UserNameElement = new AtomicElement<string>("_userName",
                UserNameDefault,
                new AtomicVersion<string>(1, SecurityPermissionXml.Constants.V0001.UserName,
                    AtomicReader.ReadAsString, AtomicBuilder.BuildAsIs));
        }

        #endregion
    }
}
