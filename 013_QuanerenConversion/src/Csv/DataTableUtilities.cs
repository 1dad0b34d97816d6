/*
 * Turns a CSV entry inside a zip archive into a typed collection of rows.
 * LoadCsvDatabaseFromArchive finds the entry by name and reads it whole as text, then hands it to
 * BuildFromCsv. BuildFromCsv skips the first line, splits each remaining line on commas, and keeps
 * only rows whose column count matches the row type's DataTablePropertiesAttribute. Each kept row
 * is built through ReflectionUtilities.BuildFromArray. The resulting array is passed to a public
 * constructor of the collection type that takes a single enumerable of the row type.
 */
using System;
using System.Collections;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;

namespace Quaneren.Conversion.Csv
{
    public static class DataTableUtilities
    {
        private static bool HasEnumerableArgumentConstructor<T>(ConstructorInfo info)
            where T : class
        {
            ParameterInfo[] parameters = info.GetParameters();
            
            // Accepts only a one-parameter constructor whose parameter type implements IEnumerable
            // and lists the row type among its generic arguments, such as List<T> or
            // IEnumerable<T>.
            if (parameters.Length != 1)
            {
                return false;
            }

            Type collectionType = parameters[0].ParameterType;

            bool isEnumerable = collectionType.GetInterfaces().Contains(typeof(IEnumerable));
            bool isEnumerableOfType = collectionType.GenericTypeArguments.Contains(typeof(T));

            return isEnumerable && isEnumerableOfType;
        }

        private static T1 BuildFromCsv<T1, T2>(string csvTable)
            where T1 : ICollection
            where T2 : class
        {
            var collectionType = typeof(T1);
            var dataType = typeof(T2);
            DataTablePropertiesAttribute attribute = dataType.GetCustomAttribute<DataTablePropertiesAttribute>();

            if (attribute == null)
                throw new MissingMemberException($"The type \"{dataType.FullName}\" is missing the {nameof(DataTablePropertiesAttribute)}.");

            // Lines are split on '\n' alone, so a '\r' stays on the last column. The first line is
            // treated as a header. Rows with another column count are dropped without notice, such
            // as an empty trailing line when the enum has more than one member.
            var items = csvTable.Split('\n')
                                .Skip(1)
                                .Select(row => row.Split(','))
                                .Where(columns => columns.Length == attribute.PropertyCount)
                                .Select(ReflectionUtilities.BuildFromArray<T2>);

            var constructorInfo = collectionType.GetConstructors(BindingFlags.Instance | BindingFlags.Public)
                                          .FirstOrDefault(HasEnumerableArgumentConstructor<T2>);

            if (constructorInfo == null)
                throw new InvalidOperationException("Could not find an appropriate constructor. There needs to be a constructor with a single IEnumerable<T> parameter.");

            // ToArray runs the lazy query once, here, and passes a T2[] as the single constructor
            // argument.
            return (T1) constructorInfo.Invoke(new object[]{items.ToArray()});
        }

        /// <summary>
        /// Loads a csv file from an archive
        /// </summary>
        /// <param name="archive">The ZipArchive instance</param>
        /// <param name="entryName">The name of the csv entry</param>
        public static T1 LoadCsvDatabaseFromArchive<T1, T2>(ZipArchive archive, string entryName)
            where T1 : ICollection
            where T2 : class
        {
            // Names are compared in the current culture ignoring case, and the first matching
            // entry wins.
            var entry = archive.Entries.FirstOrDefault(e => string.Equals(e.FullName, entryName, StringComparison.CurrentCultureIgnoreCase));

            if (entry == null)
                throw new InvalidDataException($"The specified entry name \"{entryName}\" does not exist");

            using (Stream entryStream = entry.Open())
            using (StreamReader reader = new StreamReader(entryStream))
            {
                string csvTable = reader.ReadToEnd();
                return BuildFromCsv<T1, T2>(csvTable);
            }
        }
    }
}
