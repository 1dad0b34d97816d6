/*
 * Lets the user replace two selected elements with a fillet arc. As the pointer moves,
 * HoverPreview hit-tests the element under it and OnHoverPreview combines it with the selection.
 * It then picks the fixed or measured radius, draws the computed fillet as preview entities and
 * ghosts the inputs. Commit repeats the checks on the same hovered visual and, inside one undo
 * record, removes the selected entities and adds the ones GetEntities produces, already selected.
 * The hovered visual and position are shared between hover, selection and commit, so a commit
 * needs a hover pass first; radius choices come from and return to the editor settings.
 */
namespace Quaneren.Presentation.Core.PatternEditing.Tools.Replace.Arc.Fillet
{
	using Quaneren.Core;
	using Quaneren.Core.Entities;
	using Quaneren.Core.Entities.Extensions;
	using Quaneren.Core.Geometry;
	using Quaneren.Presentation.Core.Inputs;
	using Quaneren.Presentation.Core.PatternEditing.DataSources;
	using Quaneren.Presentation.Core.PatternEditing.Tools.Behaviors;
	using Quaneren.Presentation.Core.Properties;
	using Quaneren.Presentation.Core.VisualModel;

	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Reflection;
	using System.Windows;
	using System.Windows.Input;
	
	[Obfuscation(Exclude = true)]
	public sealed class Tool : ContentTool
	{
		/// <summary>
		/// Action id for the click-to-select mouse profile; GetProfiles, ActionIds and GetAction
		/// all key on it.
		/// </summary>
		public static readonly string SelectId = "Select";

		private readonly VisualInstance _visualInstance;

		/// <summary>
		/// Screen position of the last hover pass; an unchanged position skips the whole preview,
		/// and GetSource turns it into the fillet click point.
		/// </summary>
		private Point _lastHoveredPosition;

		/// <summary>
		/// Element under the pointer from the last hover; Commit does nothing while it is null, and
		/// both ShowInvalidPreviewStatus and ClearHoverPreview reset it.
		/// </summary>
		private EntityVisual _lastHoveredVisual;

		private ToolPanelView _view;

		private double _radius;

		/// <summary>
		/// Radius taken from a measured third element; set to 0 whenever the hovered element cannot
		/// be measured.
		/// </summary>
		private double _measuredRadius;

		private bool _useRadius = true;

		private bool _useMeasuredRadius;

		public Tool(IToolHost host, Branch branch) : base(
			host: host,
			branch: branch)
		{
			// Only the marquee behavior gets the handle instance, while the visual instance is
			// shared with Select.
			var handleInstance = new HandleInstance(Host.StickyInterval);
			this._visualInstance = new VisualInstance(Host.StickyInterval);

			this.InitializeBehavior(new CommitAction(host: host, action: Commit));
			this.InitializeBehavior(new SelectAll(host: host));
			this.InitializeBehavior(new Multiselect(host: host, visualInstance: this._visualInstance, onSelectedAction: this.OnMultiSelect));
			this.InitializeBehavior(new SelectLinked(host: host, visualInstance: this._visualInstance, onSelectedAction: this.OnMultiSelect));
			this.InitializeBehavior(new DeselectAll(host: host));
			this.InitializeBehavior(new MarqueeSelect(host: host, visualInstance: this._visualInstance, handleInstance: handleInstance));
			this.InitializeBehavior(new Remove(host: host));

			// Without stored settings the radius falls back to 1.0 and the fixed radius stays
			// chosen.
			var settings = host.EditingSource.SettingsSource.PatternEditorSettings.GetSettings<ToolSettings>();
			if (settings != null)
			{
				this._radius = settings.Radius;
				this._useRadius = !settings.UseMeasuredRadius;
				this._useMeasuredRadius = settings.UseMeasuredRadius;
			}
			else
			{
				this._radius = 1.0;
			}

			this.RaisePropertyChanged(() => this.Radius);
		}

		public override string Name => Resources.ArcFilletTool;

		public override string Description => Resources.ArcFilletToolDescription;

		public override object View => this._view ?? (this._view = new ToolPanelView
		{
			DataContext = this
		});

		public override string ImageName => "ArcFillet";

		public override void Cleanup()
		{
			// Only values whose update flag is set are written back before saving.
			var settings = this.Host.EditingSource.SettingsSource.PatternEditorSettings.GetSettings<ToolSettings>();
			if (settings != null)
			{
				if (settings.RadiusUpdate)
				{
					settings.Radius = this.Radius;
				}

				if (settings.UseMeasuredRadiusUpdate)
				{
					settings.UseMeasuredRadius = this._useMeasuredRadius;
				}

				this.Host.EditingSource.SettingsSource.Save();
			}

			// Restores full opacity on every interactable visual so no ghosting outlives the tool.
			this.DeghostVisuals();

			base.Cleanup();
		}

