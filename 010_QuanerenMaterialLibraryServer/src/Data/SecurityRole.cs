/*
 * Observable role with a name and a SecurityRights flag set, plus static serialization descriptors
 * for both fields. The static constructor takes the default name from a resource string and sets
 * the default rights to None before any instance is built.
 */
using System.Linq.Expressions;
using Quaneren.Core;
using Quaneren.Core.Serialization;
using Quaneren.MaterialLibrary.Server.Properties;

namespace Quaneren.MaterialLibrary.Server.Data
{
    public class SecurityRole : ObservableObject
    {
        #region Constructor

        public SecurityRole()
        {
        }

        public SecurityRole(string name, SecurityRights rights)
        {
            // This constructor writes the fields directly and bypasses Set, unlike the property
            // setters.
            _name = name;
            _rights = rights;
        }

        #endregion

        #region Properties

        public string Name
        {
            get => _name;
            set => Set(() => Name, ref _name, value);
        }

        public SecurityRights Rights
        {
            get => _rights;
            set => Set(() => Rights, ref _rights, value);
        }

        #endregion

        #region Fields

        private string _name = NameDefault;
        private SecurityRights _rights = RightsDefault;

        #endregion

        #region Serialization

        public static readonly string NameDefault;
        public static readonly AtomicElement<string> NameElement;
        public static readonly SecurityRights RightsDefault;
        public static readonly AtomicElement<SecurityRights> RightsElement;

        static SecurityRole()
        {
            NameDefault = Resources.Everyone;
            NameElement = new AtomicElement<string>("_name",
                NameDefault,
                new AtomicVersion<string>(1, SecurityRoleXml.Constants.V0001.Name,
                    AtomicReader.ReadAsString, AtomicBuilder.BuildAsIs));
            RightsDefault = SecurityRights.None;
            // Rights are read with ReadAsEnum<SecurityRights>, where Name uses ReadAsString; both
            // elements declare version 1 and build the value as is.
            RightsElement = new AtomicElement<SecurityRights>("_rights",
                RightsDefault,
                new AtomicVersion<SecurityRights>(1, SecurityRoleXml.Constants.V0001.Rights,
                    AtomicReader.ReadAsEnum<SecurityRights>, AtomicBuilder.BuildAsIs));
        }

        #endregion
    }
}
