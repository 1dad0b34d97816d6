using System.Reflection;

using Quaneren.Core.Properties;

namespace Quaneren.Core.About
{
    /// <summary>
    /// Methods for describing the system hardware and .NET platform.
    /// </summary>
    public static class System
    {
        /// <summary>
        /// Gets a string describing the chip architecture.
        /// </summary>
        /// <param name="architecture">The architecture of the process.</param>
        /// <returns>A string description of the chip architecture.</returns>
        public static string GetPlatform(ProcessorArchitecture architecture)
        {
            // IA64 and Amd64 both map to the same x64 description, so the two cannot be told apart
            // from the returned string. MSIL and Arm return fixed text, not resources, so they are
            // the same in every language.
            switch (architecture)
            {
                case ProcessorArchitecture.None: return Resources.ProcessorArchitectureNone;
                case ProcessorArchitecture.MSIL: return "MSIL";
                case ProcessorArchitecture.X86: return Resources.ProcessorArchitectureX86;
                case ProcessorArchitecture.IA64: return Resources.ProcessorArchitectureX64;
                case ProcessorArchitecture.Amd64: return Resources.ProcessorArchitectureX64;
                case ProcessorArchitecture.Arm: return "Arm";
                // Any architecture value not listed here, including ones added to the enumeration
                // later, falls through to the unknown description rather than throwing.
                default: return Resources.ProcessorArchitectureUnknown;
            }
        }
    }
}
