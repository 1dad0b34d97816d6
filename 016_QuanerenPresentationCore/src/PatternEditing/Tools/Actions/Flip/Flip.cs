/*
 * Mirrors the selected pattern entities horizontally or vertically about the centre of the
 * selection's combined bounding box, as one undoable edit. The Horizontal and Vertical commands
 * set the direction and undo label on shared FlipBase fields, then hand over to FlipBase. Execute
 * stores the selection bounds, and PatternManager.Replace then calls back into Flip for each
 * entity, which reads that shared state. Preview runs the same mirroring on clones to build
 * temporary visuals.
 */
#region Using directives

using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Extensions;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.PatternEditing.DataSources;
using Quaneren.Presentation.Core.Properties;
using Quaneren.Presentation.Core.VisualModel;
using System;
using System.Collections.Generic;
using System.Linq;

#endregion

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Actions.Flip
{
	public enum FlipDirection
	{
		Horizontal,
		Vertical
	};

	public class FlipBase : Command
	{
		/// <summary>
		/// Set by the subclass before base Execute or Preview runs; the Replace callback reads it
		/// later.
		/// </summary>
		internal FlipDirection FlipDirection;
		protected string UndoHeader;
		/// <summary>
		/// Bounds of the whole selection, so every entity mirrors about one common centre and the
		/// group keeps its layout.
		/// </summary>
		protected RectangularBounds Bounds;

		public FlipBase()
		{
		}

		public override bool CanExecute(IToolHost host)
		{
			var status = host.Visuals.SelectedInteractable.Count() > 0;

			// OnCanExecuteChanged is raised only when the status differs from the cached value.
			if (status == CanExecuteStatus)
				return status;

			CanExecuteStatus = status;
			OnCanExecuteChanged();

			return status;
		}

		/// <summary>
		/// Builds the mirror as translate to the origin, scale one axis by -1, then translate back,
		/// and returns the replacement entity for a single selected visual.
		/// </summary>
		private Entity Flip(HostSource source, FlipDirection direction, RectangularBounds bounds)
		{
			var transform = new Transform2d();

			// Applied in call order with centre (10,5), a horizontal flip takes point (14,5) to
			// (4,0), then (-4,0), then (6,5). With no bounds or a zero centre the shift is skipped
			// and the mirror is about the origin.
			if (bounds != null)
				if (!bounds.Center.Equals(Point2d.Zero))
					transform.Translate(-bounds.Center);

			switch (direction)
			{
				case FlipDirection.Horizontal:
					transform.Scale(-1.0, 1.0);
					break;

				case FlipDirection.Vertical:
					transform.Scale(1.0, -1.0);
					break;

				default:
					throw new ArgumentOutOfRangeException("direction");
			}

			if (bounds != null)
				if (!bounds.Center.Equals(Point2d.Zero))
					transform.Translate(bounds.Center);

			TextEntity text;

			// Text is not mirrored; the original entity is returned as it is.
			if ((text = source.Visual.Entity as TextEntity) != null)
				return text;

			// The transform is applied to a clone, so the entity passed to Replace as the one
			// being replaced is left unchanged.
			var entity = source.Visual.Entity.Clone();
			entity.Transform(transform);

			ContinuousEntity contin;
			// Mirroring inverts the sense in which a path turns, so continuous entities also have
			// their point order reversed.
			if ((contin = entity as ContinuousEntity) != null)
				contin.Reverse();

			return entity;
		}

		/// <summary>
		/// Matches the callback shape Replace expects, taking the HostSource passed to Replace as
		/// its state.
		/// </summary>
		protected Entity Flip(object state)
		{
			return Flip((HostSource)state, FlipDirection, Bounds);
		}

		public override object Execute(IToolHost host)
		{
			var entities = host.Visuals.SelectedInteractable.Select((v) => v.Entity);

			Bounds = new RectangularBounds(entities);

			var sources = host.Visuals.SelectedInteractable.Select((v) => new HostSource(v, host)).ToArray();
			// Record and Stop enclose all the replacements, so undo reverts the whole flip in one
			// step.
			host.UndoRedo.Record();
			foreach (var source in sources)
				host.PatternManager.Replace(source.Visual.Entity, source, Flip, AddToHost);
			host.UndoRedo.Stop(UndoHeader);

			// Queued on the dispatcher, so it runs after this method returns.
			host.Dispatcher.BeginInvoke(new Action(host.MakePerimeterCounterClockwise));
			return null;
		}


		public override IEnumerable<EntityVisual> Preview(IToolHost host)
		{
			var tm = new Transform2d();

			// Works on clones, so the preview never changes the real entities.
			var entities = host.Visuals.SelectedInteractable.Select((v) => v.Entity.Clone()).ToArray();
			var rb = new RectangularBounds(entities);
			// The translation is not guarded by a zero-centre check here; translating by a zero
			// centre has no effect.
			tm.Translate(-rb.Center);

			if (FlipDirection == FlipDirection.Horizontal)
				tm.Scale(-1.0, 1.0);
			else
				tm.Scale(1.0, -1.0);

			tm.Translate(rb.Center);

			foreach (var entity in entities)
			{
				if (entity is TextEntity)
					continue;

				// Rectangles are previewed as a mirrored polygon copy instead of being transformed
				// directly.
				var rect = entity as RectangleEntity;
				if (rect != null)
				{
					var poly = (PolyEntity)rect.AsPoly.Clone();
					poly.Transform(tm);
					poly.Reverse();

					// Visuals are created lazily, one per entity as the caller enumerates the
					// result.
					yield return host.AddVisual(poly, false, false);
				}
				else
				{
					entity.Transform(tm);

					ContinuousEntity contin;
					if ((contin = entity as ContinuousEntity) != null)
						contin.Reverse();

					yield return host.AddVisual(entity, false, false);
				}
			}
		}

		public override string Name
		{
			get
			{
				throw new NotImplementedException();
			}
		}

		public override string Description
		{
			get
			{
				throw new NotImplementedException();
			}
		}
	}

	public class Horizontal : FlipBase
	{
		public override object Execute(IToolHost host)
		{
			// Both fields must be set before base.Execute, which reads them.
			UndoHeader = Resources.FlipHorizontalUndoHeader;
			FlipDirection = FlipDirection.Horizontal;
			return base.Execute(host);
		}

		public override IEnumerable<EntityVisual> Preview(IToolHost host)
		{
			FlipDirection = FlipDirection.Horizontal;
			return base.Preview(host);
		}

		public override string Name
		{
			get
			{
				return Resources.FlipHorizontalTool;
			}
		}

		public override string Description
		{
			get
			{
				return Resources.FlipHorizontalToolDescription;
			}
		}
	}

	public class Vertical : FlipBase
	{
		public override object Execute(IToolHost host)
		{
			UndoHeader = Resources.FlipVerticalUndoHeader;
			FlipDirection = FlipDirection.Vertical;
			return base.Execute(host);
		}

		public override IEnumerable<EntityVisual> Preview(IToolHost host)
		{
			FlipDirection = FlipDirection.Vertical;
			return base.Preview(host);
		}

		public override string Name
		{
			get
			{
				return Resources.FlipVerticalTool;
			}
		}

		public override string Description
		{
			get
			{
				return Resources.FlipVerticalToolDescription;
			}
		}
	}
}
