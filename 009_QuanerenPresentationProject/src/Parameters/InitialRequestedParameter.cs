/*
 * Bundles the inputs for a request on a project: the project definition, the settings source, the
 * label and group display flags, a cancellation token and the selected patterns. It also builds a
 * VisualDependencyContainer from the definition and both settings sources. All values are fixed
 * once the constructor finishes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.Editors;

using Quaneren.Core;
using Quaneren.Core.CallabexDiscovery;
using System.Collections.ObjectModel;

namespace Quaneren.Presentation.Project.Parameters
{
    public class InitialRequestedParameter
    {
        public InitialRequestedParameter(ProjectDefinition projectDefinition, IPresentationSettingsSource settingsSource, IProjectorSettings projectorSettingsSource, bool showPatternLabels, bool showPlacementGroups, CancellationToken cancellationToken, IEnumerable<Pattern> selectedPatterns = null)
        {
            // Only the definition and the settings source are checked for null. The projector
            // settings are passed to the container as given.
            if (projectDefinition == null) throw new ArgumentNullException("projectDefinition");
            if (settingsSource == null) throw new ArgumentNullException("settingsSource");

            ProjectDefinition = projectDefinition;
            SettingsSource = settingsSource;
            ShowPatternLabels = showPatternLabels;
            ShowPlacementGroups = showPlacementGroups;
            CancellationToken = cancellationToken;
            // The container is created here, so each parameter gets its own instance built from
            // the same definition and settings it carries.
            VisualDependencyContainer = new VisualDependencyContainer(projectDefinition, settingsSource, projectorSettingsSource);
            // The selection is copied into a read-only list, and a null selection becomes an empty
            // list. SelectedPatterns is therefore never null, and later changes to the caller's
            // sequence do not show here.
            SelectedPatterns = (selectedPatterns != null) ? selectedPatterns.ToList().AsReadOnly() : (new List<Pattern>()).AsReadOnly();
        }

        #region Properties
        public ProjectDefinition ProjectDefinition { get; }

        public IPresentationSettingsSource SettingsSource { get; }

        public bool ShowPatternLabels { get; }

        public bool ShowPlacementGroups { get; }

        public CancellationToken CancellationToken { get; }

        public ReadOnlyCollection<Pattern> SelectedPatterns { get; }

        public VisualDependencyContainer VisualDependencyContainer { get; }
        #endregion
    }
}
