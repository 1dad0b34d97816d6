using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using Quaneren.Core.IO;

namespace Quaneren.Presentation.Core.ThemeEditor.Keys
{
	public static class ResourceKeyFileGenerator
	{
		#region  Public Static Properties

		public static Window ThemeEditorWindow
		{
			get { return Application.Current.Windows.OfType<ThemeEditorWindow>().FirstOrDefault(); }
		}

		#endregion

		#region  Private Static Method

		public static IEnumerable<string> Namespaces
		{
			get
			{
				yield return "using System.CodeDom.Compiler;";
				yield return "using System.ComponentModel;";
				yield return "using System.Windows;";
			}
		}

		private static void WriteNamespaces(StreamWriter writer)
		{
			foreach (var s in Namespaces)
			{
				writer.WriteLine(s);
			}

			writer.WriteLine();
		}

		private static void WriteNamespaceStart(StreamWriter writer, Type containerType)
		{
			writer.WriteLine("namespace {0}", containerType.Namespace);
			writer.WriteLine("{");
		}

		private static void WriteNamespaceEnd(StreamWriter writer)
		{
			writer.WriteLine("}");
		}

		private static void WriteClassDeclarationStart(StreamWriter writer, Type containerType)
		{
			writer.WriteLine("\t/// <summary>");
			writer.WriteLine("\t/// A class that contains the resource keys for theme assets.");
			writer.WriteLine("\t/// </summary>");
			writer.WriteLine("\t[GeneratedCode(\"Quaneren Theme Editor\", \"1.0\")]");
			writer.WriteLine("\tpublic static class {0}", containerType.Name);
			writer.WriteLine("\t{");
		}

		private static void WriteClassDeclarationEnd(StreamWriter writer)
		{
			writer.WriteLine("\t}");
		}

		private static string GetBackingFieldName(string propertyName)
		{
			return string.Format("_{0}{1}", char.ToLower(propertyName[0]), propertyName.Substring(1, propertyName.Length - 1));
		}

		private static void WritePropertyBackingField(StreamWriter writer, ResourceKeyContainerItem item)
		{
			writer.WriteLine("\t\tstatic ComponentResourceKey {0};", GetBackingFieldName(item.Name));
			writer.WriteLine();
		}

		private static void WritePropertyCategoryAttribute(StreamWriter writer, ResourceKeyContainerItem item)
		{
			if (string.IsNullOrWhiteSpace(item.Category) || item.Category == "None")
			{
				return;
			}

			writer.WriteLine("\t\t[Category(\"{0}\")]", item.Category);
		}

		private static void WriteProperty(StreamWriter writer, Type containerType, ResourceKeyContainerItem item)
		{
			var backingFieldName = GetBackingFieldName(item.Name);
			writer.WriteLine("\t\tpublic static ResourceKey {0}", item.Name);
			writer.WriteLine("\t\t{");
			writer.WriteLine("\t\t\tget {{ return {0} ?? ({0} = new ComponentResourceKey(typeof({1}), \"{2}\")); }}", backingFieldName, containerType.Name, item.Identifier);
			writer.WriteLine("\t\t}");
			writer.WriteLine();
		}

		private static void WriteClassProperty(StreamWriter writer, Type containerType, ResourceKeyContainerItem item)
		{
			WritePropertyBackingField(writer, item);
			writer.WriteLine("\t\t/// <summary>");
			writer.WriteLine("\t\t///");
			writer.WriteLine("\t\t/// </summary>");
			WritePropertyCategoryAttribute(writer, item);
			WriteProperty(writer, containerType, item);
		}

		private static void WriteClassProperties(StreamWriter writer, Type containerType, IEnumerable<ResourceKeyContainerItem> items)
		{
			foreach (var resourceKeyContainerItem in items)
			{
				WriteClassProperty(writer, containerType, resourceKeyContainerItem);
			}
		}

		#endregion

		#region  Public Static Methods

		public static void GenerateFile(string fileName, Type containerType, IEnumerable<ResourceKeyContainerItem> items)
		{
			try
			{
				using (var openResult = FileUtilities.CallabexOpenStream(fileName, FileMode.Create))
				{
					using (var writer = new StreamWriter(openResult.Stream))
					{
						WriteNamespaces(writer);
						WriteNamespaceStart(writer, containerType);
						WriteClassDeclarationStart(writer, containerType);
						WriteClassProperties(writer, containerType, items);
						WriteClassDeclarationEnd(writer);
						WriteNamespaceEnd(writer);
					}
				}

				UniformMessageBox.ShowInformation(ThemeEditorWindow, "Successfully generated file:\n" + fileName);
			}
			catch (Exception ex)
			{
				UniformMessageBox.ShowError(ThemeEditorWindow, "There was an error creating file:\n" + ex.Message);
			}
		}

		#endregion
	}
}
