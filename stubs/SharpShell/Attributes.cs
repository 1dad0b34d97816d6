// Stand-in for SharpShell (no registry serves it): the attributes a shell extension class carries,
// as Quaneren.PreviewHandler uses them.
using System;

namespace SharpShell.Attributes
{
    /// <summary>What a COM server association names.</summary>
    public enum AssociationType
    {
        /// <summary>Files with one of the given extensions (".txt").</summary>
        FileExtension,
    }

    /// <summary>The files a shell extension serves.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class COMServerAssociationAttribute : Attribute
    {
        public COMServerAssociationAttribute(AssociationType associationType, params string[] associations)
        {
            AssociationType = associationType;
            Associations = associations ?? new string[0];
        }

        public AssociationType AssociationType { get; }

        public string[] Associations { get; }
    }

    /// <summary>The name a shell extension is shown and registered under.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DisplayNameAttribute : Attribute
    {
        public DisplayNameAttribute(string displayName)
        {
            DisplayName = displayName;
        }

        public string DisplayName { get; }
    }
}
