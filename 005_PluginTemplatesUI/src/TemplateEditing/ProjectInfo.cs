/*
 * Holds two file paths, a main path and a temporary save path, both set at construction and
 * read-only afterwards.
 */
namespace Plugin.Templates.UI.TemplateEditing
{
    public class ProjectInfo
    {
        public ProjectInfo(string filePath, string temporarySaveFilePath)
        {
            FilePath = filePath;
            TemporarySaveFilePath = temporarySaveFilePath;
        }

        public string TemporarySaveFilePath { get; }

        public string FilePath { get; }        
    }
}
