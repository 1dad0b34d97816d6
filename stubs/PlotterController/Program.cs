// Stand-in for a device: starts the plotter table controller stand-in (see ControllerStandIn.cs).
//   PlotterController.exe [port] [-conveyor] [-sheetfeed] [-kinematix]
// listens on 127.0.0.1:port (23, the port a plotter added by address is reached on, unless given)
// until Enter is pressed.
using System;
using System.Globalization;
using System.Linq;

namespace PlotterController
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var options = args.Select(a => a.ToLowerInvariant()).ToList();
            var port = 23;
            var portArgument = args.FirstOrDefault(a => !a.StartsWith("-", StringComparison.Ordinal));
            if (portArgument != null && !int.TryParse(portArgument, NumberStyles.None, CultureInfo.InvariantCulture, out port))
            {
                Console.Error.WriteLine("PlotterController [port] [-conveyor] [-sheetfeed] [-kinematix]");
                return 1;
            }

            using (var controller = new ControllerStandIn(port, options.Contains("-conveyor"), options.Contains("-sheetfeed"), options.Contains("-kinematix"), Console.Out))
            {
                controller.Start();
                Console.WriteLine("Plotter controller stand-in on 127.0.0.1:{0}; Enter stops it.", controller.Port);
                Console.ReadLine();
            }

            return 0;
        }
    }
}
