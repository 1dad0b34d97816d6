/*
 * Describes one serialized member of a class. The member is named by FieldName and found by
 * reflection as a field or a property anywhere in the type hierarchy, and the element holds a list
 * of AtomicVersion entries keyed by version number. Writing (GetElement) is strict and throws on a
 * missing version or member. Reading (SetValue) records every problem in an AtomicErrorRecord and
 * leaves the member unchanged, so an old file with dropped members or versions still loads.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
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
    public class AtomicElement<T> : AtomicElement
    {
        /// <summary>
        /// Only one of _defaultValue and _defaultValueFunction is set, depending on the constructor
        /// used; the other keeps its type default (null for the function).
        /// </summary>
        private readonly T _defaultValue;
        private readonly Func<T> _defaultValueFunction;
        private readonly ReadOnlyCollection<AtomicVersion<T>> _versions;

        public AtomicElement(string fieldName, T defaultValue, params AtomicVersion<T>[] versions) : base(fieldName)
        {
            _defaultValue = defaultValue;
            _versions = versions.ToList().AsReadOnly();
        }

        public AtomicElement(string fieldName, Func<T> defaultValueFunction, params AtomicVersion<T>[] versions) : base(fieldName)
        {
            _defaultValueFunction = defaultValueFunction;
            _versions = versions.ToList().AsReadOnly();
        }

        /// <summary>
        /// Fields take precedence over properties. A name matching two or more fields in the
        /// hierarchy, or two or more properties when no field matches, throws.
        /// </summary>
        T GetFieldOrPropertyValue(object obj)
        {
            Type type = obj.GetType();
            List<FieldInfo> fieldInfos = AtomicReflectionUtilities.GetAllFields(type).Where(f => f.Name == FieldName).ToList();

            if (fieldInfos.Count > 1)
                throw new InvalidOperationException("There are multiple fields with the same name in the class hierarchy: " + FieldName + " x " + fieldInfos.Count);

            if (fieldInfos.Count == 1)
                return (T) fieldInfos[0].GetValue(obj);

            List<PropertyInfo> propertyInfos = AtomicReflectionUtilities.GetAllProperties(type).Where(p => p.Name == FieldName).ToList();

            if (propertyInfos.Count > 1)
                throw new InvalidOperationException("There are multiple properties with the same name in the class hierarchy: " + FieldName + " x " + propertyInfos.Count);

            if (propertyInfos.Count == 1)
                return (T) propertyInfos[0].GetValue(obj);

            throw new InvalidOperationException("Can not find field or property member or field or property no longer exists.");
        }

        public override XElement GetElement(object obj, int version)
        {
            // The version must be an exact match, unlike BuildElement's fallback to the last
            // builder.
            AtomicVersion<T> atomicVersion = _versions.FirstOrDefault(v => v.Version == version);

            if (atomicVersion == null)
                throw new InvalidOperationException(string.Format("Specified version of atomic element does not exist: {0}.  Did you forget to add a new AtomicVersion to your AtomicElement?", version));

            // The version's ObjectConverter writes the element, using that version's own XName
            // rather than FieldName.
            return atomicVersion.ObjectConverter(atomicVersion.Name, GetFieldOrPropertyValue(obj), version);
        }

        /// <summary>
        /// Used only in error messages: a default function prints "(Complex)", and a null default
        /// value prints "null".
        /// </summary>
        protected string DefaultValueString => _defaultValueFunction == null ? (_defaultValue?.ToString() ?? "null") : "(Complex)";

        public override void SetValue(XElement element, object obj, int version, AtomicErrorRecord record)
        {
            Type type = obj.GetType();
            // Here FirstOrDefault is used, so duplicate names do not throw on read as they do on
            // write.
            FieldInfo fieldInfo = AtomicReflectionUtilities.GetAllFields(type).FirstOrDefault(f => f.Name == FieldName);
            PropertyInfo propertyInfo = AtomicReflectionUtilities.GetAllProperties(type).FirstOrDefault(p => p.Name == FieldName);

            // The three checks run in order: member exists, version exists, child element exists.
            // Each failure adds one message and returns without changing the member's current
            // value.
            if (fieldInfo == null && propertyInfo == null)
            {
                record.Add("The field or property member \"{0}\" no longer exists, using default value: \"{1}\".", FieldName, DefaultValueString);
                return;
            }

            AtomicVersion<T> atomicVersion = _versions.FirstOrDefault(v => v.Version == version);

            if (atomicVersion == null)
            {
                record.Add("The atomic element version \"{0}\" for field or property member \"{1}\" does not exist. Using default value: \"{2}\".", version, FieldName, DefaultValueString);
                return;
            }

            XElement innerElement = element.Element(atomicVersion.Name);

            if (innerElement == null)
            {
                record.Add("The name \"{0}\" of the atomic version \"{1}\" does not exist as a child of XElement \"{2}\". Using default value: \"{3}\".", atomicVersion.Name, version, element.Name, DefaultValueString);
                return;
            }

            // Converters always receive a function. A plain default value is wrapped so both
            // constructors look the same to AtomicVersion.GetValue.
            Func<T> defaultValueFunction = _defaultValueFunction ?? (() => _defaultValue);
            T val = atomicVersion.GetValue(innerElement, version, defaultValueFunction, record);

            // If a field and a property share the name, both are assigned the same value.
            if (fieldInfo != null)
                fieldInfo.SetValue(obj, val);

            if (propertyInfo != null)
                propertyInfo.SetValue(obj, val);
        }
    }
}
