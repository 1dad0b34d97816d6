/*
 * Moves patterns either to one absolute point or along a single axis, and commits the change
 * through ReplacePatterns with new geometry resources and a TranslatePatternsReport. Both
 * Translate overloads return at once while either editor is busy. Otherwise they lock both editors
 * in CommittingChanges and attach handlers that release those states when ChangesCompleted fires.
 * GetLocation computes the target for the single-axis move.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quaneren.Core;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.Rendering;

namespace Quaneren.Presentation.Project.Features
{
	public class TranslatePatterns : Feature
	{
		/// <inheritdoc/>
		public TranslatePatterns( IEditor editor ) : base( editor ) { }

		/// <summary>
		/// Every pattern gets the same location (x, y), so several patterns all end up at that one
		/// point. Unlike the axis overload, nothing checks whether they are already there.
		/// </summary>
		public void Translate( IEnumerable<Pattern> patterns, double x, double y )
		{
			if( IsBusy || NestEditor.IsBusy )
				return;

			// Setting the states to prevent the user from doing another operation until this one is done.
			CurrentState = new CommittingChanges();
			NestEditor.CurrentState = new CommittingChanges();

			var patternList = patterns.ToReadOnly();

			var newPatterns = patternList
									  .Select( p => p.With( location: new Point2d( x, y ) ) )
									  .ToReadOnly();

			var report = new TranslatePatternsReport( patternList, x, y );
			ChangesCompleted += RestoreEditorNoneStateAfterCommittedChangesCompleted;
			NestEditor.ChangesCompleted += RestoreNestEditorNoneStateAfterCommittedChangesCompleted;
			ReplacePatterns( patternList, newPatterns, report, GeometryResourceGeneration.New );
		}

		/// <summary>
		/// Replaces one coordinate and keeps the other: point (3, 4) with Axis.X and 10 gives (10,
		/// 4). None and Z leave the point unchanged, and any other value throws.
		/// </summary>
		private static Point2d GetLocation( Point2d point, Axis axis, double value )
		{
			switch( axis )
			{
				case Axis.None:
					return point;
				case Axis.X:
					return new Point2d( value, point.Y );
				case Axis.Y:
					return new Point2d( point.X, value );
				case Axis.Z:
					return point;
				default:
					throw new ArgumentOutOfRangeException( nameof( axis ), axis, null );
			}
		}

		public void Translate( IEnumerable<Pattern> patterns, Axis axis, double value )
		{
			if( IsBusy || NestEditor.IsBusy )
				return;

			var patternList = patterns.ToReadOnly();

			// double.Epsilon is the smallest positive double, so this tests for exact equality. An
			// empty pattern list also counts as already in place and returns without doing any
			// work.
			var alreadyInPlace = patternList
				.All( p => Math.Abs( ( axis == Axis.X ? p.Location.X : p.Location.Y ) - value ) < double.Epsilon );

			if( alreadyInPlace )
				return;

			// Setting the states to prevent the user from doing another operation until this one is done.
			CurrentState = new CommittingChanges();
			NestEditor.CurrentState = new CommittingChanges();

			var newPatternList = patternList
				.Select( p => p.With( location: GetLocation( p.Location, axis, value ) ) )
				.ToReadOnly();

			var report = new TranslatePatternsReport( patternList, axis, value );
			ChangesCompleted += RestoreEditorNoneStateAfterCommittedChangesCompleted;
			NestEditor.ChangesCompleted += RestoreNestEditorNoneStateAfterCommittedChangesCompleted;
			ReplacePatterns( patternList, newPatternList, report, GeometryResourceGeneration.New );
		}
	}
}
