/*
 * Loads and saves Scheme objects as data-contract XML files, opening each file through
 * FileUtilities with the same extra arguments for reading and writing. Load returns null for a
 * missing file. LoadFromLocation reads every matching file in a folder tree lazily. Save uses
 * FileMode.Create, so it replaces any existing file.
 */
using Quaneren.Core.IO;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;

namespace Quaneren.Presentation.Core.Inputs
{
    public static class SchemeManager
    {
        private static DataContractSerializer GetSerializer()
        {
            // The root name and namespace match the Scheme data contract, so files written by Save
            // read back through Load.
            return new DataContractSerializer(typeof(Scheme), "Scheme", "http://www.quaneren.com/xml/input");
        }

        private static void Serialize(string path, Scheme scheme)
        {
            var serializer = GetSerializer();
            using (var output = FileUtilities.CallabexOpenStream(path, FileMode.Create, FileAccess.ReadWrite, FileShare.None, 3, 100, true))
                serializer.WriteObject(output.Stream, scheme);
        }

        private static Scheme Deserialize(string path)
        {
            using (var input = FileUtilities.CallabexOpenStream(path, FileMode.Open, FileAccess.Read, FileShare.Read, 3, 100, true))
                return (Scheme)GetSerializer().ReadObject(input.Stream);
        }

        public static Scheme Load(string path)
        {
            return File.Exists(path) ? Deserialize(path) : null;
        }

        public static IEnumerable<Scheme> LoadFromLocation(string searchPath, string searchPattern)
        {
            if (!Directory.Exists(searchPath))
                yield break;

            // Subfolders are searched too, and all paths are gathered before the first file is
            // read. A file that fails to deserialize or cast ends the enumeration with an
            // exception.
            var files = Directory.GetFiles(searchPath, searchPattern, SearchOption.AllDirectories);
            foreach (var file in files)
                yield return Deserialize(file);
        }

        public static void Save(string path, Scheme scheme)
        {
            Serialize(path, scheme);
        }
    }
}
