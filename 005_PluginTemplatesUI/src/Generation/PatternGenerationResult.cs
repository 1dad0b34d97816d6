using System.Collections.Generic;
using Quaneren.Core;

namespace Plugin.Templates.UI.Generation
{
    /// <summary>
    /// The patterns generated for one set, with the placement group made for them (null when the
    /// set asked for none).
    /// </summary>
    public class PatternGenerationResult
    {
        public PatternGenerationResult(string name, IReadOnlyCollection<Pattern> patterns, Group group)
        {
            Name = name;
            Patterns = patterns;
            Group = group;
        }

        public string Name { get; }

        public IReadOnlyCollection<Pattern> Patterns { get; }

        public Group Group { get; }
    }
}
