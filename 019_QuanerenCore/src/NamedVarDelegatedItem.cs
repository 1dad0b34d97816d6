using System.Linq;
using Quaneren.Core.Geometry;

namespace Quaneren.Core
{
    /// <summary>
    /// This class defines a NamedVarItem whose value is computed by a delegate
    /// from another NamedVarItem, such as a component of a point.
    /// </summary>
    internal class NamedVarDelegatedItem<T> : NamedVarItem
    {
        NamedVarItem _ni;
        NamedVarItemCall<T> _call;

        /// <summary>
        /// ni is the item whose value the delegate reads from; it is passed to call on every
        /// lookup.
        /// </summary>
        public NamedVarDelegatedItem(NamedVarItemCall<T> call, NamedVarItem ni)
        {
            _call = call;
            _ni = ni;
        }

        public override U Get<U>(object obj)
        {
            // The result is boxed and converted with "as", so asking for a type the delegate does
            // not produce gives null instead of throwing.
            return (object)this._call(obj, _ni) as U;
        }

        public override U? GetS<U>(object obj)
        {
            return (object)this._call(obj, _ni) as U?;
        }

        public override double? Get_s(object obj)
        {
            // With T as double?, only this getter, GetS<double> and Get<U> with a matching type
            // return a value; the other getters give null.
            return (object)this._call(obj, _ni) as double?;
        }

        public override double[] Get_sa(object obj)
        {
            return (object)this._call(obj, _ni) as double[];
        }

        public override Point2d? Get_v(object obj)
        {
            return (object)this._call(obj, _ni) as Point2d?;
        }

        public override Point3d? Get_v3(object obj)
        {
            return (object)this._call(obj, _ni) as Point3d?;
        }

        public override Point3d[] Get_v3a(object obj)
        {
            return (object)this._call(obj, _ni) as Point3d[];
        }

        public override Point2d[] Get_va(object obj)
        {
            return (object)this._call(obj, _ni) as Point2d[];
        }
    }
}
