using System;
using System.Reflection;
using System.Xml.Linq;

namespace Quaneren.Conversion.Versioning
{
    /// <summary>
    /// Stores a version as a child element named after the assembly, with the version text as its
    /// value.
    /// </summary>
    public static class VersionExtensions
    {
        /// <summary>
        /// Adds version information(assembly name, version) to the provided element
        /// </summary>
        /// <param name="parentElement"></param>
        /// <param name="mainAssembly"></param>
        public static void AddVersionInfoToElement(this XElement parentElement, AssemblyName mainAssembly)
        {
            parentElement.Add(new XElement(mainAssembly.Name, mainAssembly.Version.ToString()));
        }

        /// <summary>
        /// Given the root element of a text-based data file and the main assembly, get the version of the 
        /// file.  Default to the version of the mainAssembly if the element is not found.
        /// </summary>
        /// <param name="parentElement"></param>
        /// <param name="mainAssembly"></param>
        /// <returns></returns>
        public static Version GetVersion(this XElement parentElement, AssemblyName mainAssembly)
        {
            XElement versionElement = parentElement.Element(mainAssembly.Name);

            // A file without the element is treated as the current assembly version. Malformed
            // text makes the Version constructor throw.
            return (versionElement != null)
                ? new Version(versionElement.Value)
                : mainAssembly.Version;
        }
    }
}
