using Quaneren.Core.CallabexDiscovery;
using Quaneren.Core.Nesting;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Plotting;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Rendering;
using System;
using System.Linq;
using System.Threading;
using Quaneren.Presentation.Core;

namespace Quaneren.Presentation.Plotting.Parameters
{
    /// <summary>
    /// Contains the necessary data for creating <see cref="PlottingPattern"/>s for any given nest.
    /// </summary>
    public class ChangeNestParameter
    {
        /// <summary>
        /// Same validation rules as the copies variant: project, old visuals, lifetime manager and
        /// nest must be non-null, while the settings sources are passed straight to the container
        /// unchecked.
        /// </summary>
        public ChangeNestParameter(ProjectDefinition projectDefinition,
                                   PlottingVisualDictionary oldVisuals,
                                   IResourceLifetimeManager resourceLifetimeManager,
                                   IPresentationSettingsSource settingsSource,
                                   IProjectorSettings projectorSettingsSource,
                                   Nest nest,
                                   CancellationToken cancellationToken)
        {
            // Checked first, so a null project definition throws before any other argument is
            // examined or the container is created.
            ProjectDefinition = projectDefinition ?? throw new ArgumentNullException(nameof(projectDefinition));
            OldVisuals = oldVisuals ?? throw new ArgumentNullException(nameof(oldVisuals));
            ResourceLifetimeManager = resourceLifetimeManager ?? throw new ArgumentNullException(nameof(resourceLifetimeManager));
            // Built per request, so each nest change reads the current settings rather than a
            // shared snapshot.
            VisualDependencyContainer = new VisualDependencyContainer(projectDefinition,
                                                                      settingsSource,
                                                                      projectorSettingsSource);
            // A nest is required here, unlike the initial parameter where the plotted copies are
            // optional.
            Nest = nest ?? throw new ArgumentNullException(nameof(nest));
            // Not validated; callers wanting cancellable nest rebuilding must pass a live token.
            CancellationToken = cancellationToken;
        }


        /// <summary>
        /// Returns the project definition of the current Callabex Project.
        /// </summary>
        public ProjectDefinition ProjectDefinition { get; }

        /// <summary>
        /// Returns the visual dictionary containing all the visuals currently stored.
        /// </summary>
        public PlottingVisualDictionary OldVisuals { get; }

        /// <summary>
        /// Returns the resource lifetime manager in charge of handling all the plotting resources.
        /// </summary>
        public IResourceLifetimeManager ResourceLifetimeManager { get; }

        /// <summary>
        /// Returns the visual dependency container that exposes a set of
        /// standard properties from the project definition and settings.
        /// </summary>
        public VisualDependencyContainer VisualDependencyContainer { get; }

        /// <summary>
        /// Returns the nest that will be displayed inside the <see cref="PlottingView"/>.
        /// </summary>
        public Nest Nest { get; }

        /// <summary>
        /// Returns the cancellation token used to cancel this task.
        /// </summary>
        public CancellationToken CancellationToken { get; }
    }
}
