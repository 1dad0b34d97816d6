using System.Reflection;
using Quaneren.MaterialLibrary.Editor.Properties;

namespace Quaneren.MaterialLibrary.Editor.Importing
{
    /// <summary>
    /// The progress window shown while the server imports.
    /// </summary>
    [Obfuscation(Exclude = true)]
    public class ImportProgressDialog : ProgressDialog
    {
        public override string Header => Resources.ImportingWithEllipse;
    }
}
