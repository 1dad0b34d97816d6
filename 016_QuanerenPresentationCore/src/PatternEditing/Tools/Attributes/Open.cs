using System;
using System.Collections.Generic;
using System.Linq;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.PatternEditing.DataSources;
using Quaneren.Presentation.Core.Properties;
using Quaneren.Presentation.Core.VisualModel;
using JetBrains.Annotations;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Attributes
{
	/// <summary>
	/// Command that opens an entity.
	/// </summary>
	public class Open : Command
	{
		#region Static Methods



		/// <summary>
		/// Checks if a visual points to a polygon.
		/// </summary>
		/// <param name="visual">The visual to check.</param>
		/// <returns><c>True</c> if the visual points to a polygon.</returns>
		private static bool IsPoly([NotNull] EntityVisual visual)
		{
			return visual.Entity is PolyEntity;
		}



		/// <summary>
		/// Checks if a visual points to a spline.
		/// </summary>
		/// <param name="visual">The visual to check.</param>
		/// <returns><c>True</c> if the visual points to a spline.</returns>
		private static bool IsSpline([NotNull] EntityVisual visual)
		{
			return visual.Entity is SplineEntity;
		}



		/// <summary>
		/// Checks if a visual points to an entity that supports this command.
		/// </summary>
		/// <param name="visual">The visual to check.</param>
		/// <returns><c>True</c> if the visual points to an entity that supports this command.</returns>
		private static bool IsEither([NotNull] EntityVisual visual)
		{
			return (IsPoly(visual) || IsSpline(visual));
		}



		/// <summary>
		/// Checks if a visual points to a closd entity.
		/// </summary>
		/// <param name="visual">The visual to check.</param>
		/// <returns><c>True</c> if the visual points to a closed entity.</returns>
		private static bool IsClosed([NotNull] EntityVisual visual)
		{
			// Callers filter with IsEither first; any other entity type here is a programming
			// error and throws.
			switch (visual.Entity)
			{
				case PolyEntity polyEntity:
					return polyEntity.IsClosed;
				case SplineEntity splineEntity:
					return splineEntity.IsClosed;
				default:
					throw new InvalidOperationException("Invalid entity type.");
			}
		}



		/// <summary>
		/// Opens the entity in a host source's visual.
		/// </summary>
		/// <param name="state">Expected to be a <see cref="HostSource"/>.</param>
		/// <returns>The opened entity.</returns>
		[NotNull, UsedImplicitly]
		private static Entity OpenEntity([NotNull] object state)
		{
			HostSource source = (HostSource)state;
			Entity entity = source.Visual.Entity;

			switch (entity)
			{
				case PolyEntity polyEntity:
					// Drops the final point, undoing what Close appends; with points A, B, C, A
					// this leaves A, B, C, built as an open polygon.
					return polyEntity.With(null, null, new Poly2d(polyEntity.Points.Take(polyEntity.Geometry.Count - 1), false), null, null, null, null, null, null, null);
				case SplineEntity splineEntity:
					// Takes one fewer control point than the geometry reports, removing the
					// repeated closing point Close added.
					return new SplineEntity(splineEntity.Layer, splineEntity.SecondaryLayers, splineEntity.ControlPoints.Take(splineEntity.Geometry.GetControlPointCount() - 1), false, splineEntity.Seam, splineEntity.DynamicEntities, null, -1);
				default:
					throw new InvalidOperationException("Invalid entity type.");
			}
		}



		#endregion
		#region Methods



		/// <summary>
		/// Checks if the command can execute given a <see cref="IToolHost"/>.
		/// </summary>
		/// <param name="host">The <see cref="IToolHost"/> to query.</param>
		/// <returns>If the command can execute.</returns>
		public override bool CanExecute(IToolHost host)
		{
			// Enabled only when every selected item is a poly or spline and at least one is
			// closed; an empty selection disables it.
			bool value = host.Visuals.SelectedInteractable.All(IsEither) && host.Visuals.SelectedInteractable.Any(IsClosed);

			if (value != this.CanExecuteStatus)
			{
				this.CanExecuteStatus = value;
				this.OnCanExecuteChanged();
			}

			return value;
		}



		/// <summary>
		/// Executes the command given a <see cref="IToolHost"/>.
		/// </summary>
		/// <param name="host">The <see cref="IToolHost"/> to query.</param>
		/// <returns>Object that represents the result of the command.</returns>
		public override object Execute(IToolHost host)
		{
			// Closed items are captured up front, so open ones in a mixed selection are left
			// alone.
			HostSource[] sources = host.Visuals.SelectedInteractable.Where(IsClosed).Select(v => new HostSource(v, host)).ToArray();

			// All replacements between Record and Stop form one undo step.
			host.UndoRedo.Record();

			foreach (HostSource source in sources)
				host.PatternManager.Replace(source.Visual.Entity, source, OpenEntity, AddToHost);

			host.UndoRedo.Stop(Resources.OpenToolUndoHeader);

			return null;
		}



		/// <summary>
		/// Performs a preview given a <see cref="IToolHost"/>.
		/// </summary>
		/// <param name="host">The <see cref="IToolHost"/> to query.</param>
		/// <returns>The <see cref="EntityVisual"/>s representing the result of the command.</returns>
		/// <exception cref="NotImplementedException"></exception>
		public override IEnumerable<EntityVisual> Preview(IToolHost host)
		{
			throw new NotImplementedException();
		}



		#endregion
		#region Properties



		/// <summary>
		/// The name value.
		/// </summary>
		public override string Name
		{
			get
			{
				return Resources.OpenTool;
			}
		}

		/// <summary>
		/// The description value.
		/// </summary>
		public override string Description
		{
			get
			{
				return Resources.OpenToolDescription;
			}
		}



		#endregion
	}
}
