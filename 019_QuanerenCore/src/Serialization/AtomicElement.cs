using System;
using System.Reflection;
using System.Xml.Linq;

namespace Quaneren.Core.Serialization
{
    /// <summary>
    /// All atomic element read/write information should be contained with this class's derived types.
    /// The atomic element contains static lists of atomic versions.
    /// It's important that the atomic version keep compiling even when version become obsolete!
    /// </summary>
    [Obfuscation(Exclude = true)]
    public abstract class AtomicElement
    {
        /// <summary>
        /// This is the member name that reflection matches on both write and read.
        /// </summary>
        readonly string _fieldName;

        protected AtomicElement(string fieldName)
        {
            // The name is required because lookup goes by name only.
            if (String.IsNullOrWhiteSpace(fieldName))
                throw new ArgumentException("Field name for atomic element can not be null or an empty string.");

            _fieldName = fieldName;
        }

        public string FieldName => _fieldName;

        /// <summary>
        /// The version picks which registered AtomicVersion shapes the XML.
        /// </summary>
        public abstract XElement GetElement(object obj, int version);

        public abstract void SetValue(XElement element, object obj, int version, AtomicErrorRecord record);
    }
}
