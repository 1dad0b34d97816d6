/*
 * Names sixteen file kinds by format, with UnknownFile as the final value after them.
 */
namespace Quaneren.PatternSmith.FileSystem
{
    public enum SupportedFileType
    {
        Aama,
        Abl,
        Dxf,
        Gerber,
        Pat,
        Psxml,
        Project,
        PostScript,
        CadShot,
        Image,
        Ntv,
        PsAutoSave,
        Tpl,
        Cmd,
        Pdf,
        Pan,
        UnknownFile
    }
}
