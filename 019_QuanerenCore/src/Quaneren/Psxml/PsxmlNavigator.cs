/*
 * An XPathNavigator subclass that holds a Project and exposes it read-only through the Project
 * property. Every XPathNavigator member it overrides throws a plain System.Exception. As a result,
 * construction and the Project property are the only members that return normally, and any
 * navigation, cloning or node query throws.
 */
using System;
using System.Xml;
using System.Xml.XPath;
using PskUT;
using Quaneren.Core;

namespace Quaneren.Psxml
{
    public class PsxmlNavigator : XPathNavigator
    {
        /// <summary>
        /// Stored exactly as passed to the constructor and never reassigned afterwards.
        /// </summary>
        private Project _proj;
        public PsxmlNavigator(Project proj)
        {
            _proj = proj;
        } // PsxmlNavigator()

        public Project Project
        {
            get { return _proj; }
        } // Project

        public override string BaseURI
        {
            // The exception thrown here is the base System.Exception type, so only a catch of
            // Exception or a general catch will handle it.
            get { throw new Exception("The method or operation is not implemented."); }
        }

        /// <summary>
        /// Code that clones a navigator to remember a position fails at this call.
        /// </summary>
        public override XPathNavigator Clone()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public override bool IsEmptyElement
        {
            get { throw new Exception("The method or operation is not implemented."); }
        }

        public override bool IsSamePosition(XPathNavigator other)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public override string LocalName
        {
            get { throw new Exception("The method or operation is not implemented."); }
        }

        public override bool MoveTo(XPathNavigator other)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public override bool MoveToFirstAttribute()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public override bool MoveToFirstChild()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public override bool MoveToFirstNamespace(XPathNamespaceScope namespaceScope)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public override bool MoveToId(string id)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// Like the other Move methods, this throws instead of returning false, so a loop such as
        /// while (MoveToNext()) ends in an exception rather than stopping.
        /// </summary>
        public override bool MoveToNext()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public override bool MoveToNextAttribute()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public override bool MoveToNextNamespace(XPathNamespaceScope namespaceScope)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public override bool MoveToParent()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public override bool MoveToPrevious()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public override string Name
        {
            get { throw new Exception("The method or operation is not implemented."); }
        }

        public override XmlNameTable NameTable
        {
            get { throw new Exception("The method or operation is not implemented."); }
        }

        public override string NamespaceURI
        {
            get { throw new Exception("The method or operation is not implemented."); }
        }

        public override XPathNodeType NodeType
        {
            get { throw new Exception("The method or operation is not implemented."); }
        }

        public override string Prefix
        {
            get { throw new Exception("The method or operation is not implemented."); }
        }

        public override string Value
        {
            get { throw new Exception("The method or operation is not implemented."); }
        }
    }
}
