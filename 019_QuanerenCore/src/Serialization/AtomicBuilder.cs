/*
 * Turns objects into XElements for the atomic serialization scheme. There are four strategies:
 * writing a value as is, picking a builder delegate from a version-keyed dictionary, producing one
 * child element per static AtomicElement field of a type, and finding a static builder method
 * through attributes. BuildPropertyElements hands each field's work to AtomicElement.GetElement.
 * ResolveBuilder invokes whatever public static method the attribute chain names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Xml.Linq;

namespace Quaneren.Core.Serialization
{
    public static class AtomicBuilder
    {
        /// <summary>
        /// Use ToString() to represent the object value.
        /// Dictionaries are special cased to make novel kvp xml content.
        /// </summary>
        public static XElement BuildAsIs<T>(XName name, T obj, int version)
        {
            // Only an exact Dictionary<string, string> takes this branch. Each pair becomes "key,
            // value\n" and the pairs are concatenated, so {a:1, b:2} yields the text "a, 1\nb,
            // 2\n".
            Dictionary<string, string> d = obj as Dictionary<string, string>;

            if (d != null)
                return new XElement(name, d.Select(p => p.Key + ", " + p.Value + "\n").Aggregate(string.Empty, (s1, s2) => s1 + s2));

            return new XElement(name, obj);
        }

        public static XElement BuildElement<T>(AtomicElementBuilderDictionary<T> builders, XName name, T obj, int version)
        {
            // An unknown version falls back to the entry the dictionary enumerates last. With keys
            // 1 and 2 and version 5, that is normally builder 2. An empty dictionary makes Last()
            // throw.
            AtomicElementBuilderMethod<T> method = builders.ContainsKey(version) ? builders[version] : builders.Last().Value;
            return new XElement(name, method(obj));
        }

        public static IEnumerable<XElement> BuildPropertyElements<T>(T obj, int version, Dictionary<AtomicElement, int> overrideMap = null)
        {
            // This is an iterator, so the null check and the exceptions below only take effect
            // when the caller enumerates the result.
            if (obj == null)
                yield break;

            Type type = obj.GetType();

            foreach (FieldInfo fieldInfo in AtomicReflectionUtilities.GetAtomicElementFields(type))
            {
                // Atomic element fields are read as static fields (null target), and their values
                // must derive from AtomicElement.
                AtomicElement atomicElement = fieldInfo.GetValue(null) as AtomicElement;

                if (atomicElement == null)
                    throw new InvalidCastException("Field is not an atomic element type.");

                // overrideMap lets single elements be written at their own version, while every
                // other element uses the shared version.
                int atomicVersion = overrideMap != null && overrideMap.ContainsKey(atomicElement) ? overrideMap[atomicElement] : version;

                yield return atomicElement.GetElement(obj, atomicVersion);
            }
        }

        /// <summary>
        /// Resolves builder on the current type chain if there is one to support class nesting.
        /// </summary>
        public static XElement ResolveBuilder<T>(XName name, T obj, int version)
        {
            if (obj == null)
                return new XElement(name);

            Type type = obj.GetType();

            // Only a KnownTypeAttribute whose Type equals the runtime type counts, inherited ones
            // included. Attributes naming other types are ignored.
            KnownTypeAttribute attribute = type.GetCustomAttributes(typeof(KnownTypeAttribute), true).Cast<KnownTypeAttribute>().FirstOrDefault(a => a.Type == type);

            if (attribute == null)
                throw new MissingFieldException("Missing known type attributes on type: " + type);

            AtomicKnownBuildersAttribute knownBuilderAttribute = attribute.Type.GetCustomAttribute<AtomicKnownBuildersAttribute>();

            if (knownBuilderAttribute == null)
                throw new MissingFieldException("Missing AtomicKnownBuildersAttribute on type: " + attribute.Type);

            AtomicBuilderMethodAttribute builderMethodAttribute = knownBuilderAttribute.BuildElementType.GetCustomAttribute<AtomicBuilderMethodAttribute>();

            if (builderMethodAttribute == null)
                throw new MissingFieldException("Missing AtomicBuilderMethodAttribute on type: " + knownBuilderAttribute.BuildElementType);

            MethodInfo resolverMethod = knownBuilderAttribute.BuildElementType.GetMethod(builderMethodAttribute.MethodName, BindingFlags.Static | BindingFlags.Public);

            if (resolverMethod == null)
                throw new MissingMethodException("Missing resolver method on type: " + knownBuilderAttribute.BuildElementType);

            // The target method gets the runtime type's simple name as the element name, so the
            // result nests as <name><TypeName>...</TypeName></name>.
            object[] methodParameters = {XName.Get(type.Name), obj, version};
            return new XElement(name, (XElement) resolverMethod.Invoke(null, methodParameters));
        }
    }
}
