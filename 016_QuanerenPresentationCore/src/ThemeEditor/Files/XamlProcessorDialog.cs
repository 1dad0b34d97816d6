/*
 * Applies a set of resource revisions to a XAML resource file on disk and shows progress lines in
 * a modal window. The constructor starts a background task at once. That task loads the file and
 * builds an alias table from the root element. For each revision it builds a new element from the
 * resource's type name and looks for a top-level element whose x:Static key resolves to the same
 * container type and key. It replaces that element in place, or appends the new one to the root
 * when none matches. Messages reach the bound Updates collection through the window's dispatcher,
 * and a missing namespace alias is asked of the user on that thread before the file is
 * overwritten.
 */
using System;
using System.Xml;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Markup;
using System.Windows.Threading;
using Quaneren.Presentation.Core.ThemeEditor.Revisions;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Threading;
using System.Globalization;

namespace Quaneren.Presentation.Core.ThemeEditor.Files
{
	[System.Reflection.Obfuscation(Exclude = true)]
	public class XamlProcessorDialog
	{
		/// <summary>
		/// Element names that may be replaced. A keyed match whose name is not listed is skipped
		/// with a warning and the search goes on, so the revision is appended if nothing else
		/// matches.
		/// </summary>
		private static readonly ReadOnlyCollection<XName> ResourceTypeNames = new ReadOnlyCollection<XName>(new[]
		{
			XamlConstants.SolidColorBrush,
			XamlConstants.LinearGradientBrush,
			XamlConstants.RadialGradientBrush,
			XamlConstants.Thickness,
			XamlConstants.CornerRadius
		});


		/// <summary>
		/// Bound by the window; changed only through ReportUpdate, which runs on the dispatcher
		/// thread.
		/// </summary>
		private readonly ObservableCollection<string> _updates = new ObservableCollection<string>();
		public ObservableCollection<string> Updates { get { return _updates; } }

		private readonly string _fileName;
		private readonly ResourceRevisionCollection _resourceRevisions;
		private readonly Dispatcher _dispatcher;
		/// <summary>
		/// Its token is given to the task and checked once per compared element.
		/// </summary>
		private readonly CancellationTokenSource _cts;

		/// <summary>
		/// Keyed by element name; CreateNewElementFromRevision compares each key's local name with
		/// the revision's type name, e.g. a System.Windows.Media.SolidColorBrush revision picks
		/// CreateSolidColorBrushElement.
		/// </summary>
		private readonly Dictionary<XName, CreateResourceElementMethod> _createResourceElementMethods;
		private delegate XElement CreateResourceElementMethod(XamlNamespaces namespaces, ResourceRevision revision);

		public XamlProcessorDialog(string fileName, ResourceRevisionCollection resourceRevisions, Dispatcher dispatcher)
		{
			_fileName = fileName;
			_resourceRevisions = resourceRevisions;
			_dispatcher = dispatcher;
			_createResourceElementMethods = new Dictionary<XName, CreateResourceElementMethod>
			{
				{ XamlConstants.SolidColorBrush, CreateSolidColorBrushElement },
				{ XamlConstants.LinearGradientBrush, CreateLinearGradientBrushElement },
				{ XamlConstants.RadialGradientBrush, CreateRadialGradientBrushElement },
				{ XamlConstants.Thickness, CreateThicknessElement },
				{ XamlConstants.CornerRadius, CreateCornerRadiusElement }
			};
			_cts = new CancellationTokenSource();
			// The work starts before the window is shown. BeginInvoke updates wait in the
			// dispatcher queue, and the blocking Invoke in AddNamespaceAlias only returns once
			// ShowDialog runs the dispatcher loop.
			Task.Factory.StartNew(ProcessXamlTask, _cts.Token, TaskCreationOptions.AttachedToParent);
		}

