/*
 * Fills form controls from the property values that a set of objects share. AssignEntries takes
 * each readable public property of the form object whose name ends in "Entry" and whose type has a
 * registered handler, strips the suffix, and looks up that name among each object's properties,
 * flattened by DeepGetProperties. Values are read through getter delegates at assignment time.
 * TypeHandlerAttribute, applied to itself, maps value types and control types to handlers. These
 * set named control properties by reflection, either to the value or to defaults. The handler
 * registry is built on the first access to TypeHandlers.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Reflection;
using Quaneren.Core;
using Quaneren.Mathematics;

namespace Quaneren.UI
{
    class FormAssigner
    {
        public static void AssignEntries<T>(object hasEntries, IEnumerable<T> haveProperties)
        {            
            List<IDictionary<string, Func<object>>> properties = new List<IDictionary<string, Func<object>>>();

            foreach (T o in haveProperties)
                properties.Add(DeepGetProperties(o));

            IDictionary<string, Func<object>> entries = GetProperties(hasEntries);

            foreach (KeyValuePair<string, Func<object>> kvp in entries)
            {
                if (!kvp.Key.EndsWith(_entrySuffix))
                    continue;
                // For example, a control property named "WidthEntry" is filled from a property
                // named "Width" on the objects.
                string key = TrimEntry(kvp.Key);

                List<object> values = new List<object>();

                foreach (var prop in properties)
                {
                    Func<object> lookup = null;
                    // Objects without the property are skipped, so only the objects that have it
                    // decide the value. If none has it, the list is empty and AllValuesMatch
                    // returns false.
                    if (prop.TryGetValue(key, out lookup))
                        values.Add(lookup());
                }

                // A value is assigned only when every object that has the property gives the same
                // non-null value; otherwise the control gets its default state.
                if (AllValuesMatch(values) && values[0] != null)
                    Assign(kvp.Value(), values[0]);
                else
                    AssignDefault(kvp.Value());
            }
        }

        /// <summary>
        /// Callers must check for the suffix first; the method cuts the last _entrySuffix.Length
        /// characters without checking.
        /// </summary>
        private static string TrimEntry(String key)
        {
            return key.Substring(0, key.Length - _entrySuffix.Length);
        }

        private static readonly String _entrySuffix = "Entry";

        /// <summary>
        /// Returns a name-to-getter map of this object's properties whose types have handlers,
        /// flattened with those of nested objects.
        /// </summary>
        private static IDictionary<string, Func<object>> DeepGetProperties(object o)
        {
            Type t = o.GetType();
            PropertyInfo[] props = t.GetProperties(BindingFlags.Public | BindingFlags.Instance);

            IDictionary<string, Func<object>> dictionary = new Dictionary<string, Func<object>>();

            foreach (PropertyInfo p in props)
            {
               Func<object> getter = null;

                if (!IsValidProperty(p))
                    continue;

                // Class-typed properties from this type's own assembly, other than this type itself,
                // are searched recursively; a name already present is not overwritten by a nested one.
                if (p.PropertyType.IsClass &&
                    p.PropertyType.Assembly == t.Assembly &&
                    p.PropertyType != t)
                {
                    // A null nested value has no properties to search.
                    object nested = p.GetValue(o, Type.EmptyTypes);
                    // The nested object is read now, while leaf values are read only when their
                    // getter delegate is called.
                    var recursionResults = nested == null
                        ? new Dictionary<string, Func<object>>()
                        : DeepGetProperties(nested);
                    foreach (var kvp in recursionResults)
                        if (!dictionary.ContainsKey(kvp.Key))
                            dictionary.Add(kvp.Key, kvp.Value);
                }

                if(HasTypeHandler(p.PropertyType))
                    dictionary[p.Name] =
                        getter ?? (getter = delegate { return p.GetValue(o, Type.EmptyTypes); });

            }

            return dictionary;
        }

        private static bool IsValidProperty(PropertyInfo p)
        {
            var sm = p.GetSetMethod();
            var gm = p.GetGetMethod();

            // A property counts if it has a public setter or a public getter.
            return (p.CanWrite && null != sm && sm.IsPublic)
                ||
                (p.CanRead && null != gm && gm.IsPublic);
        }

        /// <summary>
        /// Unlike DeepGetProperties, this map is not recursive: it holds only the form object's own
        /// readable properties of handled types, which here are the control types.
        /// </summary>
        private static IDictionary<string, Func<object>> GetProperties(object o)
        {
            Type t = o.GetType();
            PropertyInfo[] props = t.GetProperties(BindingFlags.Public | BindingFlags.Instance);

            IDictionary<string, Func<object>> dictionary = new Dictionary<string, Func<object>>();

            foreach (PropertyInfo p in props)
                if (p.CanRead && HasTypeHandler(p.PropertyType))
                    dictionary.Add(p.Name, delegate { return p.GetValue(o, Type.EmptyTypes); });

            return dictionary;
        }

        /// <summary>
        /// An empty sequence gives false; otherwise the result is true only if every value equals
        /// the first under object.Equals, and two nulls count as equal.
        /// </summary>
        static bool AllValuesMatch(IEnumerable<object> values)
        {
            IEnumerator<object> e = values.GetEnumerator();

            if (!e.MoveNext())
                return false;

            object value = e.Current;

            while (e.MoveNext())
                if (!object.Equals(value, e.Current))
                    return false;

            return true;
        }

        static void Assign(object entry, object value)
        {
            // The handler is found by the value's runtime type: string, int or double give the
            // TextBox handler, and bool gives the CheckBox handler.
            var th = TypeHandlerAttribute.TypeHandlers[value.GetType()];
            th.Assign(entry, value);
        }

        static void AssignDefault(object entry)
        {
            // The default handler is found by the control's own type, because there is no value to
            // look up by.
            var th = TypeHandlerAttribute.TypeHandlers[entry.GetType()];
            th.AssignDefault(entry);
        }

        static bool HasTypeHandler(Type t)
        {
            return TypeHandlerAttribute.TypeHandlers.ContainsKey(t);
        }
    }

    /// <summary>
    /// With a matching value, a TextBox gets Text set from the value's ToString. With mismatched
    /// values it gets an empty Text. A CheckBox gets Checked set to the value and ThreeState set to
    /// false, or, on mismatch, CheckState Indeterminate and ThreeState true.
    /// </summary>
    [TypeHandler(typeof(TextBox), new Type[] { typeof(string), typeof(int), typeof(double) },
        new string[] { "Text" },
        new object[] { TypeHandlerAttribute.TheValue },
        new string[] { "Text" },
        new object[] { "" }
    ),
    TypeHandler(typeof(CheckBox), new Type[] { typeof(bool) },
        new string[] { "Checked", "ThreeState" },
        new object[] { TypeHandlerAttribute.TheValue, false },
        new string[] { "CheckState", "ThreeState" },
        new object[] { CheckState.Indeterminate, true }
    )]
    [AttributeUsage(AttributeTargets.Class, AllowMultiple=true)]
    public class TypeHandlerAttribute : Attribute
    {
        // Marker string: wherever it appears among the values, Assign puts the actual value in its
        // place.
        public const string TheValue = "{71C2E50D-98F9-4eb7-ACE2-212DF7B29517}";

        public TypeHandlerAttribute(Type entryType, Type[] valueTypes, 
            string[] valueNames, object[] values, 
            string[] defaultValueNames, object[] defaultValues)
        {
            _valueTypes = valueTypes;
            _entryType = entryType;

            _values = MakeDictionary(valueNames, values);
            _defaultValues = MakeDictionary(defaultValueNames, defaultValues);
        }

        // Pairs keys with values by position and stops at the end of the shorter sequence.
        // Dictionary.Add throws on a duplicate key.
        private IDictionary<K, V> MakeDictionary<K,V>(IEnumerable<K> keys, IEnumerable<V> values)
        {
            Dictionary<K, V> dict = new Dictionary<K, V>();

            var e1 = keys.GetEnumerator();
            var e2 = values.GetEnumerator();

            while (e1.MoveNext() && e2.MoveNext())
                dict.Add(e1.Current, e2.Current);

            return dict;
        }

        private Type _entryType;
        private Type[] _valueTypes; 
        private IDictionary<string, object> _values;
        private IDictionary<string, object> _defaultValues;

        public void Assign(object entry,
            object value)
        {
            foreach (KeyValuePair<string, object> kvp in _values)
            {
                DuckAssign(kvp.Key, entry,
                    kvp.Value.Equals(TheValue) ? value : kvp.Value);
            }
        }

        public void AssignDefault(object entry)
        {
            foreach (KeyValuePair<string, object> kvp in _defaultValues)
            {
                DuckAssign(kvp.Key, entry, kvp.Value);
            }
        }

 	    public static void InitializeTypeHandlers(Type source)
	    {
		    object[] props = source.GetCustomAttributes(typeof(TypeHandlerAttribute), false);
		    // Each value type and the entry type map to the handler. If two attributes share a
		    // type, the one enumerated later replaces the earlier.
		    foreach(TypeHandlerAttribute th in props)
		    {
			    foreach(Type t in th._valueTypes)
			    {
				    TypeHandlers[t] = th;
				    TypeHandlers[th._entryType] = th;
			    }
		    }
	    }
	
	    public static IDictionary<Type, TypeHandlerAttribute> TypeHandlers
	    {
		    get
		    {
			    if(null == _typeHandlers)
			    {
				    _typeHandlers = new Dictionary<Type, TypeHandlerAttribute> ();
				    InitializeTypeHandlers(typeof(TypeHandlerAttribute));
			    }
			
			    return _typeHandlers;
		    }
	    }
	
	    private static Dictionary<Type, TypeHandlerAttribute> _typeHandlers = null;

        // A value whose type equals the property type is set directly. Otherwise the value's
        // ToString is used when the property is a string, and in any other case nothing is set.
        private static void DuckAssign(string name, object o, object v) 
        {
	        Type t = o.GetType();
	        PropertyInfo p = t.GetProperty(name, BindingFlags.Public | BindingFlags.Instance);

	        if(p.PropertyType == v.GetType())
		        p.SetValue(o, v, Type.EmptyTypes);
	        else if(p.PropertyType == typeof (string))
		        p.SetValue(o, v.ToString(), Type.EmptyTypes);
	
        }
    }
}
