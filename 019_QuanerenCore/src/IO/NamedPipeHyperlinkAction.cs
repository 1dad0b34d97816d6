using System.Runtime.Serialization;
using Quaneren.Core.Nesting.MaterialLibrary.Actions;

namespace Quaneren.Core.IO
{
    /// <summary>
    /// A base of subtypes that provide means to call a function within a serializable way, usually as a hyperlink on a log message.
    /// </summary>
    [DataContract]
    [KnownType(typeof(SelectMaterialHyperlinkAction))]
    [KnownType(typeof(SelectGroupHyperlinkAction))]
    public abstract class NamedPipeHyperlinkAction
    {
    }
}
