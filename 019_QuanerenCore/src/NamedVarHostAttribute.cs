/*
 * Builds the name-to-item table for one host class from its public properties that carry
 * NamedVarAttribute, so that callers can read property values by name. Each tag on a property adds
 * an entry under the tag's name that reads the property itself. Point2d properties also get ".x"
 * and ".y" entries, and Point3d properties get ".x", ".y" and ".z" entries. Each of these is a
 * delegated item that reads the point through the base entry and picks one coordinate. The
 * finished table is returned to the caller, which stores it per type.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Quaneren.Core.Geometry;
using System.Diagnostics.CodeAnalysis;

namespace Quaneren.Core
{
    /// <summary>
    /// HostAttribute class defined for linking objects to Named Variable interface.
    /// Attribute may be added to a class whose instances shall have
    /// that interface.  In that case all of its properties that carry
    /// a NamedVar attribute are registered by name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited=true, AllowMultiple=false), Obfuscation(Exclude = true)]
    internal sealed class NamedVarHostAttribute : Attribute
    {
        /// <summary>
        /// Because the attribute allows multiple uses, a property tagged both "p" and "q" gets
        /// entries under both names. Names must be unique across all tagged properties of the
        /// class, since SortedList.Add throws ArgumentException on a repeated key.
        /// </summary>
        public SortedList<string, NamedVarItem> Initalize(Type t)
        {
            SortedList<string, NamedVarItem> props = new SortedList<string, NamedVarItem>();
            props = new SortedList<string, NamedVarItem>();

            // GetProperties with no flags returns only public properties, inherited ones included,
            // so tagged non-public properties are not registered.
            PropertyInfo[] pinfo = t.GetProperties();

            foreach (PropertyInfo pi in pinfo)
            {
                object[] nvAttr = pi.GetCustomAttributes(typeof(NamedVarAttribute), true);

                foreach(NamedVarAttribute nv in nvAttr)
                {
                    if(pi.PropertyType == typeof(Point2d))
                    {
                        NamedVarPropItem nvpi = new NamedVarPropItem(pi);

                        props.Add(nv.Name, nvpi);
                        // A Point2d property tagged "pos" yields "pos", "pos.x" and "pos.y". The
                        // coordinate delegates read the point through nvpi's Get_v and return null
                        // when the point is absent, which makes GetScalar report false.
                        NamedVarItemCall<double?> get_x = delegate(object obj, NamedVarItem ni)
                        {
                            Point2d? pt = ni.Get_v(obj);

                            if (pt.HasValue)
                                return pt.Value.X;
                            else
                                return null;
                        };

                        props.Add(nv.Name + ".x", new NamedVarDelegatedItem<double?>(get_x, nvpi));

                        NamedVarItemCall<double?> get_y = delegate(object obj, NamedVarItem ni)
                        {
                            Point2d? pt = ni.Get_v(obj);

                            if (pt.HasValue)
                                return pt.Value.Y;
                            else
                                return null;
                        };

                        props.Add(nv.Name + ".y", new NamedVarDelegatedItem<double?>(get_y, nvpi));
                    }
                    else if(pi.PropertyType == typeof(Point3d))
                    {
                        NamedVarPropItem nvpi = new NamedVarPropItem(pi);

                        props.Add(nv.Name, nvpi);
                        NamedVarItemCall<double?> get_x = delegate(object obj, NamedVarItem ni)
                        {
                            // Get_v3 is used here instead of Get_v because the property holds a
                            // Point3d, and the z entry at the end follows the same pattern.
                            Point3d? pt = ni.Get_v3(obj);

                            if (pt.HasValue)
                                return pt.Value.X;
                            else
                                return null;
                        };

                        props.Add(nv.Name + ".x", new NamedVarDelegatedItem<double?>(get_x, nvpi));

                        NamedVarItemCall<double?> get_y = delegate(object obj, NamedVarItem ni)
                        {
                            Point3d? pt = ni.Get_v3(obj);

                            if (pt.HasValue)
                                return pt.Value.Y;
                            else
                                return null;
                        };

                        props.Add(nv.Name + ".y", new NamedVarDelegatedItem<double?>(get_y, nvpi));

                        NamedVarItemCall<double?> get_z = delegate(object obj, NamedVarItem ni)
                        {
                            Point3d? pt = ni.Get_v3(obj);

                            if (pt.HasValue)
                                return pt.Value.Z;
                            else
                                return null;
                        };

                        props.Add(nv.Name + ".z", new NamedVarDelegatedItem<double?>(get_z, nvpi));
                    }
                    else
                        props.Add(nv.Name, new NamedVarPropItem(pi));
                }
            }

            return props;
        }
    }
}
