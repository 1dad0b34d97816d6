using Quaneren.Core.CallabexDiscovery;
using Quaneren.Plotting;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Rendering;
using System;
using System.Collections.Generic;
using System.Linq;
using Quaneren.Presentation.Core;

namespace Quaneren.Presentation.Plotting.Parameters
{
    /// <summary>
    /// Contains all the necessary data for visualizing or 
    /// change the initially produced nest inside the <see cref="PlottingView"/>.
    /// </summary>
    public class InitialRequestedParameter
    {
        /// <summary>
        /// Unlike the change parameters, this one carries no cancellation token and its copy list
        /// is optional.
        /// </summary>
        public InitialRequestedParameter(ProjectDefinition projectDefinition, 
                                         PlottingVisualDictionary oldVisuals,
                                         IResourceLifetimeManager resourceLifetimeManager,
                                         IPresentationSettingsSource settingsSource,
                                         IProjectorSettings projectorSettingsSource,
                                         bool isPlacementGroupsVisible,
                                         IReadOnlyCollection<NumberedCopy> copies = default)
        {
            // Required arguments throw immediately; the placement group flag and settings sources
            // are taken as they are.
            ProjectDefinition = projectDefinition ?? throw new ArgumentNullException(nameof(projectDefinition));
            OldVisuals = oldVisuals ?? throw new ArgumentNullException(nameof(oldVisuals));
            ResourceLifetimeManager = resourceLifetimeManager ?? throw new ArgumentNullException(nameof(resourceLifetimeManager));
            IsPlacementGroupsVisible = isPlacementGroupsVisible;
            // The settings sources are not checked here, so their null handling is left to the
            // container.
            VisualDependencyContainer = new VisualDependencyContainer(projectDefinition, 
                                                                      settingsSource,
                                                                      projectorSettingsSource);
            // Null is normalised to an empty array, so consumers can enumerate Copies without a
            // null check and "no copies" and "empty copies" behave the same.
            Copies = copies is null ? Array.Empty<NumberedCopy>() : copies;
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
        /// Returns a value that indicates whether the project's placement groups
        /// should be visible or not.
        /// </summary>
        public bool IsPlacementGroupsVisible { get; }

        /// <summary>
        /// Returns the visual dependency container that exposes a set of
        /// standard properties from the project definition and settings.
        /// </summary>
        public VisualDependencyContainer VisualDependencyContainer { get; }

        /// <summary>
        /// The copies to be plotted. Empty when no copies were given.
        /// </summary>
        public IReadOnlyCollection<NumberedCopy> Copies { get; }
    }
}
