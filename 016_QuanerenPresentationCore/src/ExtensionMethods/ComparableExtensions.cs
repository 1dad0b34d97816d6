using System;

namespace Quaneren.Presentation.Core.ExtensionMethods
{
    public static class ComparableExtensions
    {
        /// <summary>
        /// The value held between min and max: min when it is below, max when it is above.
        /// </summary>
        public static T MinMax<T>(this T value, T min, T max) where T : IComparable<T>
        {
            if (value.CompareTo(min) < 0)
                return min;
            return value.CompareTo(max) > 0 ? max : value;
        }
    }
}