		/// <summary>
		/// After a multi or linked selection the hover preview is dropped and every selected visual
		/// is shown normally again.
		/// </summary>
		private void OnMultiSelect()
		{
			this.ClearHoverPreview();

			foreach (var visual in this.Host.Visuals.SelectedInteractable)
			{
				GhostVisual(visual, isGhost: false);
			}
		}

		private void ClearInvalidPreviewStatus()
		{
			this.Status = "";
			this.Host.SetViewCursor("");
		}

		private void ShowInvalidPreviewStatus(string status = null)
		{
			this.Status = status ?? Resources.InvalidArcFilletDescription;
			this.Host.SetViewCursor(System.Windows.Input.Cursors.No);
			this._lastHoveredVisual = null;
		}

		/// <summary>
		/// Ghosted visuals are drawn at half opacity; the handle call always gets the inverse of
		/// isGhost.
		/// </summary>
		private static void GhostVisual(EntityVisual visual, bool isGhost)
		{
			visual.Path.Opacity = isGhost ? 0.5 : 1.0;
			visual.HideHandles(!isGhost);
		}

		private static bool IsSupported(Entity entity)
		{
			return entity is LineEntity || entity is PolyEntity || entity is SplineEntity;
		}

		/// <summary>
		/// Orients the arc in a fillet result against the first non-arc element; expects both kinds
		/// present, and returns the same elements in the same order.
		/// </summary>
		public static IEnumerable<Entity> ReviseArcDirection(IEnumerable<Entity> entities)
		{
			var array = entities.ToArray();
			if (array.Length == 0)
			{
				return array;
			}

			var arc = (ContinuousEntity)array.First(e => e is ArcEntity);
			var nonarc = (ContinuousEntity)array.First(e => !(e is ArcEntity));

			// When the arc starts where the other element starts, or ends where it ends (within
			// 0.011), the arc is reversed so its ends meet the other element's opposite ends.
			if (arc.Start.IsWithinCircle(nonarc.Start, 0.011) || arc.End.IsWithinCircle(nonarc.End, 0.011))
			{
				arc.Reverse();
			}

			return array;
		}

		/// <summary>
		/// Turns an ArcFilletSource into fillet entities, or yields nothing when either input is
		/// not a line, poly or spline element.
		/// </summary>
		private static IEnumerable<Entity> GetEntities(object state)
		{
			var source = (ArcFilletSource)state;
			// With three entities that include the hovered one, that one is dropped and the other
			// two are filleted; for example selected A and B plus hovered measured C leaves A and
			// B. Otherwise the first two entries are used.
			var array = (source.Entities.Count == 3 && source.Entities.Contains(source.Visual.Entity)
				? source.Entities.Except(new[] { source.Visual.Entity }) : (IEnumerable<Entity>)source.Entities).ToArray();

			if (!IsSupported(array[0]) || !IsSupported(array[1]))
			{
				yield break;
			}

			var ce1 = array[0] as ContinuousEntity;
			var ce2 = array[1] as ContinuousEntity;

			if (ce1 == null || ce2 == null)
			{
				yield break;
			}

			Point2d point;
			// Ends that do not meet give JoinStyle.None, so the click point steers a free fillet;
			// ends that meet are filleted at the joint point GetJoinStyle returns.
			var entities = Point2d.GetJoinStyle(out point, ce1.Start, ce1.End, ce2.Start, ce2.End) == JoinStyle.None
							   ? ReviseArcDirection(EntityProcessor.MakeFillet(source.ClickPoint, source.Radius, ce1, ce2))
							   : ReviseArcDirection(EntityProcessor.FilletJoined(source.Radius, ce1, ce2, point));

			foreach (var entity in entities)
			{
				yield return entity;
			}
		}

		/// <summary>
		/// Returns null for a zero or negative radius, which callers report as having no source.
		/// </summary>
		private ArcFilletSource GetSource(EntityVisual visual, Entity[] entities)
		{
			var radius = this.UseMeasuredRadius ? this._measuredRadius : this._radius;

			if (radius <= 0)
			{
				return null;
			}

			var clickPoint = this.Host.CanvasManager.GetPosition(this._lastHoveredPosition);
			return new ArcFilletSource(
				visual: visual,
				clickPoint: clickPoint,
				radius: radius,
				entities: entities);
		}

