/*
 * Merges the selected lines, polylines, splines and Bezier curves into joined entities as one
 * undoable edit. JoinIterator splits the selection into sets. Each set with at least two entities,
 * all Bezier or all non-Bezier, has its entities and visuals removed and is replaced by one joined
 * entity. A message box then reports how many entities were merged.
 */
#region Using directives

using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Extensions;
using Quaneren.Presentation.Core.PatternEditing.DataSources;
using Quaneren.Presentation.Core.Properties;
using Quaneren.Presentation.Core.VisualModel;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Windows;

#endregion

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Actions
{
	public class Join : Command
	{
		private static bool IsBezier( Entity entity )
		{
			return entity is BezierEntity || entity is BezierGroupEntity;
		}

		private static bool NotBezier( Entity entity )
		{
			return ! IsBezier( entity );
		}

		private static bool CanBeJoined( EntityVisual visual )
		{
			var e = visual.Entity;
			return e is LineEntity || e is PolyEntity || e is SplineEntity || e is BezierEntity || e is BezierGroupEntity;
		}

		public override bool CanExecute( IToolHost host )
		{
			var some = host.Visuals.SelectedInteractable.Count( CanBeJoined );

			var more = host.Visuals.SelectedInteractable.Select( v => v.Entity ).Any( IsBezier );
			var plus = host.Visuals.SelectedInteractable.Select( v => v.Entity ).Any( NotBezier );
			// Requires at least two joinable entities. Mixing Bezier and non-Bezier entities is
			// rejected, and this check covers the whole selection.
			var status = some > 1 && ! ( more && plus );

			if ( status == CanExecuteStatus )
				return status;

			CanExecuteStatus = status;
			OnCanExecuteChanged();
			return status;
		}

		private static ContinuousEntity AsContinuousEntity( EntityVisual visual )
		{
			return (ContinuousEntity) visual.Entity;
		}

		/// <summary>
		/// Chooses the join method from the set's types. All Bezier uses JoinBeziers. Otherwise, a
		/// set with no spline uses JoinLines, and any spline uses JoinSplines; for example, [Line,
		/// Spline] uses JoinSplines.
		/// </summary>
		public static Entity JoinSet( ContinuousEntity[] entities )
		{
			if ( entities.All( IsBezier ) )
				return entities.JoinBeziers();

			if ( ! entities.Any( e => e is SplineEntity ) )
				return entities.JoinLines();

			return entities.JoinSplines();
		}

		public override object Execute( IToolHost host )
		{
			var visuals = host.Visuals.SelectedInteractable.Where( CanBeJoined ).ToArray();
			var iterate = new JoinIterator( visuals.Select( AsContinuousEntity ) );

			var set = iterate.GetNext();
			var total = 0;
			host.UndoRedo.Record();
			while ( set != null )
			{
				// A single entity cannot be joined, and Bezier and non-Bezier curves are never
				// merged, so such sets are skipped and their entities stay.
				var some = set.Length == 1;
				var more = set.Any( IsBezier ) && set.Any( NotBezier );

				if ( some || more )
				{
					set = iterate.GetNext();
					continue;
				}

				foreach ( var entity in set )
				{
					host.PatternManager.RemoveSynchronously( entity );

					// Each visual is found by entity reference among the selected joinable
					// visuals.
					var v = visuals.FirstOrDefault( each => each.Entity == entity );
					if ( v != null )
						host.RemoveVisual( v );
				}

				var joined = JoinSet( set );
				var added = host.PatternManager.AddSynchronously( joined, false );
				host.AddVisual( added, true, true );
				
				// Counts only entities actually merged; sets of sizes 3, 1 and 2 give 5, because
				// the single is skipped.
				total += set.Length;

				set = iterate.GetNext();
			}
			host.UndoRedo.Stop( Resources.JoinElementUndoHeader );

			// Queued on the dispatcher, so it runs after this method returns.
			host.Dispatcher.BeginInvoke( new Action( host.OnSelectedChanged ) );
			UniformMessageBox.ShowInformation( string.Format( "Joined {0} elements.", total ));
			return null;
		}

		public override IEnumerable<EntityVisual> Preview( IToolHost host )
		{
			throw new NotImplementedException();
		}

		public override string Name
		{
			get
			{
				return Resources.JoinTool;
			}
		}

		public override string Description
		{
			get
			{
				return Resources.JoinToolDescription;
			}
		}
	}
}
