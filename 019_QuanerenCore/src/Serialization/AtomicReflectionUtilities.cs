using Quaneren.Core;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Reflection;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace Quaneren.Core.Serialization
{
    public static class AtomicReflectionUtilities
    {
        #region Other
        /// <summary>
        /// Copies all atomic element members from one object to another of the same type.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="dataSource"></param>
        /// <param name="dataDestination"></param>
        public static void CopyFrom<T>(T dataSource, T dataDestination)
        {
            Type tdataSource = dataSource.GetType();
            Type tdataDestination = dataDestination.GetType();

            if (tdataSource != tdataDestination)
                throw new InvalidOperationException("The data source and destination types do not match.  Source: " + tdataSource.FullName + ", " + "Destination: " + tdataDestination.FullName);

            // Each public static AtomicElement field names a member to copy.
            foreach (FieldInfo fi in GetAtomicElementFields(tdataSource))
            {
                // The value is read from a static field, so the null target is ignored.
                AtomicElement element = fi.GetValue(null) as AtomicElement;

                if (element == null)
                    throw new InvalidCastException("Field " + fi.Name + " is not a atomic element type.");

                // A field is tried first, and a property is only looked up when no field of that
                // name exists.
                FieldInfo fieldInfo = GetField(tdataSource, element.FieldName);

                if (fieldInfo != null)
                {
                    // A reference member whose values both implement IAtomicObject is copied into
                    // the existing destination object. Otherwise the reference itself is shared.
                    if (fieldInfo.FieldType.IsClass && fieldInfo.FieldType != typeof(string))
                    {
                        IAtomicObject atomicSource = fieldInfo.GetValue(dataSource) as IAtomicObject;
                        IAtomicObject atomicDest = fieldInfo.GetValue(dataDestination) as IAtomicObject;
                        if (atomicSource != null && atomicDest != null)
                        {
                            atomicDest.CopyFrom(atomicSource);
                        }
                        else
                        {
                            fieldInfo.SetValue(dataDestination, fieldInfo.GetValue(dataSource));
                        }
                    }
                    else
                    {
                        fieldInfo.SetValue(dataDestination, fieldInfo.GetValue(dataSource));
                    }
                }
                else
                {
                    PropertyInfo propertyInfo = GetProperty(tdataSource, element.FieldName);
                    if (propertyInfo == null)
                        throw new InvalidOperationException("Could not find a property or field named " + element.FieldName + " on type " + tdataSource.Name + " or any of its base types.");

                    if (propertyInfo.PropertyType.IsClass && propertyInfo.PropertyType != typeof(string))
                    {
                        IAtomicObject atomicSource = propertyInfo.GetValue(dataSource) as IAtomicObject;
                        IAtomicObject atomicDest = propertyInfo.GetValue(dataDestination) as IAtomicObject;
                        if (atomicSource != null && atomicDest != null)
                        {
                            atomicDest.CopyFrom(atomicSource);
                        }
                        else
                        {
                            propertyInfo.SetValue(dataDestination, propertyInfo.GetValue(dataSource));
                        }
                    }
                    else
                    {
                        propertyInfo.SetValue(dataDestination, propertyInfo.GetValue(dataSource));
                    }
                }
            }
        }
        #endregion

        #region Field / Property Traversing Support
        /// <summary>
        /// Matches only fields whose type derives directly from AtomicElement. AtomicElement itself
        /// and deeper subclasses are left out.
        /// </summary>
        internal static IEnumerable<FieldInfo> GetAtomicElementFields(Type type)
        {
            return
                type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.FlattenHierarchy).Where(
                    f => f.FieldType.BaseType == typeof(AtomicElement));
        }

        /// <summary>
        /// Walks up the base types one step at a time, because GetField leaves out private fields
        /// declared on base types.
        /// </summary>
        private static FieldInfo GetField(Type type, string fieldName)
        {
            // The second lookup uses the default flags, which cover public instance and static
            // fields.
            FieldInfo result = type.GetField(fieldName, BindingFlags.Instance | BindingFlags.NonPublic)
                ?? type.GetField(fieldName);
            if (result != null)
                return result;

            if (type.BaseType == null)
                return null;

            return GetField(type.BaseType, fieldName);
        }

        private static PropertyInfo GetProperty(Type type, string propertyName)
        {
            // Public instance first, then the default flags. Non-public properties are never
            // found.
            PropertyInfo result = type.GetProperty(propertyName, BindingFlags.Instance | BindingFlags.Public)
                ?? type.GetProperty(propertyName);
            if (result != null)
                return result;

            if (type.BaseType == null)
                return null;

            return GetProperty(type.BaseType, propertyName);
        }

        /// <summary>
        /// DeclaredOnly at each level, joined up the chain, lists each field once, base-class
        /// private fields included.
        /// </summary>
        public static IEnumerable<FieldInfo> GetAllFields(Type t)
        {
            if (t == null)
                return Enumerable.Empty<FieldInfo>();

            return t.GetFields(BindingFlags.Public | BindingFlags.NonPublic |
                 BindingFlags.Instance | BindingFlags.DeclaredOnly).Concat(GetAllFields(t.BaseType));
        }

        public static IEnumerable<PropertyInfo> GetAllProperties(Type t)
        {
            if (t == null)
                return Enumerable.Empty<PropertyInfo>();

            return t.GetProperties(BindingFlags.Public | BindingFlags.NonPublic |
                 BindingFlags.Instance | BindingFlags.DeclaredOnly).Concat(GetAllProperties(t.BaseType));
        }
        #endregion
    }

    #region AtomicInstanceAttribute
    /// <summary>
    /// Marks an atomic class or an atomic class property as having external data to resolve.
    /// </summary>
    [Obfuscation(Exclude = true)]
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class AtomicInstanceAttribute : Attribute
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public AtomicInstanceAttribute()
        { }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="guid">Guid that will be associated with this type of entity.</param>
        public AtomicInstanceAttribute(Guid guid)
        {
            _guid = guid;
        }

        private readonly Guid _guid;
        /// <summary>
        /// Gets the Guid associated with this entity.
        /// </summary>
        public Guid Guid
        {
            get { return _guid; }
        }
    } 
    #endregion

    #region AtomicInjectedProperty
    /// <summary>
    /// Support class for property injection work to prevent foreach loops
    /// </summary>
    public class AtomicInjectedProperty
    {
        private readonly PropertyInfo _propertyInfo;
        /// <summary>
        /// Gets the property from our SOURCE classes.  The values off of it are guaranteed to be fresh 
        /// data from the XML that has been loaded.
        /// </summary>
        public PropertyInfo PropertyInfo
        {
            get { return _propertyInfo; }
        }
        
        private readonly AtomicResolveAttribute _attribute;
        /// <summary>
        /// Gets the attribute for the <see cref="PropertyInfo" /> that is associated with the 
        /// same PropertyInfo of the source element.
        /// </summary>
        public AtomicResolveAttribute Attribute
        {
            get { return _attribute; }
        }

        public AtomicInjectedProperty(PropertyInfo propertyInfo, AtomicResolveAttribute attribute)
        {
            _propertyInfo = propertyInfo;
            _attribute = attribute;
        }
    }

    /// <summary>
    /// Keyed by object reference, with the injected properties for that object.
    /// </summary>
    public class AtomicInjectedPropertyDictionary : Dictionary<object, List<AtomicInjectedProperty>>
    { }

    /// <summary>
    /// Keyed per XML element, so different elements can fill their tables in parallel.
    /// </summary>
    public class AtomicInjectedPropertyTable : ConcurrentDictionary<XElement, AtomicInjectedPropertyDictionary>
    { }
    #endregion

    #region AtomicReference
    /// <summary>
    /// Support class for reference work to prevent foreach loops
    /// </summary>
    public class AtomicReference
    {
        /// <summary>
        /// Sentinal value set when this reference to entity is the class itself rather than a property on the class.
        /// </summary>
        public static AtomicReference ClassReference = new AtomicReference();
        /// <summary>
        /// Affirms that this entity reference is in fact a class reference.
        /// </summary>
        public bool IsClassReference => this.References(ClassReference);

        /// <summary>
        /// Private so that only the sentinel can have no property or attribute.
        /// </summary>
        private AtomicReference()
        { }

        public AtomicReference(PropertyInfo propertyInfo, AtomicInstanceAttribute attribute)
        {
            _propertyInfo = propertyInfo;
            _attribute = attribute;
        }

        private readonly PropertyInfo _propertyInfo;
        /// <summary>
        /// Gets the property of the class being queried for a reference (if it is a reference class entity).
        /// </summary>
        public PropertyInfo PropertyInfo
        {
            get { return _propertyInfo; }
        }

        private readonly AtomicInstanceAttribute _attribute;
        /// <summary>
        /// Gets the attribute specifying that this property or class is a reference entity to another entity in
        /// the x-ref table with a guid/xpath combo.
        /// </summary>
        public AtomicInstanceAttribute Attribute
        {
            get { return _attribute; }
        }
    }

    public class AtomicReferenceDictionary : Dictionary<object, List<AtomicReference>>
    { }

    public class AtomicReferenceTable : ConcurrentDictionary<XElement, AtomicReferenceDictionary>
    { }
    #endregion
}
