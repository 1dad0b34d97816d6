/*
 * Starts another process from the assembly that holds the application container. It passes the
 * current process id as the argument, for example "/pid:4812" for process 4812.
 */
using System;
using System.Diagnostics;
using System.IO;
using Quaneren.CadShotVision.Composition;

namespace Quaneren.CadShotVision.Debugging
{
	internal static class ProcessLauncher
	{
		public static readonly string ProcessIdArgument = "/pid:";

		private static string GetProcessIdArgument()
		{
			return string.Format("{0}{1}", ProcessIdArgument, Process.GetCurrentProcess().Id);
		}

		public static void Open()
		{
			// Assembly.Location is an absolute path, so Path.Combine returns it unchanged and the
			// base directory has no effect.
			string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ApplicationContainer.Default.GetType().Assembly.Location);
			string arguments = GetProcessIdArgument();
			Process.Start(file, arguments);
		}
	}
}
