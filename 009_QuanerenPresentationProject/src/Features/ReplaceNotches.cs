/*
 * Swaps chosen notches for replacements inside patterns and commits the changed patterns as one
 * replacement with a report. ShowDialog gets a notch lookup from ReplaceNotchesDialog. The public
 * Replace then rebuilds each pattern through the private Replace and drops untouched patterns from
 * the caller's list, so the old and new lists stay index-aligned. It locks both editors in
 * CommittingChanges and hands both lists to ReplacePatterns, with ReplaceNotchesReport supplying
 * the report text.
 */
using System.Collections.Generic;
using System.Linq;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Notches;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Project.Properties;

namespace Quaneren.Presentation.Project.Features
{
	public class ReplaceNotches : Feature
	{
		/// <inheritdoc/>
		public ReplaceNotches( IEditor editor ) : base( editor ) { }

		/// <summary>
		/// Returns a copy of the pattern in which every notch found as a key in the lookup is
		/// replaced by its value, or null when no notch matched; matching relies on the
		/// dictionary's key equality for Notch. Entities that are not ContinuousEntity are kept as
		/// they are, and continuous ones are rebuilt with a fresh dynamic-entity list that is
		/// thrown away if nothing matched.
		/// </summary>
		private static Pattern Replace( Pattern pattern, IReadOnlyDictionary<Notch, Notch> notches )
		{
			var newEntities = new EntityCollection();
			var patternChanged = false;

			// Replace the outdated notches with the new ones.
			foreach( var entity in pattern.Entities )
			{
				if( !( entity is ContinuousEntity continuous ) )
				{
					newEntities.Add( entity );
					continue;
				}

				var newDynamicEntities = new DynamicEntityCollection();

				foreach( var dynamic in continuous.DynamicEntities )
				{
					if( dynamic is Notch notch && notches.TryGetValue( notch, out var newNotch ) )
					{
						newDynamicEntities.Add( newNotch );
						patternChanged = true;
					}
					else
						newDynamicEntities.Add( dynamic );
				}

				newEntities.Add( continuous.With( dynamicEntities: newDynamicEntities.AsReadOnly() ) );
			}

			// Return without generating a new Pattern altogether if unnecessary.
			return !patternChanged ? null : pattern.With( entities: newEntities );
		}

		/// <summary>
		/// Mutates oldPatterns by removing the patterns the lookup leaves untouched, so on return
		/// it holds only replaced patterns. Iterating over a ToList copy keeps those removals from
		/// breaking the enumeration.
		/// </summary>
		public void Replace( List<Pattern> oldPatterns, IReadOnlyDictionary<Notch, Notch> results )
		{
			// If nothing had changed, don't waste the user's time.
			if( !results.Any() )
			{
				UniformMessageBox.ShowInformation( Resources.NoPatternsChanged );
				return;
			}

			var newPatterns = new List<Pattern>();

			foreach( var pattern in oldPatterns.ToList() )
			{
				var replacePatternResult = Replace( pattern, results );
				if( replacePatternResult is null )
				{
					oldPatterns.Remove( pattern );
					continue;
				}

				newPatterns.Add( replacePatternResult );
			}

			// The last check to make sure it's worth replacing pattern(s).
			if( oldPatterns.Count == 0 )
			{
				// Reached when the lookup is not empty but matched no notch in any of the given
				// patterns.
				UniformMessageBox.ShowInformation( Resources.NoPatternsChangedNoNotches );
				return;
			}

			// Go on to replace the patterns.

			// Setting the states to prevent the user from doing another operation until this one is done.
			CurrentState = new CommittingChanges();
			NestEditor.CurrentState = new CommittingChanges();

			var report = new ReplaceNotchesReport( oldPatterns, newPatterns );
			// The handlers take each editor back out of CommittingChanges once its
			// ChangesCompleted fires, and they are attached before ReplacePatterns is called.
			ChangesCompleted += RestoreEditorNoneStateAfterCommittedChangesCompleted;
			NestEditor.ChangesCompleted += RestoreNestEditorNoneStateAfterCommittedChangesCompleted;
			ReplacePatterns( oldPatterns.AsReadOnly(), newPatterns.ToReadOnly(), report, 0 );
		}

		public void ShowDialog( List<Pattern> patterns )
		{
			if( IsBusy || NestEditor.IsBusy )
				return;

			// A false return means the dialog was dismissed, and nothing is changed.
			if( !ReplaceNotchesDialog.ShowDialog( patterns, ProjectDefinition.ToolMap,
				PresentationSettingsSource, out var notchesLookup ) )
				return;

			Replace( patterns, notchesLookup );
		}
	}

	public class ReplaceNotchesReport : OperationReport
	{
		/// <inheritdoc />
		public ReplaceNotchesReport( IEnumerable<Pattern> oldPatterns, IEnumerable<Pattern> newPatterns )
			: base( null, null ) =>
			Details = ReportHelpers.BuildPatternIdentificationList( "Replaced Patterns", oldPatterns, newPatterns );

		public override string Title => Resources.ChangePatternNotches;

		public override string Description => Resources.ChangedNotchProperties;

		public override string ImageName => @"Notch";

		public override string Details { get; }
	}
}
