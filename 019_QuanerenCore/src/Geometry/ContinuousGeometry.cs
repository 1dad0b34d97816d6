/*
 * Declares what every continuous geometry must supply: a transform, a total arc length, and copies
 * lengthened at the heel, the toe or both. By default, the per-piece arc lengths are just the one
 * total length.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;
using Quaneren.Core.Nesting;
using Quaneren.Core.Serialization;

namespace Quaneren.Core.Geometry
{
    [Serializable]
    [Obfuscation(Exclude = true)]
    [DataContract(Namespace="http://quaneren.example/xml/geometry")]
    public abstract class ContinuousGeometry : Quaneren.Core.Geometry.Geometry
    {
        public abstract TransformResult Transform(ITransform2d tm);
        public abstract double GetArcLength();
        public abstract ContinuousGeometry WithHeelExtension(double extension);
        public abstract ContinuousGeometry WithToeExtension(double extension);
        public abstract ContinuousGeometry WithExtensions(double heelExtension, double toeExtension);

        public enum IntersectionStyle
        {
            Loose, Strict, Touch, Lazy, Exclusive
        }

        /// <summary>
        /// Yields exactly one value, the whole arc length, unless an override yields several.
        /// </summary>
        public virtual IEnumerable<double> GetIndividualArcLengths()
        {
            yield return GetArcLength();
        }
    }
}
