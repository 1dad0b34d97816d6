/*
 * Bundles a read-only collection of patterns with a read-only collection of groups so they travel
 * together as one argument. The constructor stores both references as given, without copying them
 * or checking for null.
 */
using System.Collections.ObjectModel;
using Quaneren.Core;
using Quaneren.Core.Nesting;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Nesting.Properties;

namespace Quaneren.Presentation.Nesting.Data
{
    internal class AddRemovePatternsData
    {
        public AddRemovePatternsData(ReadOnlyCollection<Pattern> patterns, ReadOnlyCollection<Group> groups)
        {
            Patterns = patterns;
            Groups = groups;
        }

        public ReadOnlyCollection<Pattern> Patterns { get; }
        public ReadOnlyCollection<Group> Groups { get; }
    }
}
