using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.Editors;

namespace Quaneren.Conversion.Project
{
    /// <summary>The results of loading a project file</summary>
    public class LoadAsProjectResults
    {
        /// <summary>Initialize a new instance of <see cref="LoadAsProjectResults"/></summary>
        /// <param name="project">The project</param>
        /// <param name="fontResult">Describes the result of installing the project's fonts</param>
        /// <param name="fixResult">Describes the result of fixing up the project after loading</param>
        public LoadAsProjectResults(PresentationProject project, InstallFontResult fontResult, FixProjectIssuesResult fixResult)
        {
            // The constructor stores the three values as given and checks none of them for null,
            // so a caller may pass null for any result that was not produced.
            Project = project;
            FontResult = fontResult;
            FixResult = fixResult;
        }

        /// <summary>The project</summary>
        public PresentationProject Project { get; }

        /// <summary>Describes the result of installing the project's fonts</summary>
        public InstallFontResult FontResult { get; }

        /// <summary>Describes the result of fixing up the project after loading</summary>
        public FixProjectIssuesResult FixResult { get; }
    }
}
