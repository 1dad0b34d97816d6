/*
 * Maps a file name's lowercase extension to the name of an image resource, falling back to a
 * caller-supplied default for extensions it does not know. GetFileImageName serves general file
 * lists, where the icon size matters. GetPageIconFileImageName serves page icons, where there is
 * no size but an active flag picks a highlighted variant. Both methods share the same set of known
 * extensions, so a new file type usually has to be added to both.
 */
using System;
using Quaneren.Core.IO;
using Quaneren.Presentation.Core.Documents;
using Quaneren.Presentation.Core.Help;

namespace Quaneren.Presentation.Core.FileSystem
{
    public static class FileIcons
    {
        /// <summary>
        /// Only the .cadshot, .hideshot and .templates/.tpl cases read size; every other known
        /// extension returns the same name whatever size is passed. For example, "parts.tpl" with
        /// size 32 returns "TemplatesFile", with 16 returns "Templates", and with 24 throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public static string GetFileImageName(string fileName, int size, string defaultFileIcon)
        {
            // The case labels are lowercase and start with a dot, so they only match if
            // GetLcExtension returns the extension in that form.
            switch(FileUtilities.GetLcExtension(fileName))
            {
                case(".aam"):
                    return "AAMFile";
                case(".abl"):
                    return "ABLFile";
                case(".cadshot"):
                    // Only 16 and 32 are supported here; any other size throws rather than falling
                    // back to the default icon.
                    switch(size)
                    {
                        case(16):
                            return "CadShot";
                        case(32):
                            return "CadShotFile";
                        default:
                            throw new ArgumentOutOfRangeException(string.Format("Unsupported icon size: {0}", size));
                    }
                case(".cmd"):
                    return "CMDFile";
                case(".dxf"):
                    return "DXFFile";
                case(".eps"):
                    return "EPSFile";
                case(".gbr"):
                    return "GBRFile";
                case(".hideshot"):
                    switch(size)
                    {
                        case(16):
                            return "HideShot";
                        case(32):
                            return "HideShotFile";
                        default:
                            throw new ArgumentOutOfRangeException(string.Format("Unsupported icon size: {0}", size));
                    }
                case(".iso"):
                    return "ISOFile";
                case(".nc"):
                    return "NCFile";
                case(".ntv"):
                    return "NTVFile";
                case(".pan"):
                    return "PANFile";
                case(".pat"):
                    return "PATFile";
                case(".project"):
                    return "ProjectFile";
                case(".pdf"):
                    return "PDFFile";
                case(".ps"):
                    return "PSFile";
                case(".psxml"):
                    return "PSXMLFile";
                // Both extensions share one case and therefore the same pair of image names.
                case(".templates"):
                case(".tpl"):
                    switch(size)
                    {
                        case(16):
                            return "Templates";
                        case(32):
                            return "TemplatesFile";
                        default:
                            throw new ArgumentOutOfRangeException(string.Format("Unsupported icon size: {0}", size));
                    }
                // Unknown extensions return defaultFileIcon unchanged, including when it is null.
                default:
                    return defaultFileIcon;
            }
        }

        /// <summary>
        /// Needs no size because the four extensions with active variants always use the larger
        /// "File" names here, never the short 16-pixel names. For example, "plan.project" with
        /// isActive true returns "ProjectFileActive" and with false returns "ProjectFile".
        /// </summary>
        public static string GetPageIconFileImageName(string fileName, string defaultFileIcon, bool isActive)
        {
            switch(FileUtilities.GetLcExtension(fileName))
            {
                case(".aam"):
                    return "AAMFile";
                case(".abl"):
                    return "ABLFile";
                case(".cmd"):
                    return "CMDFile";
                case(".dxf"):
                    return "DXFFile";
                case(".eps"):
                    return "EPSFile";
                case(".gbr"):
                    return "GBRFile";
                case(".iso"):
                    return "ISOFile";
                case(".nc"):
                    return "NCFile";
                case(".ntv"):
                    return "NTVFile";
                case(".pan"):
                    return "PANFile";
                case(".pat"):
                    return "PATFile";
                // These four cases are the only ones that read isActive; every other extension
                // ignores it.
                case(".cadshot"):
                    return isActive ? "CadShotFileActive" : "CadShotFile";
                case(".hideshot"):
                    return isActive ? "HideShotFileActive" : "HideShotFile";
                case(".project"):
                    return isActive ? "ProjectFileActive" : "ProjectFile";
                case(".templates"):
                case(".tpl"):
                    return isActive ? "TemplatesFileActive" : "TemplatesFile";
                case(".pdf"):
                    return "PDFFile";
                case(".ps"):
                    return "PSFile";
                case(".psxml"):
                    return "PSXMLFile";
                default:
                    return defaultFileIcon;
            }
        }
    }
}
