/*
 * Reads a named value from an object through typed accessors. The abstract base returns null for
 * every kind of value. The property-backed subclass reads the value by reflection and converts it
 * with a type test, so a value of another type yields null rather than an exception.
 */
using System.Reflection;
using Quaneren.Core.Geometry;

namespace Quaneren.Core
{
    abstract class NamedVarItem
    {
        public virtual T Get<T>(object obj) where T : class { return default(T); }
        public virtual T? GetS<T>(object obj) where T : struct { return null; }
        public virtual double? Get_s(object obj) { return null; }
        public virtual double[] Get_sa(object obj) { return null; }
        public virtual Point2d? Get_v(object obj) { return null; }
        public virtual Point2d[] Get_va(object obj) { return null; }
        public virtual Point3d? Get_v3(object obj) { return null; }
        public virtual Point3d[] Get_v3a(object obj) { return null; }
    }

    class NamedVarPropItem : NamedVarItem
    {
        PropertyInfo _pi;
        public NamedVarPropItem(PropertyInfo pi) { _pi = pi; }

        /// <summary>
        /// An "as" cast yields null when the property holds an unrelated type.
        /// </summary>
        public override T Get<T>(object obj) { return _pi.GetValue(obj,null) as T; }
        /// <summary>
        /// Requires the declared property type to equal T exactly, so an int? property read with T
        /// = int returns null.
        /// </summary>
        public override T? GetS<T>(object obj) { return _pi.PropertyType == typeof(T) ? (T?)_pi.GetValue(obj,null) : null; }
        /// <summary>
        /// There is no numeric conversion here, so an int or float property returns null rather
        /// than a widened double.
        /// </summary>
        public override double? Get_s(object obj) { return _pi.GetValue(obj, null) as double?; }
        public override double[] Get_sa(object obj) { return _pi.GetValue(obj, null) as double[]; }
        public override Point2d? Get_v(object obj) { return _pi.GetValue(obj, null) as Point2d?; }
        public override Point2d[] Get_va(object obj) { return _pi.GetValue(obj, null) as Point2d[]; }
        public override Point3d? Get_v3(object obj) { return _pi.GetValue(obj, null) as Point3d?; }
        public override Point3d[] Get_v3a(object obj) { return _pi.GetValue(obj, null) as Point3d[]; }
    }
}
