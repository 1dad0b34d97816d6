using Quaneren.Core.CallabexDiscovery;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Plotting;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Rendering;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Quaneren.Presentation.Core;

namespace Quaneren.Presentation.Plotting.Parameters
{

    /// <summary>
    /// Contains data originally used in <see cref="ChangeNestParameter"/>, 
    /// but now <see cref="ChangeCopiesParameter"/> is used instead.
    /// </summary>
    /// <remarks>
    /// This change made the software function faster, because when an user
    /// modified a few <see cref="NumberedCopy"/>s, we didn't need to do all this heavy
    /// work again. Also, the <see cref="ChangeCopiesParameter"/> is now used because the
    /// <see cref="Nest"/>s source is a different one and therefore we didn't need to
    /// loop through all the <see cref="PatternInstance"/>s looking for matching patterns.
    /// </remarks> 
    public class ChangeCopiesParameter
    {

        /// <summary>
        /// Every argument except the settings sources and the token is checked for null here, so a
        /// missing project, visual dictionary, lifetime manager or copy list fails at construction
        /// rather than later during plotting.
        /// </summary>
        public ChangeCopiesParameter(ProjectDefinition projectDefinition,
                                    PlottingVisualDictionary oldVisuals,
                                    IResourceLifetimeManager resourceLifetimeManager,
                                    IPresentationSettingsSource settingsSource,
                                    IProjectorSettings projectorSettingsSource,
                                    IReadOnlyCollection<NumberedCopy> copies,
                                    CancellationToken cancellationToken)
        {
            // The null check comes before the container is built, so a null project definition
            // never reaches the VisualDependencyContainer constructor.
            ProjectDefinition = projectDefinition ?? throw new ArgumentNullException(nameof(projectDefinition));
            OldVisuals = oldVisuals ?? throw new ArgumentNullException(nameof(oldVisuals));
            ResourceLifetimeManager = resourceLifetimeManager ?? throw new ArgumentNullException(nameof(resourceLifetimeManager));
            // The container is built fresh for each parameter from the same project definition, so
            // it reflects the settings as they are when this change is requested.
            VisualDependencyContainer = new VisualDependencyContainer(projectDefinition,
                                                                      settingsSource,
                                                                      projectorSettingsSource);
            // An empty collection is accepted; only null is rejected, so a change with no copies
            // passes through.
            Copies = copies ?? throw new ArgumentNullException(nameof(copies));
            // The token is stored as given; a default token can never be cancelled, so work driven
            // by this parameter would then run to completion.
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
        /// Returns all the <see cref="NumberedCopy"/>s that will be added to the nest.
        /// </summary>
        /// <remarks>
        /// This <see cref="IReadOnlyCollection{T}"/> should only contain <see cref="NumberedCopy"/>s
        /// that have a different numbering <see cref="IntBounds"/> than the original plotting
        /// <see cref="NumberedCopy"/>s.
        /// </remarks>
        public IReadOnlyCollection<NumberedCopy> Copies { get; }

        /// <summary>
        /// Returns the cancellation token used to cancel this task.
        /// </summary>
        public CancellationToken CancellationToken { get; }
    }
}