		/// <summary>
		/// Each hover pass starts by undoing the previous pass's ghosting and preview before
		/// hit-testing.
		/// </summary>
		protected override void HoverPreview(ProfileData data)
		{
			var position = this.Host.TrackedPosition;

			if (position == this._lastHoveredPosition)
			{
				return;
			}

			this._lastHoveredPosition = position;

			this.DeghostVisuals();

			ClearHoverPreview();
			var visual = FasterHitTestVisual(position);

			if (visual == null)
			{
				this.ClearInvalidPreviewStatus();
				return;
			}

			this._lastHoveredVisual = visual;

			OnHoverPreview(visual);
		}

		/// <summary>
		/// Measuring needs exactly three entities with the hovered arc, poly or spline element
		/// among them.
		/// </summary>
		private static bool CanBeMeasured(Entity entity, Entity[] entities)
		{
			return (entity is ArcEntity || entity is PolyEntity || entity is SplineEntity) && entities.Length == 3 && entities.Contains(entity);
		}

		protected override void OnHoverPreview(EntityVisual visual)
		{
			base.OnHoverPreview(visual);

			var allEntities = this.GetSelectedEntities().ToArray();
			// Fewer than two entities, or an arc under the pointer, is treated as no preview
			// rather than an error.
			if (allEntities.Length < 2 || visual.Entity is ArcEntity)
			{
				this.ClearInvalidPreviewStatus();
				return;
			}

			if (allEntities.Length > 3)
			{
				this.ShowInvalidPreviewStatus(string.Format(Resources.InvalidArcFilletTooManyElements, allEntities.Length));
				return;
			}

			if (CanBeMeasured(visual.Entity, allEntities))
			{
				var local = visual.Entity;
				// A non-positive result only blocks the preview when the measured radius is in
				// use; with the fixed radius it is still stored.
				var temp = allEntities.TryCalculateMeasuredRadius(local);
				if (temp <= 0 && this.UseMeasuredRadius)
				{
					this.MeasuredRadius = 0;
					this.ShowInvalidPreviewStatus(Resources.InvalidArcFilletNegativeRadius);
					return;
				}

				this._measuredRadius = temp;

				this.RaisePropertyChanged(() => this.MeasuredRadius);
			}
			else
			{
				this.MeasuredRadius = 0;
			}

			var source = this.GetSource(visual, allEntities);
			if (source == null)
			{
				this.ShowInvalidPreviewStatus(Resources.InvalidArcFilletNoSource);
				return;
			}

			var entities = GetEntities(source).ToArray();
			if (entities.Length == 0)
			{
				this.ShowInvalidPreviewStatus(Resources.InvalidArcFilletNoPreviewElements);
				return;
			}

			this.Status = "Ready to place fillet.";
			this.Host.SetViewCursor(System.Windows.Input.Cursors.Hand);

			foreach (var entity in entities)
			{
				this.AddPreviewEntity(entity);
			}

			// One selected visual plus the hovered one are both ghosted; two selected visuals are
			// ghosted together; any other count ghosts nothing.
			var selectedVisuals = this.Host.Visuals.SelectedInteractable.ToArray();
			switch (selectedVisuals.Length)
			{
				case 1:
					GhostVisual(selectedVisuals[0], isGhost: true);
					GhostVisual(visual, isGhost: true);

					break;
				case 2:
					foreach (var selectedVisual in selectedVisuals)
					{
						GhostVisual(selectedVisual, isGhost: true);
					}

					break;
			}
		}

		private void DeghostVisuals()
		{
			foreach (var v in this.Host.Visuals.Interactable)
			{
				GhostVisual(v, isGhost: false);
			}
		}

		/// <summary>
		/// One selected element plus a different hovered one yields both; in every other case only
		/// the selection is yielded, so with A and B selected and C hovered the result is A and B.
		/// </summary>
		private IEnumerable<Entity> GetSelectedEntities()
		{
			var selected = this.Host.Visuals.SelectedInteractable.ToArray();
			if (this._lastHoveredVisual != null && selected.Length == 1 && !selected.Contains(this._lastHoveredVisual))
			{
				yield return selected[0].Entity;
				yield return this._lastHoveredVisual.Entity;
				yield break;
			}

			foreach (var entityVisual in selected)
			{
				yield return entityVisual.Entity;
			}
		}

		private void RemoveVisuals(IEnumerable<Entity> entities)
		{
			// Entities with no visual are skipped; the matches are collected first so the host's
			// visual list is not read while visuals are removed.
			foreach (var entity in entities.Select(e => this.Host.Visuals.FirstOrDefault(v => v.Entity == e)).Where(v => v != null).ToArray())
			{
				this.Host.RemoveVisual(entity);
			}
		}

		private static EntityCollection GetEntityCollection(object state)
		{
			return new EntityCollection(GetEntities(state));
		}

