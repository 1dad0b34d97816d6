using System;

namespace Quaneren.Presentation.Core.ExtensionMethods
{
    internal static class BooleanExtensions
    {
        /// <summary>
        /// Toggles the specified value.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>The toggled value.</returns>
        public static bool Toggle(this bool value)
        {
            return !value;
        }

        /// <summary>
        /// Toggles the target value to the specified value if the predicate is true.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="predicate">The predicate.</param>
        /// <returns>The toggled value.</returns>
        public static bool Toggle(this bool value, Func<bool> predicate)
        {
            if (predicate())
            {
                return !value;
            }

            return value;
        }
    }
}
