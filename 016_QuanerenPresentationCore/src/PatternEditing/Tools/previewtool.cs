/*
 * Keeps a list of temporary preview visuals added to the host and removes them all together when
 * the preview is cleared, when the selection changes and on Cleanup. If hover preview is enabled
 * at construction, the tool exposes one action ID whose mouse-move profile, with both buttons
 * released, runs HoverPreview. HoverPreview hit-tests the tracked position and passes the visual
 * under the cursor to OnHoverPreview.
 */
namespace Quaneren.Presentation.Core.PatternEditing.Tools
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Reflection;
	using System.Windows;
	using System.Windows.Input;

	using Quaneren.Core.Entities;
	using Quaneren.Presentation.Core.Inputs;
	using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
	using Quaneren.Presentation.Core.PatternEditing.Tools.Behaviors;
	using Quaneren.Presentation.Core.VisualModel;

	[Obfuscation(Exclude = true)]
	public abstract class PreviewTool : BehaviorTool
	{
		public static readonly string HoverPreviewId = "HoverPreview";

		private readonly bool _isHoverPreviewEnabled;
		private Point _lastHoverPosition;
		private EntityVisual _lastHoverPreviewVisual;
		private readonly List<EntityVisual> _previewVisuals = new List<EntityVisual>();

		protected IEnumerable<EntityVisual> PreviewVisuals => this._previewVisuals;

		protected PreviewTool(IToolHost host, Branch branch)
			: base(host, branch)
		{
		}

		protected PreviewTool(IToolHost host, Branch branch, bool isHoverPreviewEnabled)
			: base(host, branch)
		{
			this._isHoverPreviewEnabled = isHoverPreviewEnabled;
		}

		/// <summary>
		/// A selection change rebuilds the preview, then repeats the last hover preview, if there
		/// is one, against the new selection.
		/// </summary>
		protected override void OnSelectionChanged(object sender, EventArgs e)
		{
			base.OnSelectionChanged(sender, e);
			this.Preview();
			this.RefreshHoverPreview();
		}

		protected EntityVisual AddPreviewEntity(Entity entity)
		{
			var visual = this.Host.AddVisual(entity, true, false);
			this._previewVisuals.Add(visual);
			return visual;
		}

		protected IEnumerable<EntityVisual> AddPreviewEntities(IEnumerable<Entity> entities)
		{
			// ToList adds every entity at once; a lazy Select would add nothing until something
			// enumerated it.
			return entities.Select(this.AddPreviewEntity).ToList();
		}

		/// <summary>
		/// Subclasses override Preview and OnHoverPreview; the base versions only remove the
		/// existing preview visuals.
		/// </summary>
		protected virtual void Preview()
		{
			this.ClearPreview();
		}

		protected virtual void OnHoverPreview(EntityVisual visual)
		{
			this.ClearPreview();
		}

		protected virtual void RefreshHoverPreview()
		{
			if (this._lastHoverPreviewVisual == null)
			{
				return;
			}

			this.OnHoverPreview(this._lastHoverPreviewVisual);
		}

		protected virtual void ClearHoverPreview()
		{
			this._lastHoverPreviewVisual = null;
			this.ClearPreview();
		}

		protected virtual void HoverPreview(ProfileData data)
		{
			// A preview will be unnecessary if no interactable visual is selected.
			if (!this.Host.Visuals.SelectedInteractable.Any())
			{
				return;
			}

			// Ignore hover preview if mouse didn't move.
			if (this.Host.TrackedPosition == this._lastHoverPosition)
			{
				return;
			}

			// Update tracked position.
			this._lastHoverPosition = this.Host.TrackedPosition;

			// On a miss the hover visual is forgotten as well as the preview cleared, so
			// RefreshHoverPreview does nothing until the next hit.
			var visual = this.FasterHitTestVisual(this._lastHoverPosition);
			if (visual == null)
			{
				this.ClearHoverPreview();
				return;
			}
			this._lastHoverPreviewVisual = visual;
			this.OnHoverPreview(visual);
		}

		protected virtual void ClearPreview()
		{
			if (this._previewVisuals.Count == 0)
			{
				return;
			}

			this.Host.RemoveVisuals(this._previewVisuals);
			this._previewVisuals.Clear();
		}

		public override void Cleanup()
		{
			this.ClearPreview();
			base.Cleanup();
		}

		/// <summary>
		/// Profiles and actions exist only for HoverPreviewId, and only when hover preview was
		/// enabled. Any other ID yields no profiles and a null action.
		/// </summary>
		public override IEnumerable<Profile> GetProfiles(string id)
		{
			if (this._isHoverPreviewEnabled && id == HoverPreviewId)
			{
				yield return new MouseProfile(HoverPreviewId, MouseEvent.MouseMove, MouseButtonState.Released, MouseButtonState.Released);
			}
		}

		public override Action<ProfileData> GetAction(string id)
		{
			if (this._isHoverPreviewEnabled && id == HoverPreviewId)
			{
				return this.HoverPreview;
			}

			return null;
		}

		public override IEnumerable<string> ActionIds
		{
			get
			{
				if (this._isHoverPreviewEnabled)
				{
					yield return HoverPreviewId;
				}
			}
		}
	}
}
