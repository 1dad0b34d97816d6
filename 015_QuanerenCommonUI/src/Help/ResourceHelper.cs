using System.Diagnostics;
using System.IO;
using System.Reflection;
using Quaneren.Common.UI.CadShot;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.RibbonInterface;

namespace Quaneren.Common.UI.Help
{
    /// <summary>
    /// Opens the documents (manuals, release notes) installed beside an application's assembly.
    /// </summary>
    public static class ResourceHelper
    {
        /// <summary>
        /// Opens the file of this name in the assembly's folder with its default program, after
        /// closing the ribbon's application menu when one is given. A missing file is reported.
        /// </summary>
        public static void OpenExternalResource(string fileName, Assembly assembly, RibbonManager ribbonManager = null)
        {
            if (ribbonManager != null)
            {
                ribbonManager.IsApplicationMenuOpen = false;
            }

            var path = Path.Combine(Path.GetDirectoryName(assembly.Location) ?? string.Empty, fileName);
            if (!File.Exists(path))
            {
                UniformMessageBox.ShowError(CadShotResources.ErrorNoHelpFile);
                return;
            }

            Process.Start(path);
        }
    }
}
