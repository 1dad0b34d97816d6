/*
 * Holds an image file path and a project file path as an immutable pair, which data-contract
 * serialization writes and reads through the two private fields.
 */
using System.Diagnostics;
using System.Runtime.Serialization;

namespace Quaneren.Core.Imaging
{
    [DataContract(Namespace = "http://quaneren.example/xml")]
    [DebuggerDisplay("{DebuggerDisplay,nq}")]
    public class BackgroundPhotoFilePaths
    {
        [DataMember(Name = "ImageFileName")]
        private readonly string _imageFileName;

        [DataMember(Name = "ProjectFileName")]
        private readonly string _projectFileName;

        /// <summary>
        /// Both arguments are stored exactly as given, including null or empty strings; nothing is
        /// validated.
        /// </summary>
        public BackgroundPhotoFilePaths(string imageFileName, string projectFileName)
        {
            _imageFileName = imageFileName;
            _projectFileName = projectFileName;
        }

        public string ImageFileName => _imageFileName;

        public string ProjectFileName => _projectFileName;
    }
}
