/*
 * Exits with 0 when the graphics and memory hardware is judged adequate, 1 when it is not, and 2
 * when the first argument is missing or is not an integer. Video controllers are read through WMI.
 * A controller whose name contains NVIDIA passes at once. Only when an Intel controller reports a
 * nonempty video mode is total physical memory compared against the requested gigabytes.
 */
using Microsoft.VisualBasic.Devices;
using System;
using System.Management;
namespace GraphicsProbe
{
    public class GraphicsProbe
    {
        private const int PassedResult = 0;
        private const int FailedResult = 1;
        private const int BadArgumentResult = 2;

        static int Main(string[] args)
        {
            int minimumMemoryGb;
            if (args.Length < 1 || !int.TryParse(args[0], out minimumMemoryGb))
            {
                return BadArgumentResult;
            }
            var hasAdequateHardware = HasAdequateMemoryHardware(minimumMemoryGb);
            if (!hasAdequateHardware)
            {
                return FailedResult;
            }
            else
            {
                return PassedResult;
            }
        }

        public static bool HasAdequateMemoryHardware(int minimumMemoryGb)
        {
            ManagementObjectSearcher videoControllers = new ManagementObjectSearcher("select * from Win32_VideoController");

            // Set once any Intel controller reports a video mode. If it stays false, the method
            // passes without checking memory. A later NVIDIA controller still returns true.
            bool haveOnlyIntelOrWmiError = false;

            try
            {
                foreach (ManagementBaseObject videoController in videoControllers.Get())
                {
                    try
                    {
                        PropertyDataCollection propertyCollection = videoController.Properties;

                        // A null or non-string name skips this controller.
                        if (propertyCollection["Name"].Value is string name)
                        {
                            if (name.IndexOf("NVIDIA", StringComparison.OrdinalIgnoreCase) >= 0)
                            {
                                return true;
                            }
                            else if (name.IndexOf("Intel", StringComparison.OrdinalIgnoreCase) >= 0)
                            {
                                if (propertyCollection["VideoModeDescription"].Value is string videoMode &&
                                    !String.IsNullOrEmpty(videoMode))
                                {
                                    haveOnlyIntelOrWmiError = true;
                                }
                            }
                        }
                    }
                    catch
                    {
                        // check additional video controllers
                    }
                }
            }
            catch
            {
                // if we don't have WMI support, check graphics instead
                return true;
            }

            if (!haveOnlyIntelOrWmiError)
            {
                return true;
            }
            else
            {
                var computerInfo = new ComputerInfo();
                // For example, 4 gives 4 × 1,073,741,824 = 4,294,967,296 bytes, held as a double.
                // A zero or negative minimum always passes.
                var minimumMemoryByte = Math.Pow(2, 30) * minimumMemoryGb;
                return (computerInfo.TotalPhysicalMemory >= minimumMemoryByte);
            }
        }

    }
}
