/*
 * Observable user entry that holds a single name, with a static serialization descriptor for its
 * backing field.
 */
using System;
using System.Linq.Expressions;
using Quaneren.Core;
using Quaneren.Core.Serialization;

namespace Quaneren.MaterialLibrary.Server.Data
{
    public class SecurityUser : ObservableObject
    {
        #region Constructor

        public SecurityUser()
        {
        }

        public SecurityUser(string name)
        {
            // Null, empty and whitespace-only names all throw ArgumentNullException, so this
            // constructor never stores a blank name; the parameterless constructor skips the check
            // and keeps NameDefault.
            if (string.IsNullOrWhiteSpace(name))
                throw new ArgumentNullException(nameof(name));

            _name = name;
        }

        #endregion

        #region Properties

        public string Name
        {
            get => _name;
            set => Set(() => Name, ref _name, value);
        }

        #endregion

        #region Fields

        private string _name = NameDefault;

        #endregion

        #region Serialization

        public static readonly string NameDefault;
        public static readonly AtomicElement<string> NameElement;

        static SecurityUser()
        {
            NameDefault = "";
            // Uses the same layout as the other security types: the field name, the default, and a
            // version-1 string reader with an as-is builder.
            NameElement = new AtomicElement<string>("_name",
                NameDefault,
                new AtomicVersion<string>(1, SecurityUserXml.Constants.V0001.Name,
                    AtomicReader.ReadAsString, AtomicBuilder.BuildAsIs));
        }

        #endregion
    }
}