		/// <summary>
		/// Checks that the file exists, then binds a new processor to a new window and shows it
		/// modally, owned by the first open ThemeEditorWindow or by none.
		/// </summary>
		public static void ShowDialog(string fileName, ResourceRevisionCollection resourceRevisions)
		{
			if (!File.Exists(fileName))
			{
				UniformMessageBox.ShowError("The file does not exist:\n" + fileName, MessageBoxButton.OK, null);
				return;
			}

			var window = new XamlProcessorWindow();
			var dialog = new XamlProcessorDialog(fileName, resourceRevisions, window.Dispatcher);
			window.DataContext = dialog;
			window.Owner = Application.Current.Windows.OfType<ThemeEditorWindow>().FirstOrDefault();
			window.ShowDialog();
		}

		private void ReportUpdate(string message)
		{
			_updates.Add(message);
		}

		/// <summary>
		/// Formats on the worker thread but queues the add to the window's thread, so the bound
		/// collection is only changed where WPF expects it.
		/// </summary>
		private void DispatchUpdate(string format, params object[] args)
		{
			_dispatcher.BeginInvoke(new Action<string>(ReportUpdate), string.Format(format, args));
		}

		/// <summary>
		/// Assemblies referenced by the entry assembly, loaded once on first use by
		/// FindClrNamespaceFromXmlNamespace and then reused; those that fail to load are left out.
		/// </summary>
		private static List<Assembly> _loadedAssemblies;

		/// <summary>
		/// Loads by simple name only; any load failure yields null.
		/// </summary>
		private static Assembly TryLoadAssembly(AssemblyName name)
		{
			try
			{
				return Assembly.Load(name.Name);
			}
			catch (Exception)
			{
				return null;
			}
		}

		/// <summary>
		/// Maps an XML namespace URI back to a CLR namespace through the XmlnsDefinitionAttribute
		/// entries of the cached assemblies. A candidate counts only if the named type exists under
		/// it in that assembly and, when a property name is given, has that public property. This
		/// picks the right one when a URI covers several CLR namespaces. An assembly that throws is
		/// skipped, and null means no fit.
		/// </summary>
		private static string FindClrNamespaceFromXmlNamespace(string xmlNamespace, string typeName, string propertyName)
		{
			if(_loadedAssemblies == null)
			{
				_loadedAssemblies =
					Assembly.GetEntryAssembly().GetReferencedAssemblies()
						.Select(TryLoadAssembly)
						.Where(a => a != null)
						.ToList();
			}

			foreach(var assembly in _loadedAssemblies)
			{
				try
				{
					if (!Attribute.IsDefined(assembly, typeof(XmlnsDefinitionAttribute)))
						continue;

					var xmlnsList =
						assembly.GetCustomAttributes(typeof(XmlnsDefinitionAttribute), false)
							.OfType<XmlnsDefinitionAttribute>()
							.Where(a => a.XmlNamespace == xmlNamespace);

					foreach (var xmlns in xmlnsList)
					{
						if(!string.IsNullOrWhiteSpace(typeName))
						{
							var type = assembly.GetType(string.Format("{0}.{1}", xmlns.ClrNamespace, typeName));
							if (type == null)
								continue;

							if (!string.IsNullOrWhiteSpace(propertyName) &&
								type.GetProperty(propertyName) == null)
								continue;
						}

						return xmlns.ClrNamespace;
					}
				}
				catch (Exception) { }
			}

			return null;
		}

		private const string XmlNamespaceTag = "http://";
		private const string ClrNamespaceTag = "clr-namespace:";
		private const string ClrAssemblyTag = ";assembly=";

		private const string XamlStatic = "x:Static";

