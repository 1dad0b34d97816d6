using System;
using System.Collections.Generic;
using System.Windows.Threading;
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Pattern.Tools.Tracing;
using Quaneren.Presentation.Pattern.Visuals;

namespace Quaneren.Presentation.Pattern
{
	/// <summary>
	/// Contract the pattern editor exposes to tools and visuals.
	/// </summary>
	public interface IEditor : IPatternEditor, IResourceLifetimeManager, IGeometryCacheSource, IPanelContentHost
	{
		#region Properties
		/// <summary>
		/// Gets the element visuals for this <see cref="IEditor" />.
		/// </summary>
		EntityVisualDictionary EntityVisuals { get; }

		/// <summary>
		/// Gets the path visuals for this <see cref="IEditor" />.
		/// </summary>
		EntityVisualSourceDictionary PathVisuals { get; }

		/// <summary>
		/// Gets the perimeter visuals for this <see cref="IEditor" />.
		/// </summary>
		EntityVisualSourceDictionary PerimeterVisuals { get; }

		/// <summary>
		/// Selection state for each entity, keyed by entity id. The setter allows the whole map to
		/// be replaced.
		/// </summary>
		Dictionary<Guid, bool> EntitySelectionStates { get; set; }

		/// <summary>
		/// Gets the selection assistant for this <see cref="IEditor" />.
		/// </summary>
		SelectionAssistant SelectionAssistant { get; }

		/// <summary>
		/// Gets the guides for this <see cref="IEditor" />.
		/// </summary>
		GuideVisualCollection Guides { get; }

		/// <summary>
		/// Gets the background photo editor for this <see cref="IEditor" />.
		/// </summary>
		BackgroundPhotoEditor BackgroundPhotoEditor { get; }

		/// <summary>
		/// Gets the broken perimeter visual for this <see cref="IEditor" />.
		/// </summary>
		BrokenPerimeterVisual BrokenPerimeterVisual { get; }

		/// <summary>
		/// Gets the center point for this <see cref="IEditor" />.
		/// </summary>
		CenterPoint SelectionCenterPoint { get; }

		/// <summary>
		/// Gets the snap controller for this <see cref="IEditor" />.
		/// </summary>
		SnapController SnapController { get; }

		/// <summary>
		/// The WPF dispatcher that owns the editor, so calls that touch visuals can be marshalled
		/// onto its thread.
		/// </summary>
		Dispatcher Dispatcher { get; }
		#endregion

		/// <summary>
		/// Looks up a visual by entity id.
		/// </summary>
		EntityVisual GetEntityVisual(Guid entityId);
		/// <summary>
		/// Looks up a visual by entity instance.
		/// </summary>
		EntityVisual GetEntityVisual(Entity entity);
	}
}
