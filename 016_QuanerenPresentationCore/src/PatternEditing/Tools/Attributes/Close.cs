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
	/// Command that closes an entity.
	/// </summary>
	public class Close : Command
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
		/// Checks if a visual points to an open entity.
		/// </summary>
		/// <param name="visual">The visual to check.</param>
		/// <returns><c>True</c> if the visual points to an open entity.</returns>
		private static bool IsOpen([NotNull] EntityVisual visual)
		{
			// Callers filter with IsEither first; any other entity type here is a programming
			// error and throws.
			switch (visual.Entity)
			{
				case PolyEntity polyEntity:
					return !polyEntity.IsClosed;
				case SplineEntity splineEntity:
					return !splineEntity.IsClosed;
				default:
					throw new InvalidOperationException("Invalid entity type.");
			}
		}



		/// <summary>
		/// Closes the entity in a host source's visual.
		/// </summary>
		/// <param name="state">Expected to be a <see cref="HostSource"/>.</param>
		/// <returns>The closed entity.</returns>
		[NotNull, UsedImplicitly]
		private static Entity CloseEntity([NotNull] object state)
		{
			HostSource source = (HostSource)state;
			Entity entity = source.Visual.Entity;

			switch (entity)
			{
				case PolyEntity polyEntity:
					// Works on a clone, so the entity being replaced stays untouched for undo.
					PolyEntity closedPoly = (PolyEntity)polyEntity.Clone();
					var closedGeometry = closedPoly.Geometry.Clone();
					closedGeometry.Close();
					return closedPoly.With(geometry: closedGeometry);
				case SplineEntity splineEntity:
					// Closing a spline repeats the first control point at the end; for example
					// three points A, B, C become A, B, C, A. Open drops that last point again.
					List<Point2d> controlPoints = splineEntity.ControlPoints.ToList();
					controlPoints.Add(controlPoints[0]);

					// Passes null and -1 for the last two arguments; only the closed flag and the
					// extra point differ from the source spline.
					return new SplineEntity(splineEntity.Layer, splineEntity.SecondaryLayers, controlPoints, true, splineEntity.Seam, splineEntity.DynamicEntities, null, -1);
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
			// Enabled only when every selected item is a poly or spline and at least one is open;
			// an empty selection fails Any and disables the command.
			bool value = host.Visuals.SelectedInteractable.All(IsEither) && host.Visuals.SelectedInteractable.Any(IsOpen);

			// Raises CanExecuteChanged only on a real change, so repeated queries do not flood
			// listeners.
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
			// Sources are gathered into an array before recording starts, so replacing entities
			// cannot disturb the enumeration of the selection.
			HostSource[] sources = host.Visuals.SelectedInteractable.Where(IsOpen).Select(v => new HostSource(v, host)).ToArray();

			// All replacements between Record and Stop form one undo step, so several entities
			// revert together.
			host.UndoRedo.Record();

			foreach (HostSource source in sources)
				host.PatternManager.Replace(source.Visual.Entity, source, CloseEntity, AddToHost);

			host.UndoRedo.Stop(Resources.CloseToolUndoHeader);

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
				return Resources.CloseTool;
			}
		}

		/// <summary>
		/// The description value.
		/// </summary>
		public override string Description
		{
			get
			{
				return Resources.CloseToolDescription;
			}
		}



		#endregion
	}
}