		private string GetFullResourceKeyPath(XamlNamespaces namespaces, XAttribute attribute)
		{
			// Removes x:Static and outer braces and spaces, e.g. "{x:Static local:Colors.Accent}"
			// becomes "local:Colors.Accent".
			var keyValue = attribute.Value.Replace(XamlStatic, "").Trim('{', '}', ' ');

			var alias = "";
			var type = "";
			var property = "";

			var aliasIndex = keyValue.IndexOf(":", StringComparison.Ordinal);
			if(aliasIndex == -1)
			{
				DispatchUpdate("WARNING: Failed parsing key attribute. Couldn't find index to \":\".\n");
				return null;
			}

			alias = keyValue.Substring(0, aliasIndex);
			// The part after the first colon must be exactly Type.Property; "A.B.Key" or a bare
			// "Key" returns null with no warning.
			var typeAndProperty = keyValue.Substring(aliasIndex + 1, keyValue.Length - aliasIndex - 1).Split('.');
			if(typeAndProperty.Length != 2)
			{
				return null;
			}

			type = typeAndProperty[0];
			property = typeAndProperty[1];

			if(!namespaces.ContainsKey(alias))
			{
				DispatchUpdate("WARNING: Parsed alias \"{0}\", but it does not exist in the namespace dictionary.\n", alias);
				return null;
			}

			var aliasPath = namespaces[alias];
			// For a clr-namespace alias, the prefix and any assembly suffix are dropped, e.g.
			// "clr-namespace:My.Themes;assembly=My.Lib" gives "My.Themes". A URI alias is resolved
			// by reflection and is kept as is when that fails.
			if(aliasPath.StartsWith(ClrNamespaceTag))
			{
				aliasPath = aliasPath.Replace(ClrNamespaceTag, "");
				var index = aliasPath.IndexOf(ClrAssemblyTag, StringComparison.Ordinal);
				if(index != -1)
				{
					aliasPath = aliasPath.Substring(0, index);
				}
			}
			else if(aliasPath.StartsWith(XmlNamespaceTag))
			{
				var path = FindClrNamespaceFromXmlNamespace(aliasPath, type, property);
				if(path != null)
				{
					aliasPath = path;
				}
			}

			// E.g. "My.Themes.Colors.Accent", compared with the container type's full name plus
			// the key.
			return string.Format("{0}.{1}.{2}", aliasPath, type, property);
		}

		private bool HasKeyAttributeWithResourceKey(XamlNamespaces namespaces, XElement element, string resourceKey)
		{
			XAttribute attribute = element.Attribute(XamlConstants.Key);
			if (attribute == null)
				return false;

			// Only x:Static keys can match; plain string keys are never replaced.
			if (!attribute.Value.Contains(XamlStatic))
				return false;

			return resourceKey == GetFullResourceKeyPath(namespaces, attribute);
		}

		private XElement GetMatchingResourceElement(List<XElement> elements, ResourceRevision revision, XamlNamespaces namespaces, CancellationToken token)
		{
			var resourceKey = string.Format("{0}.{1}", revision.ContainerType.FullName, revision.ResourceKey);

			foreach(var element in elements)
			{
				// A cancellation throws here and ends the whole run through the catch in
				// ProcessXamlTask.
				token.ThrowIfCancellationRequested();

				if(HasKeyAttributeWithResourceKey(namespaces, element, resourceKey))
				{
					if (ResourceTypeNames.Contains(element.Name) == false)
					{
						DispatchUpdate("WARNING: Element type not supported: {0}\n", element.Name);
						continue;
					}

					return element;
				}	
			}

			return null;
		}

		/// <summary>
		/// Takes the first XmlnsDefinitionAttribute in the type's own assembly whose CLR namespace
		/// equals the type's. It then returns the key of the first alias bound to that URI, or the
		/// default pair's key when no alias is bound to it.
		/// </summary>
		private static string GetAliasFromAttributes(XamlNamespaces namespaces, Type type)
		{
			var xmlnsAttributes =
				type.Assembly.GetCustomAttributes(typeof(XmlnsDefinitionAttribute), false)
					.OfType<XmlnsDefinitionAttribute>()
					.ToList();

			if(xmlnsAttributes.Count > 0)
			{
				var ns = xmlnsAttributes.FirstOrDefault(a => a.ClrNamespace == type.Namespace);
				if(ns != null)
				{
					var alias = namespaces.FirstOrDefault(p => p.Value == ns.XmlNamespace);
					return alias.Key;
				}
			}

			return null;
		}

		/// <summary>
		/// Accepts an alias written either as "clr-namespace:X" or as
		/// "clr-namespace:X;assembly=Name".
		/// </summary>
		private static string GetAliasFromNamespacesAsClr(XamlNamespaces namespaces, Type type)
		{
			var clrNamespace1 = string.Format("{0}{1}", ClrNamespaceTag, type.Namespace);
			var clrNamespace2 = string.Format("{0}{1}{2}{3}", ClrNamespaceTag, type.Namespace, ClrAssemblyTag, type.Assembly.GetName().Name);
			var alias = namespaces.FirstOrDefault(p => p.Value == clrNamespace1 || p.Value == clrNamespace2);
			return alias.Key;
		}

