using System.Collections.Generic;
using System.Linq;
using Quaneren.Presentation.Core.Data;

namespace Workflow.ProductCreate
{
    /// <summary>
    /// The selected patterns of a project file, as they are dragged onto a material.
    /// </summary>
    public class SelectedPatternList : List<UiPattern>
    {
        public SelectedPatternList()
        {
        }

        public SelectedPatternList(PresentationProject project, IEnumerable<UiPattern> patterns) : base(patterns)
        {
            Project = project;
        }

        public PresentationProject Project { get; }

        public string Path => this.FirstOrDefault()?.Path;
    }

    /// <summary>
    /// The selected nests of a project file, as they are dragged onto a material.
    /// </summary>
    public class SelectedNestList : List<UiNest>
    {
        public SelectedNestList()
        {
        }

        public SelectedNestList(PresentationProject project, IEnumerable<UiNest> nests) : base(nests)
        {
            Project = project;
        }

        public PresentationProject Project { get; }

        public string Path => this.FirstOrDefault()?.Path;
    }
}
