/*
 * Row bound in the recovery results window: a file path, its outcome text and the name of a 16 by
 * 16 file-type icon.
 */
using Quaneren.Core;
using Quaneren.Presentation.Core.FileSystem;
using System.IO;

namespace Quaneren.PatternSmith.Crashing
{
    public class ProjectRecoveryResult : IContextWithBindImage
    {
        public ProjectRecoveryResult(string fileName, string result)
        {
            FileName = fileName;
            Result   = result;
        }

        public string FileName { get; }
        public string FileNameOnly => Path.GetFileName(FileName);
        public string Result { get; }

        public string ImageName => FileIcons.GetFileImageName(FileName, 16, "File");

        public int ImageWidth => 16;

        public int ImageHeight => 16;
    }
}
