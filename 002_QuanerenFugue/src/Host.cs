/*
 * Hosts modules by running an executable in its own AppDomain, whose base directory and config
 * file sit next to it. Input and the output pipe name go to the module through the domain's data
 * slots, under the keys in Identifiers, and Client reads them back. When a callback is given, a
 * one-connection named pipe server is opened before the module starts, and the server passes the
 * collected output to the callback.
 */
using System;
using System.IO.Pipes;
using System.IO;

namespace Quaneren.Fugue
{
	public delegate void ModuleOutputCallBack(string result);

	public static class Host
	{
		public static AppDomain BuidAppDomain(string path)
		{
			string appBase = Path.GetDirectoryName(path);
			string name = Path.GetFileName(path);
			var setup = new AppDomainSetup();
			setup.ApplicationBase = appBase;
			// The config path is the executable path plus ".config", e.g. C:\m\Mod.exe gives
			// C:\m\Mod.exe.config.
			setup.ConfigurationFile = path + ".config";
			var evidence = new System.Security.Policy.Evidence(AppDomain.CurrentDomain.Evidence);
			return AppDomain.CreateDomain(name, evidence, setup);
		}

		public static void LaunchModuleAsync(string path)
		{
			LaunchModuleAsync(path, AppDomain.CreateDomain(path));
		}

		public static void LaunchModuleAsync(string path, ModuleOutputCallBack callback)
		{
			AppDomain domain = BuidAppDomain(path);
			SetupHostPipe(domain, callback);
			LaunchModuleAsync(path, domain);
		}

		public static void LaunchModuleAsync(string path, AppDomain moduleDomain)
		{
			string currentDir = Directory.GetCurrentDirectory();
			// Switches the process-wide current directory while the module runs; it is
			// restored afterwards, even if execution throws.
			Directory.SetCurrentDirectory(moduleDomain.BaseDirectory);
			// Runs synchronously despite the name; the call returns only when the module's
			// entry point returns, and a module that cannot be loaded or throws fails the call.
			try
			{
				moduleDomain.ExecuteAssembly(path);
			}
			finally
			{
				Directory.SetCurrentDirectory(currentDir);
			}
		}

		public static void LaunchModuleAsync(string path, string input)
		{
			AppDomain domain = BuidAppDomain(path);
			SetInput(domain, input);
			LaunchModuleAsync(path, domain);
		}

		public static void LaunchModuleAsync(string path, string input, ModuleOutputCallBack callback)
		{
			AppDomain domain = BuidAppDomain(path);
			SetInput(domain, input);
			SetupHostPipe(domain, callback);
			LaunchModuleAsync(path, domain);
		}

		private static void SetInput(AppDomain moduleDomain, string input)
		{
			moduleDomain.SetData(Identifiers.InputArgumentName, input);
		}

		private static void SetupHostPipe(AppDomain moduleDomain, ModuleOutputCallBack callback)
		{
			// A fresh Guid makes each pipe name unique, so launches running at the same time don't
			// collide.
			string pipeName = "Quaneren.Fugue." + Guid.NewGuid().ToString();
			moduleDomain.SetData(Identifiers.HostPipeNameArgumentName, pipeName);

			var pipeServer = new NamedPipeServerStream(
				pipeName,
				PipeDirection.In,
				1,
				PipeTransmissionMode.Byte,
				PipeOptions.Asynchronous);

			// The callback runs on a thread-pool thread once the module connects and closes its
			// end. It receives all lines joined without newlines, so "a" and "b" arrive as "ab".
			pipeServer.BeginWaitForConnection(s =>
				{
					pipeServer.EndWaitForConnection(s);
					string output = "";
					using (var sr = new StreamReader(pipeServer, true))
					{
						string line = "";
						while ((line = sr.ReadLine()) != null)
						{
							output += line;
						}
					}
					callback(output);
				}, null
			);
		}
	}
}