		/// <summary>
		/// Completion for the added fillet; each new entity is shown interactable and selected.
		/// </summary>
		private void AddToHost2(object state, EntityCollection entities)
		{
			if (entities == null || entities.Count == 0)
			{
				return;
			}

			foreach (var entity in entities)
			{
				this.Host.AddVisual(entity: entity,
									isInteractable: true,
									isSelected: true);
			}
		}

		private void Commit(ProfileData data)
		{
			if (this._lastHoveredVisual == null)
			{
				return;
			}

			// Taken before ClearHoverPreview below, since that resets the hovered visual this
			// selection depends on.
			var selected = new EntityCollection(entities: this.GetSelectedEntities());
			if (selected.Count < 2 || selected.Count > 3 || !selected.All(IsSupported) || this._lastHoveredVisual.Entity is ArcEntity)
			{
				return;
			}

			var source = this.GetSource(this._lastHoveredVisual, selected.ToArray());
			if (source == null)
			{
				return;
			}

			this.ClearHoverPreview();
			this.ShowInvalidPreviewStatus();

			// Removal and addition are recorded as one undoable step under the arc replace header.
			this.Host.UndoRedo.Record();
			this.Host.PatternManager.Remove(entities: selected, completion: this.RemoveVisuals);
			this.Host.PatternManager.Add(source, creation: GetEntityCollection, completion: this.AddToHost2);
			this.Host.UndoRedo.Stop(header: Resources.ArcReplaceUndoHeader);
			// The selection change is announced through the dispatcher, after this call returns.
			this.Host.Dispatcher.BeginInvoke(new Action(this.Host.OnSelectedChanged));
		}

		protected override void ClearHoverPreview()
		{
			if (this._lastHoveredVisual != null)
			{
				GhostVisual(visual: this._lastHoveredVisual, isGhost: false);
				this._lastHoveredVisual = null;
			}

			base.ClearHoverPreview();
		}

		/// <summary>
		/// Selects the clicked element and deselects everything outside its group; clicking empty
		/// space or an already selected element changes nothing.
		/// </summary>
		private void Select(ProfileData data)
		{
			var position = this.Host.ClickedPoint;
			this._visualInstance.Visual = FasterHitTestVisual(position);

			if (this._visualInstance.Visual == null || this._visualInstance.Visual.IsSelected)
			{
				return;
			}

			this._visualInstance.Visual.IsSelected = true;
			this.Host.DeselectAllExcept(Tools.Behaviors.Select.SelectGroup(this.Host, this._visualInstance.Visual), null);
		}

		/// <summary>
		/// Always reports that it cannot accept; fillets are placed only through the commit action.
		/// </summary>
		protected override bool CanAccept()
		{
			return false;
		}

		public override IEnumerable<Profile> GetProfiles(string id)
		{
			if (id == SelectId)
			{
				// Select is bound to a mouse-down event with the two button states given here.
				yield return new Inputs.Profiles.Mouse.MouseProfile(SelectId,
															 Inputs.Profiles.Mouse.MouseEvent.MouseDown,
															 System.Windows.Input.MouseButtonState.Pressed,
															 System.Windows.Input.MouseButtonState.Released);
			}

			foreach (var profile in base.GetProfiles(id))
			{
				yield return profile;
			}
		}

		public override IEnumerable<string> ActionIds
		{
			get
			{
				// The select action is listed ahead of the base actions.
				yield return SelectId;

				foreach (var action in base.ActionIds)
				{
					yield return action;
				}
			}
		}

		public override Action<ProfileData> GetAction(string id)
		{
			if (id == SelectId)
			{
				return this.Select;
			}

			return base.GetAction(id);
		}

		public double Radius
		{
			get { return this._radius; }
			set { this.Set(() => this.Radius, ref this._radius, value); }
		}

		public double MeasuredRadius
		{
			get { return this._measuredRadius; }
			set { this.Set(() => this.MeasuredRadius, ref this._measuredRadius, value); }
		}

		/// <summary>
		/// Toggling either radius mode hands focus back to the view.
		/// </summary>
		public bool UseRadius
		{
			get { return this._useRadius; }
			set
			{
				this.Set(() => this.UseRadius, ref this._useRadius, value);
				this.Host.FocusView();
			}
		}

		public bool UseMeasuredRadius
		{
			get { return this._useMeasuredRadius; }
			set
			{
				this.Set(() => this.UseMeasuredRadius, ref this._useMeasuredRadius, value);
				this.Host.FocusView();
			}
		}

		protected override void OnCloseRequested(CloseToolEventArgs e)
		{
			// Every close request is passed on without a winding change, whatever the incoming
			// arguments say.
			base.OnCloseRequested(new CloseToolEventArgs(makeCounterClockwise: false));
		}
	}
}
