/*
 * Extends the loading description with the document that receives the result and a second slot for
 * many projects at once. A caller fills Project, Projects or both, then calls Import to push them
 * into Document.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Quaneren.Core.Nesting.MaterialLibrary.Data;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.Documents;

namespace Quaneren.Presentation.Core.FileSystem
{
    public class ImportingSource : LoadingSource
    {
        /// <summary>
        /// Import passes only the values to the document, so the keys serve only to keep entries
        /// distinct.
        /// </summary>
        public Dictionary<string, PresentationProject> Projects { get; } = new Dictionary<string, PresentationProject>();

        public ImportingSource(
            ProjectDocumentBase document,
            string fileName,
            RootGroupAndDefaultTemplatesData materialData,
            System.Threading.CancellationTokenSource cancellationTokenSource)
            : base(fileName, materialData, cancellationTokenSource)
        {
            Document = document ?? throw new System.NullReferenceException("A required dependency was null.");
        }

        /// <summary>
        /// Uses the base constructor without a file name, so FileName stays null here, while the
        /// single-file constructor leaves FileNames null.
        /// </summary>
        public ImportingSource(
            ProjectDocumentBase document,
            IEnumerable<string> filePaths,
            RootGroupAndDefaultTemplatesData materialData,
            System.Threading.CancellationTokenSource cancellationTokenSource)
            : base(materialData, cancellationTokenSource)
        {
            Document = document ?? throw new System.NullReferenceException("A required dependency was null.");
            // ToList copies the paths, so later changes to the passed sequence do not change
            // FileNames; a null sequence throws here.
            FileNames = filePaths.ToList().AsReadOnly();
        }

        public ProjectDocumentBase Document { get; }

        public ReadOnlyCollection<string> FileNames { get; }

        /// <summary>
        /// Imports the single Project first, then all dictionary values in one call; if neither is
        /// set, the document is not touched.
        /// </summary>
        public void Import()
        {
            if (Project != null)
            {
                Document.Import(Project);
            }

            if (Projects.Count > 0)
            {
                Document.Import(Projects.Values.ToList());
            }
        }
    }
}