		/// <summary>
		/// Adds the assembly suffix only for types outside the entry assembly.
		/// </summary>
		private static string GetClrNamespaceFromType(Type type)
		{
			if (Assembly.GetEntryAssembly() != type.Assembly)
			{
				return string.Format("{0}{1}{2}{3}", ClrNamespaceTag, type.Namespace, ClrAssemblyTag, type.Assembly.GetName().Name);
			}
			return string.Format("{0}{1}", ClrNamespaceTag, type.Namespace);
		}

		/// <summary>
		/// Prefers a URI that any referenced assembly declares for the type's CLR namespace, and
		/// otherwise falls back to a clr-namespace string.
		/// </summary>
		private static string GetNamespaceFromType(Type type)
		{
			foreach (var reference in Assembly.GetEntryAssembly().GetReferencedAssemblies())
			{
				try
				{
					var assembly = Assembly.Load(reference.Name);
					if (Attribute.IsDefined(assembly, typeof (XmlnsDefinitionAttribute)) == false)
						continue;

					var attribute =
						assembly.GetCustomAttributes(typeof (XmlnsDefinitionAttribute), false)
							.OfType<XmlnsDefinitionAttribute>()
							.FirstOrDefault(a => a.ClrNamespace == type.Namespace);

					if (attribute == null)
						continue;

					return attribute.XmlNamespace;
				}
				catch(Exception)
				{
					continue;
				}
			}

			return GetClrNamespaceFromType(type);
		}

		private static string GetNamespaceAliasFromUser(XamlNamespaces namespaces, string path)
		{
			var alias = XamlNamespaceAliasDialog.ShowDialog(namespaces, path);
			return alias == null ? null : alias.Alias;
		}

		/// <summary>
		/// Returns the first free name from p1 to p99, e.g. p3 when p1 and p2 are taken. When all
		/// are used it throws, which aborts the run.
		/// </summary>
		private static string GenerateAvailableNamespaceAlias(XamlNamespaces namespaces)
		{
			for(int i = 1; i < 100; i++)
			{
				var key = string.Format("p{0}", i);
				if (namespaces.ContainsKey(key) == false)
					return key;
			}

			throw new IndexOutOfRangeException("No auto-generated namespace alias name available from p[1-99].");
		}

		private string AddNamespaceAlias(XamlNamespaces namespaces, Type type)
		{
			var ns = GetNamespaceFromType(type);
			// Invoke blocks this worker until the user closes the alias dialog on the UI thread.
			var alias = _dispatcher.Invoke(() => GetNamespaceAliasFromUser(namespaces, ns));

			if (string.IsNullOrWhiteSpace(alias))
			{
				alias = GenerateAvailableNamespaceAlias(namespaces);
			}

			// Recorded in the shared table so later revisions for the same namespace find this
			// alias instead of asking again.
			namespaces.Add(alias, ns);
			DispatchUpdate("Added namespace to root element: {0} -> {1}\n", alias, ns);
			return alias;
		}

		/// <summary>
		/// The first non-null result wins: alias from assembly attributes, then an existing
		/// clr-namespace alias, and only then the user or a generated name.
		/// </summary>
		private string GetNamespaceAlias(XamlNamespaces namespaces, Type type)
		{
			return GetAliasFromAttributes(namespaces, type) ??
				   GetAliasFromNamespacesAsClr(namespaces, type) ??
				   AddNamespaceAlias(namespaces, type);
		}

		private XAttribute GetResourceKeyAttribute(XamlNamespaces namespaces, ResourceRevision revision)
		{
			var alias = GetNamespaceAlias(namespaces, revision.ContainerType);
			// Doubled braces are literal braces, giving e.g. "{x:Static local:Colors.Accent}"; the
			// simple type name relies on the alias pointing at its namespace.
			var key = string.Format("{{{0} {1}:{2}.{3}}}", XamlStatic, alias, revision.ContainerType.Name, revision.ResourceKey);
			return new XAttribute(XamlConstants.Key, key);
		}

