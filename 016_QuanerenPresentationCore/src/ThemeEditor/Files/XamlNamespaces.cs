namespace Quaneren.Presentation.Core.ThemeEditor.Files
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Linq;

    /// <summary>
    /// The namespace declarations of a XAML root element, by alias ("" for the default
    /// namespace). Adding an alias also declares it on the root element.
    /// </summary>
    public class XamlNamespaces : Dictionary<string, string>
    {
        /// <summary>The root element the declarations belong to.</summary>
        private readonly XElement _root;

        /// <summary>Initializes a new instance of the <see cref="XamlNamespaces"/> class.</summary>
        /// <param name="root">The root element.</param>
        public XamlNamespaces(XElement root)
        {
            this._root = root;
            foreach (var attribute in root.Attributes().Where(a => a.IsNamespaceDeclaration))
            {
                base.Add(attribute.Name.Namespace == XNamespace.None ? string.Empty : attribute.Name.LocalName, attribute.Value);
            }
        }

        /// <summary>Adds the alias and declares it on the root element.</summary>
        /// <param name="alias">The alias.</param>
        /// <param name="path">The namespace.</param>
        public new void Add(string alias, string path)
        {
            base.Add(alias, path);
            this._root.SetAttributeValue(XNamespace.Xmlns + alias, path);
        }
    }
}
