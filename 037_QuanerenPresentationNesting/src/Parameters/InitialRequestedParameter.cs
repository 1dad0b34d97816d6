/*
 * Bundles what the first load of a project's presentation needs: the project, data query source,
 * resource manager, settings, display flags and an optional copy selection. The constructor
 * null-checks three required references and builds one VisualBuildingDependencies from the same
 * inputs. It also captures the project's current nest at that moment.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using Quaneren.Core.CallabexDiscovery;
using Quaneren.Core.Nesting;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Rendering;

namespace Quaneren.Presentation.Nesting.Parameters
{
	public class InitialRequestedParameter
	{
		public InitialRequestedParameter(ProjectDefinition projectDefinition, INestDataQuerySource nestDataQuerySource,
			IResourceLifetimeManager resourceLifetimeManager, IPresentationSettingsSource settingsSource, IProjectorSettings projectorSettingsSource, bool isShowingPlacementGroups, NestedBorderLines nestedBorderLines,
			bool isShowingBiteLine, IEnumerable<Copy> selectedCopies = null)
		{
			ProjectDefinition = projectDefinition ?? throw new ArgumentNullException(nameof(projectDefinition));
			NestDataQuerySource = nestDataQuerySource ?? throw new ArgumentNullException(nameof(nestDataQuerySource));
			ResourceLifetimeManager = resourceLifetimeManager ?? throw new ArgumentNullException(nameof(resourceLifetimeManager));
			// The settings source is stored as given, with no null check, unlike the three
			// references above.
			SettingsSource = settingsSource;
			IsShowingPlacementGroups = isShowingPlacementGroups;
			// A null selection becomes an empty read-only list, so SelectedCopies is never null;
			// otherwise the sequence is copied once here.
			SelectedCopies = selectedCopies == null ? new ReadOnlyCollection<Copy>(new List<Copy>()) : selectedCopies.ToList().AsReadOnly();
			// The projector settings, border-line option and bite-line flag are kept only inside
			// these dependencies, not as properties of this class.
			VisualBuildingDependencies = new VisualBuildingDependencies(projectDefinition, nestDataQuerySource, settingsSource, projectorSettingsSource,
				resourceLifetimeManager, nestedBorderLines, isShowingBiteLine);
			// Read once here; the get-only property keeps this nest even if the project's current
			// nest changes later.
			CurrentNest = projectDefinition.Project.CurrentNest;
		}

		public IPresentationSettingsSource SettingsSource { get; }

		public IResourceLifetimeManager ResourceLifetimeManager { get; }

		public INestDataQuerySource NestDataQuerySource { get; }

		public ProjectDefinition ProjectDefinition { get; }

		public bool IsShowingPlacementGroups { get; }

		/// <summary>
		/// Indicates whether to load only the selected copies
		/// </summary>
		public ReadOnlyCollection<Copy> SelectedCopies { get; }

		public VisualBuildingDependencies VisualBuildingDependencies { get; }

		/// <summary>
		/// The initial current nest requested.
		/// </summary>
		public Nest CurrentNest { get; }
	}
}
