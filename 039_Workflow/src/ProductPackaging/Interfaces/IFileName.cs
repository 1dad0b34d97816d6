using System.Collections.Generic;

namespace Workflow.ProductPackaging.Interfaces
{
    /// <summary>
    /// What the file naming tags read from a packaged file.
    /// </summary>
    public interface IFileName
    {
        string MaterialId { get; }

        string MaterialName { get; }

        IEnumerable<string> OrderNumbers();
    }
}
