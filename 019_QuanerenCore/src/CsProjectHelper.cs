/*
 * Reads and edits MSBuild project XML. It can check whether any item group already holds a child
 * element of a given name whose Include attribute matches a value exactly, and it can find the
 * first item group holding a child of a given name. It can also add a new Include element. The
 * lookup returns null when no group qualifies, and the adder treats null as a request to append a
 * fresh ItemGroup to the root, so the two combine directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Quaneren.Core
{
    public static class CsProjectHelper
    {
        /// <summary>
        /// Only the new ItemGroup built by the adder is placed in this namespace; child element
        /// names come from the caller's XName as given.
        /// </summary>
        public static readonly string NamespaceName = "http://schemas.microsoft.com/developer/msbuild/2003";

        /// <summary>
        /// Visits groups in list order and returns true at the first match. Include is looked up
        /// without a namespace, and values are compared ordinally, so "A.cs" and "a.cs" differ. An
        /// empty list returns false.
        /// </summary>
        public static bool HasElementWithIncludeAttributeInItemGroup(IList<XElement> itemGroups, XName childName, string includeValue)
        {
            var includeName = XName.Get("Include");

            foreach (var itemGroup in itemGroups)
            {
                var childElements = itemGroup.Elements(childName).ToList();

                if (childElements.Count > 0)
                {
                    foreach (var childElement in childElements)
                    {
                        var includeAttribute = childElement.Attribute(includeName);

                        if ((includeAttribute != null) && (String.CompareOrdinal(includeAttribute.Value, includeValue) == 0))
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the group owning the first child named childName, in list and document order, or
        /// null when no group has one or the list is empty.
        /// </summary>
        public static XElement GetFirstItemGroupWithChildElement(IList<XElement> itemGroups, XName childName)
        {
            return itemGroups.SelectMany(itemGroup => itemGroup.Elements(),
                                         (itemGroup, childElement) => new { itemGroup, childElement })
                             .Where(a => a.childElement.Name == childName)
                             .Select(a => a.itemGroup)
                             .FirstOrDefault();
        }

        public static XElement GetIncludeAttributeElement(XName elementName, string elementValue)
        {
            return new XElement(elementName, new XAttribute(XName.Get("Include"), elementValue));
        }

        public static void AddIncludeChildElementToItemGroup(XName childName, string childValue, XElement root, XElement itemGroup)
        {
            var includeElement = GetIncludeAttributeElement(childName, childValue);

            if (itemGroup != null)
            {
                itemGroup.Add(includeElement);
            }
            else
            {
                // With no target group, wraps the element in a new ItemGroup and appends it after
                // the root's existing children.
                root.Add(new XElement(XName.Get("ItemGroup", CsProjectHelper.NamespaceName), includeElement));
            }
        }
    }
}