		private XElement CreateSolidColorBrushElement(XamlNamespaces namespaces, ResourceRevision revision)
		{
			// The builder was chosen by type name, so a resource of a different type throws
			// InvalidCastException here, which ends the run.
			var brush = (SolidColorBrush) revision.NewResource;

			return new XElement(XamlConstants.SolidColorBrush,
				GetResourceKeyAttribute(namespaces, revision),
				new XAttribute(XamlConstants.Color, brush.Color));
		}

		/// <summary>
		/// Writes only values that differ from the WPF defaults: MappingMode only when Absolute,
		/// SpreadMethod only for Reflect or Repeat, and ColorInterpolationMode only for ScRgb. The
		/// goto cases let Absolute reach the shared checks and ScRgb reach the yield break. Unknown
		/// enum values throw.
		/// </summary>
		private static IEnumerable<XAttribute> GetGradientBrushAttributes(GradientBrush brush)
		{
			switch (brush.MappingMode)
			{
				case BrushMappingMode.Absolute:
					yield return new XAttribute(XamlConstants.MappingMode, brush.MappingMode);
					goto case BrushMappingMode.RelativeToBoundingBox;

				case BrushMappingMode.RelativeToBoundingBox:
					switch (brush.SpreadMethod)
					{
						case GradientSpreadMethod.Pad:
							break;
						case GradientSpreadMethod.Reflect:
						case GradientSpreadMethod.Repeat:
							yield return new XAttribute(XamlConstants.SpreadMethod, brush.SpreadMethod);
							break;
						default:
							throw new ArgumentOutOfRangeException();
					}

					switch (brush.ColorInterpolationMode)
					{
						case ColorInterpolationMode.ScRgbLinearInterpolation:
							yield return new XAttribute(XamlConstants.ColorInterpolationMode, brush.ColorInterpolationMode);
							goto case ColorInterpolationMode.SRgbLinearInterpolation;

						case ColorInterpolationMode.SRgbLinearInterpolation:
							yield break;

						default:
							throw new ArgumentOutOfRangeException();
					}
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		private static IEnumerable<XElement> GetGradientStopElements(GradientBrush brush)
		{
			return brush.GradientStops.Select(s => new XElement(XamlConstants.GradientStop,
				new XAttribute(XamlConstants.Color, s.Color),
				new XAttribute(XamlConstants.Offset, s.Offset)));
		}

		private XElement CreateLinearGradientBrushElement(XamlNamespaces namespaces, ResourceRevision revision)
		{
			var brush = (LinearGradientBrush)revision.NewResource;

			return new XElement(XamlConstants.LinearGradientBrush,
				GetResourceKeyAttribute(namespaces, revision),
				new XAttribute(XamlConstants.StartPoint, brush.StartPoint.ToString(CultureInfo.InvariantCulture)),
				new XAttribute(XamlConstants.EndPoint, brush.EndPoint.ToString(CultureInfo.InvariantCulture)),
				GetGradientBrushAttributes(brush),
				GetGradientStopElements(brush)
			);
		}

		private XElement CreateRadialGradientBrushElement(XamlNamespaces namespaces, ResourceRevision revision)
		{
			var brush = (RadialGradientBrush)revision.NewResource;

			return new XElement(XamlConstants.RadialGradientBrush,
				GetResourceKeyAttribute(namespaces, revision),
				new XAttribute(XamlConstants.GradientOrigin, brush.GradientOrigin.ToString(CultureInfo.InvariantCulture)),
				new XAttribute(XamlConstants.Center, brush.Center.ToString(CultureInfo.InvariantCulture)),
				new XAttribute(XamlConstants.RadiusX, brush.RadiusX),
				new XAttribute(XamlConstants.RadiusY, brush.RadiusY),
				GetGradientBrushAttributes(brush),
				GetGradientStopElements(brush)
			);
		}

		private XElement CreateThicknessElement(XamlNamespaces namespaces, ResourceRevision revision)
		{
			var thickness = (Thickness)revision.NewResource;

			return new XElement(XamlConstants.Thickness,
				GetResourceKeyAttribute(namespaces, revision),
				new XAttribute(XamlConstants.Top, thickness.Top),
				new XAttribute(XamlConstants.Left, thickness.Left),
				new XAttribute(XamlConstants.Right, thickness.Right),
				new XAttribute(XamlConstants.Bottom, thickness.Bottom));
		}

		private XElement CreateCornerRadiusElement(XamlNamespaces namespaces, ResourceRevision revision)
		{
			var radius = (CornerRadius)revision.NewResource;

			return new XElement(XamlConstants.CornerRadius,
				GetResourceKeyAttribute(namespaces, revision),
				new XAttribute(XamlConstants.TopLeft, radius.TopLeft),
				new XAttribute(XamlConstants.TopRight, radius.TopRight),
				new XAttribute(XamlConstants.BottomRight, radius.BottomRight),
				new XAttribute(XamlConstants.BottomLeft, radius.BottomLeft));
		}

		private XElement CreateNewElementFromRevision(XamlNamespaces namespaces, ResourceRevision revision)
		{
			// Matches on local name only, so any type with a listed simple name selects that
			// builder.
			var item = _createResourceElementMethods.FirstOrDefault(i => i.Key.LocalName == revision.NewResourceType.Name);
			if (item.Value == null)
				return null;

			return item.Value(namespaces, revision);
		}

		private static string GetReportWithAdd(ResourceRevision revision)
		{
			return string.Format("{0}:\n- Container: {1}\n- Old Resource Type: {2}\n- New Resource Type: {3}\n- Persistance: Added\n",
				revision.ResourceKey, revision.ContainerType.FullName, revision.OldResourceType, revision.NewResourceType);
		}

		private static string GetReportWithUpdate(ResourceRevision revision)
		{
			return string.Format("{0}:\n- Container: {1}\n- Old Resource Type: {2}\n- New Resource Type: {3}\n- Persistance: Updated\n",
				revision.ResourceKey, revision.ContainerType.FullName, revision.OldResourceType, revision.NewResourceType);
		}

		private void ProcessXamlTask(object state)
		{
			var token = _cts.Token;

			try
			{
				// The root must exist, carry attributes and have children, or an XmlException is
				// reported and nothing is written.
				XDocument document = XDocument.Load(_fileName);

				if (document.Root == null)
					throw new XmlException("Empty root.");

				if (document.Root.HasAttributes == false)
					throw new XmlException("Missing namespaces.");

				// A snapshot taken before any edits; elements appended during the run are not
				// searched by later revisions.
				var elements = document.Root.Elements().ToList();
				if (elements.Count == 0)
					throw new XmlException("No root elements?");

				var namespaces = new XamlNamespaces(document.Root);

				foreach (var revision in _resourceRevisions)
				{
					// Built before searching so unsupported types leave the document untouched;
					// building can also add a namespace alias.
					XElement newElement = CreateNewElementFromRevision(namespaces, revision);
					if (newElement == null)
					{
						DispatchUpdate("WARNING: Resource type not supported: {0}\n", revision.NewResourceType.FullName);
						continue;
					}

					XElement matchingElement = GetMatchingResourceElement(elements, revision, namespaces, token);
					if (matchingElement == null)
					{
						document.Root.Add(newElement);
						DispatchUpdate(GetReportWithAdd(revision));
					}
					else
					{
						// Adding after and then removing keeps the replacement at the original
						// position.
						matchingElement.AddAfterSelf(newElement);
						matchingElement.Remove();
						DispatchUpdate(GetReportWithUpdate(revision));
					}
				}

				var settings = new XmlWriterSettings
				{
					OmitXmlDeclaration = true,
					Indent = true,
					IndentChars = "\t"
				};

				// The file is truncated and rewritten only after every revision was applied, so an
				// earlier exception leaves it unchanged.
				using (var fs = File.Create(_fileName))
				{
					using (var writer = XmlWriter.Create(fs, settings))
					{
						document.Root.Save(writer);
					}
				}

				DispatchUpdate("All done.");
			}
			catch (Exception e)
			{
				DispatchUpdate("There was an exception while processing:");
				DispatchUpdate(e.Message);
			}
		}
	}
}
