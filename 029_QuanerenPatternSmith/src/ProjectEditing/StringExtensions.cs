namespace Quaneren.PatternSmith.ProjectEditing
{
    /// <summary>
    /// The stored names of the project settings' child elements are their field names: the
    /// property name with the first letter lowered.
    /// </summary>
    internal static class StringExtensions
    {
        public static string ToFirstCharLower(this string value)
        {
            if (string.IsNullOrEmpty(value))
                return value;

            return char.ToLowerInvariant(value[0]) + value.Substring(1);
        }
    }
}
