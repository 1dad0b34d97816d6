using System.Reflection;
using Quaneren.MaterialLibrary.Editor.Properties;

namespace Quaneren.MaterialLibrary.Editor.Exporting
{
    /// <summary>
    /// The progress window shown while the server exports.
    /// </summary>
    [Obfuscation(Exclude = true)]
    public class ExportProgressDialog : ProgressDialog
    {
        public override string Header => Resources.ExportingWithEllipse;
    }
}
