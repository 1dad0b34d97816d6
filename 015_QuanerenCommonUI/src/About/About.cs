/*
 * Base view-model for about screens. It holds one assembly, which is the entry assembly unless
 * another is given, and reads that assembly's assembly-level attributes. When the assembly is
 * loaded reflection-only, it reads them through CustomAttributeData and CreateAttribute. It also
 * exposes lazily created RelayCommands that open web addresses, one of them appending the UI
 * language, plus a clipboard helper. AboutCompany derives from it: it fills the company name and
 * title once in its constructor and reloads its logo whenever the theme changes, so the image
 * matches a light or dark theme.
 */
using Quaneren.Core;
using Quaneren.Presentation.Core.Clipboard;
using Quaneren.Presentation.Core.Help;
using GalaSoft.MvvmLight.Command;
using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows;

namespace Quaneren.Common.UI.About
{
	[System.Reflection.Obfuscation(Exclude = true)]
	public abstract class About : ObservableObject
	{
		private readonly System.Reflection.Assembly _assembly;

		/// <summary>
		/// Defaults to the process entry assembly, the same one AboutCompany reads its company name
		/// from.
		/// </summary>
		protected About() : this(System.Reflection.Assembly.GetEntryAssembly())
		{
		}

		protected About(System.Reflection.Assembly assembly)
		{
			_assembly = assembly;
		}

		public System.Reflection.Assembly Assembly => _assembly;

		protected T GetAttribute<T>() where T : System.Attribute
		{
			return GetAttribute<T>(_assembly);
		}

		private static System.Reflection.Assembly ReflectionOnlyAssemblyResolve(object sender, ResolveEventArgs args)
		{
			return System.Reflection.Assembly.ReflectionOnlyLoad(args.Name);
		}

		/// <summary>
		/// Both branches use First, so an assembly without a T attribute throws
		/// InvalidOperationException; callers must only ask for attributes the assembly carries.
		/// </summary>
		public static T GetAttribute<T>(System.Reflection.Assembly assembly) where T : System.Attribute
		{
			T attribute;
			if (assembly.ReflectionOnly)
			{
				// GetCustomAttributes cannot instantiate attributes of a reflection-only assembly,
				// so the attribute is rebuilt from its metadata instead. The handler lets
				// referenced assemblies load by name during that work and is removed in finally,
				// so it covers only this lookup.
				AppDomain.CurrentDomain.ReflectionOnlyAssemblyResolve += ReflectionOnlyAssemblyResolve;
				try
				{
					attribute = (T) CustomAttributeData.GetCustomAttributes(assembly)
						.First(attrib => attrib.AttributeType == typeof(T)).CreateAttribute();
				}
				finally
				{
					AppDomain.CurrentDomain.ReflectionOnlyAssemblyResolve -= ReflectionOnlyAssemblyResolve;
				}
			}
			else
			{
				return (T) assembly.GetCustomAttributes(typeof(T), false).First();
			}

			return attribute;
		}

		private RelayCommand<string> _openWebAddressCommand;

		/// <summary>
		/// Created on first access and then reused, so bindings always get the same command
		/// instance.
		/// </summary>
		public RelayCommand<string> OpenWebAddressCommand => _openWebAddressCommand ?? (_openWebAddressCommand = new RelayCommand<string>(OpenWebAddress));

		public static void OpenWebAddress(string address)
		{
			WebHelpManager.OpenWebAddress(address);
		}

		private RelayCommand<string> _openLanguageWebUrlCommand;

		public RelayCommand<string> OpenLanguageWebUrlCommand => _openLanguageWebUrlCommand ?? (_openLanguageWebUrlCommand = new RelayCommand<string>(OpenLanguageWebUrl));

		public static void OpenLanguageWebUrl(string url)
		{
			var culture = Thread.CurrentThread.CurrentUICulture;
			// Non-English UI cultures get a lang query parameter, with a slash added first when
			// missing: under a German UI culture "products" becomes "products/?lang=de". An
			// English or null culture leaves the URL exactly as passed.
			if ((culture != null) && (!culture.TwoLetterISOLanguageName.Equals("en", StringComparison.OrdinalIgnoreCase)))
			{
				if (url[url.Length - 1] != '/')
				{
					url += '/';
				}

				url += "?lang=";
				url += culture.TwoLetterISOLanguageName.ToLower();
			}

			OpenWebAddress(url);
		}

		public static void CopyToClipboard(string clipboardText)
		{
			ClipboardEx.SetText(clipboardText, TextDataFormat.UnicodeText);
		}
	}

	[System.Reflection.Obfuscation(Exclude = true)]
	public class AboutCompany : About
	{
		public AboutCompany()
		{
			string companyName = null;
			try
			{
				// The null-conditional and the empty catch mean that any failure to read the
				// company attribute falls back to the fixed default name below. That includes
				// having no entry assembly or an assembly without the attribute, where First
				// throws.
				companyName = ((AssemblyCompanyAttribute)System.Reflection.Assembly.GetEntryAssembly()?.GetCustomAttributes(typeof(AssemblyCompanyAttribute), false).First())?.Company;
			}
			catch
			{
			}
			if (string.IsNullOrEmpty(companyName))
			{
				companyName = "Quaneren";
			}

			CompanyName = companyName;
			// Title is computed once here from the company name; only the logo follows later theme
			// changes.
			Title = string.Format(AboutResources.AboutSomething, companyName);
			LoadCompanyImage();
			// Each theme change reloads the logo and raises a property change, so bound images
			// switch between the light and dark logo files.
			Presentation.Core.UniformThemeManager.CurrentThemeChanged += App_CurrentThemeChanged;
		}

		public string Title { get; }

		public string CompanyName { get; }

		public System.Windows.Media.ImageSource CompanyImage { get; private set; }

		private static string GetCompanyLogoUriString(bool isLight)
		{
			// Dark themes get the dark logo file and light themes the light one, both packed as
			// resources in the presentation core assembly.
			if (!isLight)
				return "pack://application:,,,/Quaneren.Presentation.Core;component/Resources/Logos/QuanerenDark.png";
			return "pack://application:,,,/Quaneren.Presentation.Core;component/Resources/Logos/QuanerenLight.png";
		}

		private void LoadCompanyImage()
		{
			CompanyImage = GetCompanyLogoUriString(Presentation.Core.UniformThemeManager.IsCurrentlyAppliedThemeLight).LoadAsImage().Image;
			RaisePropertyChanged(() => CompanyImage);
		}
		private void App_CurrentThemeChanged(object sender, EventArgs e)
		{
			LoadCompanyImage();
		}
	}
}
