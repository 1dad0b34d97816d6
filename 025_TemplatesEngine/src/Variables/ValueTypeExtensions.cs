namespace Templates.Engine.Variables
{
    /// <summary>
    /// Provides extensions to the <see cref="ValueType"/> enumeration.
    /// </summary>
    public static class ValueTypeExtensions
    {
        /// <summary>
        /// Whether a value with this type can convert the value based on distance units.
        /// </summary>
        /// <param name="type">The type of value.</param>
        /// <returns><c>true</c> if a value of this type of measure can be converted, <c>false</c> if not.</returns>
        public static bool CanConvert(this ValueType type)
        {
            // Only length and tool values carry length units; constant, measured, angle and text
            // values are stored and returned as given, with no conversion.
            return type == ValueType.Length || type == ValueType.Tool;
        }

        /// <summary>
        /// Returns true if the value is okay to be used by a parent value of a given type;
        /// in other words, whether a variable of this type can be assigned to a variable of the provided type.
        /// Example: Text type cannot be assigned to any other type.
        /// </summary>
        /// <param name="type">The type of the value being checked. For example, a text expression.</param>
        /// <param name="parentType">The type of the expression that wants to use this expression. For example,
        /// a constant expression.</param>
        /// <returns>If assignment is valid, returns <c>true</c>. Otherwise, returns <c>false</c>.</returns>
        public static bool CanBeUsedBy(this ValueType type, ValueType parentType)
        {
            //if this value is measured or constant, it cannot be changed by variables.
            if (parentType == ValueType.Measured || parentType == ValueType.Constant) return false;

            //the same value types do not cause any issues
            if (parentType == type) return true;

            //otherwise, there needs to be a more in-depth analysis, for each type
            switch (parentType)
            {
                // This case and the measured case below are never reached, because the first check
                // returns false for both parent types; changing them has no effect unless that
                // check is changed too.
                case ValueType.Constant:
                    return type == ValueType.Measured || type == ValueType.Angle;

                case ValueType.Measured:
                    if (type == ValueType.Constant)
                        return true;
                    return false;

                case ValueType.Text:
                    return false;

                // A tool parent accepts numeric children (constant, angle, measured) but never
                // text.
                case ValueType.Tool:
                    return type == ValueType.Constant
                        || type == ValueType.Angle
                        || type == ValueType.Measured;

                // Angle parents, and any other parent type, reject every child type other than
                // their own.
                default:
                    return false;
            }
        }
    }
}
