namespace Plugin.Templates.UI.Presentation.Visuals.Selectors
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Quaneren.Core.Entities;
	using Quaneren.Presentation.Core.Editors;
	using Quaneren.Presentation.Core.Editors.Visuals;
	using SharpDX;
	using TemplateEditing;
	using Tools;

	/// <summary>
	/// Picks at most one entity of the selected pattern at a time and tracks it in ActiveEntity.
	/// </summary>
	public sealed class SingleEntitySelector : Selector<Entity, EntityVisual>
	{
		/// <summary>
		/// Decides per entity whether it may lose the selected state when another entity or empty
		/// space is clicked.
		/// </summary>
		private readonly Func<Entity, bool> _visualDeactivationFunc;

		public SingleEntitySelector(IEditor editor, 
			Func<Entity, ToolState, bool> entityValidationFunc, Func<Entity, bool> entityDeactivationFunc)
			: base(editor, entityValidationFunc)
		{
			_visualDeactivationFunc = entityDeactivationFunc;
		}

		/// <summary>
		/// Gets or sets the current active entity <see cref="EntityVisual"/>.
		/// </summary>
		public EntityVisual ActiveEntity { get; set; }

		protected override IReadOnlyDictionary<Entity, EntityVisual> GetVisuals() => SelectedPattern.EntityVisuals;

		protected override Guid GetKeyId(Entity item) => item.PersistentId;

		public override bool TryActivateVisual(Vector2 point, ToolState state)
		{
			// Only the first enabled entity that hits the point counts, in dictionary order, not
			// the nearest one.
			var entity = GetClosestValidEntity(point, state);

			if (entity is not null)
			{
				// Clicking the entity that is already selected keeps it selected and still reports
				// a hit.
				if (entity.State == VisualAvailabilityState.Active)
				{
					return true;
				}

				ActivateEntity(entity);
				return true;
			}

			// A miss clears the active entity only when the deactivation function allows it;
			// otherwise the selection stays.
			if (ActiveEntity is null || !_visualDeactivationFunc(ActiveEntity.Entity))
			{
				return false;
			}

			ActiveEntity.SetVisualState(VisualAvailabilityState.Normal);
			ActiveEntity = null;

			return false;
		}

		/// <summary>
		/// Gets the closest <see cref="EntityVisual"/> that meets the availability requirements for the current point.
		/// </summary>
		/// <param name="point">The point to get the closest valid visual for.</param>
		private EntityVisual GetClosestValidEntity(Vector2 point, ToolState state)
		{
			// EnabledMap must hold an entry for every entity id under the given state, or the
			// lookup throws.
			return GetVisuals()
				.Where(e => EnabledMap[state][e.Key.PersistentId])
				.Where(entity => VisualHitTester.HitTestEntity(point, entity.Value, Editor.Canvas.Viewer.ScaleFactor))
				.Select(entity => entity.Value)
				.FirstOrDefault();
		}

		/// <summary>
		/// Toggles the current <see cref="ActiveEntity"/> with the provided visual.
		/// </summary>
		/// <param name="visual">The new active visual.</param>
		private void ActivateEntity(EntityVisual visual)
		{
			// The old visual is reset with rendering suppressed, so only the new selection
			// triggers a redraw.
			if (ActiveEntity is not null && _visualDeactivationFunc(ActiveEntity.Entity))
			{
				ActiveEntity.SetVisualState(VisualAvailabilityState.Normal, SelectionStateRenderOption.DoNotRender);
			}

			ActiveEntity = visual;
			ActiveEntity.SetVisualState(VisualAvailabilityState.Active);
		}
	}
}
