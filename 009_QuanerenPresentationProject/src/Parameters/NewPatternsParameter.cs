/*
 * Carries the patterns and groups to be added, together with their dependency container and flags
 * for selection, description collection and zoom. Descriptions starts as an empty list and is the
 * only member whose contents can change after construction.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Rendering.Elements;

using Quaneren.Core;

namespace Quaneren.Presentation.Project.Parameters
{
    public class NewPatternsParameter
    {
        public NewPatternsParameter(
            VisualDependencyContainer dependencyContainer, ReadOnlyCollection<Pattern> patterns, ReadOnlyCollection<Group> groups, bool isSelected = true, bool collectDescriptions = false, bool zoomAll = false)
        {
            DependencyContainer = dependencyContainer; 
            Patterns = patterns;
            Groups = groups;
            // New patterns are selected by default, while collecting descriptions and zooming to
            // fit are off unless the caller asks for them.
            IsSelected = isSelected;
            // Each parameter gets a fresh list, so descriptions added while handling one parameter
            // never appear in another.
            Descriptions = new List<RenderDescription>();
            CollectDescriptions = collectDescriptions;
            ZoomAll = zoomAll;
        }

        #region Properties
        public VisualDependencyContainer DependencyContainer { get; }

        public ReadOnlyCollection<Pattern> Patterns { get; }

        public ReadOnlyCollection<Group> Groups { get; }

        public bool IsSelected { get; }

        public List<RenderDescription> Descriptions { get; }

        public bool CollectDescriptions { get; }

        public bool ZoomAll { get; }
        #endregion
    }
}
