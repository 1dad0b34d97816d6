/*
 * Finds installed modules by searching a data folder and its subfolders for manifest files. A
 * manifest is kept only if it validates against manifest.xsd, deserializes into Module and leads
 * to an existing executable. The executable's folder comes from Windows Installer's record for the
 * module's Guid, or from the registry uninstall record when msi.dll is absent. The schema-set
 * overloads also drop modules that match no supported schema.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Schema;
using System.IO;
using System.Xml.Serialization;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Quaneren.Fugue
{
	public static class Discovery
	{
		[DllImport("msi.dll", CharSet = CharSet.Unicode)]
		static extern Int32 MsiGetProductInfo(
			string product, string property,
			[Out] StringBuilder valueBuf, ref Int32 len);

		public static IEnumerable<Module> GetModuleDefinitions()
		{
			return GetModuleDefinitions(
				Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Quaneren"),
				"manifest.xml");
		}

		public static IEnumerable<Module> GetModuleDefinitions(XmlSchemaSet supportedSchemas)
		{
			return GetModuleDefinitions(
				Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Quaneren"),
				"manifest.xml",
				supportedSchemas);
		}

		public static IEnumerable<Module> GetModuleDefinitions(string dataFolderPath, string manifestFileName)
		{
			var modules = new List<Module>();
			var manifestFiles = Directory.GetFiles(dataFolderPath, manifestFileName, SearchOption.AllDirectories);

			var s = new XmlSerializer(typeof(Module));
			var schemas = new XmlSchemaSet();
			schemas.Add("http://quaneren.com/fugue/manifest", "manifest.xsd");
			var settings = new XmlReaderSettings();
			settings.ValidationType = ValidationType.Schema;
			settings.Schemas = schemas;
			bool isValid = true;
			// The handler only records failure, so validation errors don't throw; the flag is
			// shared with the loop and reset before each file.
			settings.ValidationEventHandler += delegate(Object sender, ValidationEventArgs e)
			{
				isValid = false;
			};

			foreach (string manifestFile in manifestFiles)
			{
				using (var sr = XmlReader.Create(manifestFile, settings))
				{
					isValid = true;
					// Reading to the end drives validation; a malformed file throws XmlException
					// and is skipped.
					try
					{
						while (sr.Read()) ;
					}
					catch (XmlException)
					{
						continue;
					}
				}
				// A file that passes is opened a second time, without validation, to be
				// deserialized.
				if (isValid)
				{
					using (var sr = XmlReader.Create(manifestFile))
					{
						try
						{
							var module = (Module)s.Deserialize(sr);
							var modulePath = GetModuleEntryPoint(module);
							// An empty path means the module has no install folder or no
							// executable named after it, so it is left out.
							if (modulePath != "")
							{
								module.EntryPoint = modulePath;
								modules.Add(module);
							}
						}
						catch (InvalidOperationException)
						{
							continue;
						}
					}
				}
			}
			return modules;
		}

		public static IEnumerable<Module> GetModuleDefinitions(string dataFolderPath, string manifestFileName, XmlSchemaSet supportedSchemas)
		{
			// Filtering runs after the full scan, so a module with no matching supported schema is
			// dropped.
			return from module in GetModuleDefinitions(dataFolderPath, manifestFileName).Cast<Module>()
				   where GetSupportedSchemas(supportedSchemas, module.Capability).Count() > 0
				   select module;
		}

		public static IEnumerable<XmlSchema> GetSupportedSchemas(XmlSchemaSet supportedSchemas, Capability capability)
		{
			// A schema matches when its Id equals the capability name as text, e.g. "Pattern", and
			// its Version is one the manifest lists.
			return from schema in supportedSchemas.Schemas().Cast<XmlSchema>()
				   where schema.Id == capability.Name.ToString()
				   where capability.Versions.Contains(schema.Version)
				   select schema;
		}

		private static string GetModuleEntryPoint(Module module)
		{
			if (module == null)
			{
				return "";
			}
			string modulePath = GetModuleInstallLocation(module);
			if (!Directory.Exists(modulePath))
			{
				return "";
			}
			// Looks only at the top level of the folder for Name plus ".exe" and takes the first
			// match.
			var files = Directory.GetFiles(modulePath, module.Name + ".exe", SearchOption.TopDirectoryOnly);
			if (files.Length < 1)
			{
				return "";
			}
			return Path.Combine(modulePath, files[0]);
		}

		private static string GetModuleInstallLocation(Module module)
		{
			// A 512-character buffer receives the path; pchBuf is passed by reference so the call
			// can report the length back.
			Int32 pchBuf = 512;
			StringBuilder lpPathBuf = new StringBuilder(pchBuf);
			try
			{
				MsiGetProductInfo(module.Guid, "InstallLocation", lpPathBuf, ref pchBuf);
			}
			catch (DllNotFoundException)
			{
				// Without Windows Installer the install location is read from the product's
				// uninstall record, where installers keep it too.
				return GetUninstallInstallLocation(module.Guid);
			}
			return lpPathBuf.ToString();
		}

		private static string GetUninstallInstallLocation(string productCode)
		{
			string keyPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\" + productCode;
			// The machine-wide key is checked before the per-user one; the first InstallLocation
			// string found wins, and "" means none.
			foreach (Microsoft.Win32.RegistryKey root in new[] { Microsoft.Win32.Registry.LocalMachine, Microsoft.Win32.Registry.CurrentUser })
			{
				using (Microsoft.Win32.RegistryKey key = root.OpenSubKey(keyPath))
				{
					if (key != null && key.GetValue("InstallLocation") is string location)
						return location;
				}
			}
			return "";
		}
	}
}
