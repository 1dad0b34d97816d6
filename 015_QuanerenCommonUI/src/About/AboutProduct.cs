using Quaneren.Core;
using System;
using System.Reflection;
using System.Windows;

namespace Quaneren.Common.UI.About
{
	[System.Reflection.Obfuscation(Exclude = true)]
	public class AboutProduct : About
	{
		public AboutProduct(bool usesDirectX = true) : this(System.Reflection.Assembly.GetEntryAssembly(), usesDirectX)
		{
		}

		public AboutProduct(System.Reflection.Assembly assembly, bool usesDirectX = true) : base(assembly)
		{
			UsesDirectX = usesDirectX;

			Product = this.GetAttribute<AssemblyProductAttribute>().Product;
			Copyright = this.GetAttribute<AssemblyCopyrightAttribute>().Copyright;

			// Reads the AssemblyName from the file at Location, so the assembly must have been
			// loaded from a file on disk.
			Version = GetVersionString(AssemblyName.GetAssemblyName(assembly.Location));
		}

		public AboutProduct(string productName, string version, System.Reflection.Assembly assembly, bool usesDirectX = true) : base(assembly)
		{
			UsesDirectX = usesDirectX;

			Product = productName;
			Version = GetVersionString(AssemblyName.GetAssemblyName(assembly.Location), version);
			Copyright = this.GetAttribute<AssemblyCopyrightAttribute>().Copyright;
		}

		public AboutProduct(string productName, string version, bool usesDirectX = true) : this(productName, version, System.Reflection.Assembly.GetEntryAssembly(), usesDirectX)
		{
		}

		public string Title => string.Format(AboutResources.AboutSomething, Product);

		public virtual string Version { get; }

		public string Copyright { get; }

		public string Product { get; }

		public bool UsesDirectX { get; }

		public virtual string AboutProductUrl => AboutResources.WebsiteProducts;

		private static string GetVersionString(AssemblyName assemblyName, string version = null)
		{
			var platform = Core.About.System.GetPlatform(assemblyName.ProcessorArchitecture);
			if (assemblyName.Version.Major == 0)
			{
				return string.Format(AboutResources.DevelopmentBuildNumber, assemblyName.Version.Revision, platform);
			}
			return (String.IsNullOrEmpty(version) ? assemblyName.Version.ToString() : version) + " (" + platform + ")";
		}
	}
}
