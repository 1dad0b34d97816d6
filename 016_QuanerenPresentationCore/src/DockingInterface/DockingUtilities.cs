/*
 * Checks a saved layout file before it is used: it must parse as XML, have at least one UIElement
 * marked as a Workspace, and list every required tool window SerializationId.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Linq;

namespace Quaneren.Presentation.Core.DockingInterface
{
public static class DockingUtilities
{
	private static bool HasWorkspace(XDocument document)
	{
		return document.Descendants(XName.Get("UIElement")).Any(e =>
		{
			// The Workspace marker is the xsi:type attribute from the XML Schema instance
			// namespace.
			var attribute = e.Attribute(XName.Get("type", "http://www.w3.org/2001/XMLSchema-instance"));
			if (attribute == null)
			{
				return false;
			}
			return attribute.Value == "Workspace";
		});
	}

	private static bool HasSerializationIds(XDocument document, ReadOnlyCollection<string> serializationIds)
	{
		var ids = document
			.Descendants(XName.Get("ToolWindow"))
			.Select(e =>
			{
				return e.Attribute(XName.Get("SerializationId"));
			})
			.Where(a => a != null)
			.Select(a => a.Value)
			.ToList();

		// An empty set of required ids passes whenever the Workspace check passes.
		return serializationIds.All(id => ids.Contains(id));
	}

	public static bool ValidateLayoutFile(string path, IEnumerable<string> serializationIds)
	{
		try
		{
			var document = XDocument.Load(path);

			return HasWorkspace(document) &&
			       HasSerializationIds(document, serializationIds.ToList().AsReadOnly());
		}
		catch (Exception) { }

		return false;
	}
}
}
