using Quaneren.Core.CallabexDiscovery;
using Quaneren.Core.Nesting;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Rendering;
using System;

namespace Quaneren.Presentation.Nesting
{
    /// <summary>
    /// Parameters needed to create a visual.
    /// </summary>
    public class VisualBuildingDependencies : VisualDependencyContainer
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="VisualBuildingDependencies"/> class.
        /// </summary>
        /// <param name="projectDefinition">The projectDefinition.</param>
        /// <param name="nestDataQuerySource">The nestDataQuerySource.</param>
        /// <param name="settingsSource">The settingsSource.</param>
        /// <param name="projectorSettingsSource">The projectorSettingsSource.</param>
        /// <param name="resourceLifetimeManager">The resourceLifetimeManager.</param>
        /// <param name="nestedBorderLines">The nestedBorderLines.</param>
        /// <param name="isShowingBiteLine">If true then show the bite line.</param>
        public VisualBuildingDependencies(ProjectDefinition projectDefinition,
            INestDataQuerySource nestDataQuerySource, IPresentationSettingsSource settingsSource,
            IProjectorSettings projectorSettingsSource, IResourceLifetimeManager resourceLifetimeManager,
            NestedBorderLines nestedBorderLines, bool isShowingBiteLine)
            : base(projectDefinition, settingsSource, projectorSettingsSource)
        {
            // The query source and lifetime manager are required; border lines may be null since
            // no check is made.
            NestDataQuerySource = nestDataQuerySource ?? throw new ArgumentNullException(nameof(nestDataQuerySource));
            ResourceLifetimeManager = resourceLifetimeManager ??
                                      throw new ArgumentNullException(nameof(resourceLifetimeManager));
            NestedBorderLines = nestedBorderLines;
            IsShowingBiteLine = isShowingBiteLine;
            // The nest is captured at construction, so it does not follow later changes to the
            // project's current nest.
            CurrentNest = projectDefinition.Project.CurrentNest;
        }

        /// <summary>
        /// The nest data query source.
        /// </summary>
        public INestDataQuerySource NestDataQuerySource { get; }

        /// <summary>
        /// Gets the ResourceLifetimeManager.
        /// </summary>
        public IResourceLifetimeManager ResourceLifetimeManager { get; }

        /// <summary>
        /// Gets the NestedBorderLines.
        /// </summary>
        public NestedBorderLines NestedBorderLines { get; }

        /// <summary>
        /// Gets a value indicating whether indiciates if we are to show the bite lines or not.
        /// </summary>
        public bool IsShowingBiteLine { get; }

        /// <summary>
        /// Gets the current nest.
        /// </summary>
        public Nest CurrentNest { get; }
    }
}
