/*
 * Reads named values from instances of host classes by looking up a per-type table of named items
 * and asking the found item to read the value from the instance. A static map, keyed by the type's
 * simple name, holds one sorted name-to-item table per host class. The tables are built by the
 * host attribute's Initalize, either all at once through Initialize, which scans the executing
 * assembly, or lazily on the first lookup. GetScalar and GetVector pass through GetS, GetItem and
 * GetTypesMap in turn, and they report a missing type, name or value as false instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Quaneren.Core.Geometry;

namespace Quaneren.Core
{
    /// <summary>
    /// This class defines a class used as a base class of all NamedVar classes. This class
    /// provides the lazy initialized integration into a SortedList of objects, each of which
    /// enables look up by name.  All classes with NamedVarHostAttribute have a list of available
    /// variables.
    /// </summary>
    internal class NamedVarBase
    {
        private static SortedList<string, SortedList<string, NamedVarItem>> _typemap = 
                                new SortedList<string, SortedList<string, NamedVarItem>>();

        /// <summary>
        /// Only classes that carry NamedVarHostAttribute get a table, and an inherited one counts
        /// because GetCustomAttributes is called with true; any other type leaves the map
        /// untouched.
        /// </summary>
        private static void InitType(Type type)
        {
            if (type.IsClass)
            {
                object[] host = type.GetCustomAttributes(typeof(NamedVarHostAttribute), true);

                if (host != null && host.Length != 0)
                {
                    NamedVarHostAttribute nva = host[0] as NamedVarHostAttribute;

                    if (nva != null)
                    {
                        SortedList<string, NamedVarItem> props = nva.Initalize(type);

                        _typemap.Add(type.Name, props);
                    }
                }
            }
        }

        public static void Initialize()
        {
            Assembly a = Assembly.GetExecutingAssembly();

            if (a == null)
                return;

            Type[] t = a.GetTypes();

            foreach (Type type in t)
            {
                InitType(type);
            }
        }

        /// <summary>
        /// Returns null when the type still has no table after the lazy attempt, so a type that is
        /// not a host is scanned again on every lookup.
        /// </summary>
        private static SortedList<string, NamedVarItem> GetTypesMap(Type t)
        {
            if (!_typemap.ContainsKey(t.Name))
            {
                //lazy initialized
                InitType(t);

                if (!_typemap.ContainsKey(t.Name))
                    return null;
            }
            return _typemap[t.Name];
        }

        private static NamedVarItem GetItem(Type t, string strName)
        {
            SortedList<string, NamedVarItem> props = GetTypesMap(t);

            if (props == null)
                return null;

            if (!props.ContainsKey(strName))
                return null;

            return props[strName];
        }

        private T Get<T>(string strName) where T: class
        {
            NamedVarItem ni = GetItem(this.GetType(), strName);
            if (ni != null)
                return ni.Get<T>(this);
            else
                return null;
        }

        private T? GetS<T>(string strName) where T: struct
        {
            NamedVarItem ni = GetItem(this.GetType(), strName);
            if (ni != null)
                return ni.GetS<T>(this);
            else
                return null;
        }

        
        /// <summary>
        /// When the name is missing or its value is null, d becomes 0.0 and the result is false;
        /// for example, a host property tagged "w" that holds 2.5 gives d = 2.5 and true.
        /// </summary>
        public bool GetScalar(string strName, out double d)
        {
            double? sc = GetS<double>(strName);
            
            d = sc.GetValueOrDefault();

            return sc.HasValue;
        }

        public bool GetVector(string strName, out Point2d pt)
        {
            Point2d? vec = GetS<Point2d>(strName);

            pt = vec.GetValueOrDefault();
            return vec.HasValue;
        }
    }
}
