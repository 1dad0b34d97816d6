using System;
using Quaneren.Core;

namespace Quaneren.Presentation.Core.Data
{
    /// <summary>
    /// Delegate for method that generates a unique pattern name.
    /// </summary>
    /// <param name="pattern">The <see cref="Pattern"/>.</param>
    /// <param name="iterator">The iterator.</param>
    /// <returns>The unique pattern name.</returns>
    public delegate string PatternNameGenerator(Pattern pattern, int iterator);    
}
