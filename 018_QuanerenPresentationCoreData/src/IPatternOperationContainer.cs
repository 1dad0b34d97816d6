/*
 * Decides which patterns to remove, prompting if asked, and returns them with the copy containers
 * affected.
 */
using System.Collections.Generic;
using Quaneren.Core;

namespace Quaneren.Presentation.Core.Data
{
    public interface IPatternOperationContainer
    {
        (List<Pattern> patterns, List<CopyContainer> childrenAffected) GetPatternsToRemoveWithConfirmation(
            IReadOnlyList<Pattern> patterns, bool prompt);
    }
}
