/*
 * Builds an object of type T by reflection from a row of strings. It calls the public constructor
 * that takes exactly as many string parameters as the array holds, and passes each value in
 * trimmed.
 */
using System;
using System.IO;
using System.Linq;

namespace Quaneren.Conversion.Csv {
    public static class ReflectionUtilities {
        private static string CleanupString(string str) {
            string result = str.Trim();
            // Quotes are stripped only past four characters: ab in quotes (length 4) keeps its
            // quotes, while abc in quotes (length 5) becomes abc.
            if(result.StartsWith("\"") && result.EndsWith("\"") && result.Length > 4) {
                result = result.Substring(1, result.Length - 2);
            }
            return result;
        }

        public static T BuildFromArray<T>(string[] strArray) where T : class {
            Type t = typeof(T);
            Type[] types = Enumerable.Repeat(typeof(string), strArray.Length).ToArray();
            var constructor = t.GetConstructor(types);
            if(constructor == null) {
                throw new InvalidDataException(
                            $"Did not find constructor with {strArray.Length} parameter count.");
            }
            var result = constructor.Invoke(strArray.Select(CleanupString).Cast<object>().ToArray());
            return (T)result;
        }

    }
}
