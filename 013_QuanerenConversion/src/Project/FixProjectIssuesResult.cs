using Quaneren.Presentation.Core.Data;

namespace Quaneren.Conversion.Project
{
    /// <summary>Describes the result of fixing up the project after loading</summary>
    public class FixProjectIssuesResult
    {
        /// <summary>True if any invalid entities were removed from the project</summary>
        public bool AnyInvalidEntitiesRemoved { get; set; }
    }
}
