/*
 * Changes the grade recorded on patterns through the feature's pattern replacement. SetGrade and
 * RemoveGrade follow one sequence: return if this feature or the nest editor is busy, put both
 * into CommittingChanges, build replacements index-aligned with the originals, attach completion
 * handlers to both editors, then pass both lists and a report to ReplacePatterns.
 * SetPatternGradeProperty is the shared step that writes a grade into a pattern's extended
 * properties.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using Quaneren.Core;
using Quaneren.Core.ExtendedProperties;
using Quaneren.Core.Nesting.Grades;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Project;

using Plugin.HideShot.Features.Reports;
using Plugin.HideShot.Settings;

namespace Plugin.HideShot.Features
{
    public sealed class SetPatternGrade : Feature
    {
        public SetPatternGrade( IEditor editor )
            : base( editor )
        {
        }

        /// <summary>
        /// Returns a new pattern built from a fresh property collection, so the input pattern's
        /// collection is not modified.
        /// </summary>
        private static Pattern SetPatternGradeProperty( Pattern pattern, Grade grade, IFillColorSettings settings )
        {
            ExtendedPropertyCollection extendedProperties = new ExtendedPropertyCollection( );

            if( pattern.ExtendedPatternProperties.Count == 0 )
            {
                extendedProperties.Add( new PatternGradeProperty( grade ) );
            }
            else
            {
                Boolean found = false;
                foreach( ExtendedPatternProperty extendedProperty in pattern.ExtendedPatternProperties )
                {
                    // Only the first property whose exact runtime type is PatternGradeProperty is
                    // replaced, in its position; later ones and subclasses are copied unchanged.
                    if( (found == false) && (extendedProperty.GetType( ) == typeof( PatternGradeProperty )) )
                    {
                        extendedProperties.Add( new PatternGradeProperty( grade ) );
                        found = true;
                    }
                    else
                    {
                        extendedProperties.Add( extendedProperty );
                    }
                }

                // No existing grade property was found, so the new grade is appended after the
                // other properties.
                if( found == false )
                {
                    extendedProperties.Add( new PatternGradeProperty( grade ) );
                }
            }

            Pattern result = pattern.With( extendedPatternProperties: extendedProperties );

            // With automatic grade coloring on, the fill color style arguments are set to Custom
            // and true is passed for one flag; the other arguments are null.
            if( settings.SetGradeColorAutomatically )
            {
                result = result.With( null, null, null, null, null, null, null, null, null, null, null, null,
                                      PatternFillColorStyle.Custom, null, null,
                                      PatternFillColorStyle.Custom, null, true,
                                      CopyFillColorStyle.Custom );
            }

            return result;
        }

        public void SetGrade( IEnumerable<Pattern> unselectedPatterns, IEnumerable<Pattern> selectedPatterns, Grade grade,
                              IHideShotSettings settings,
                              IFillColorSettings fillColorSettings )
        {
            // If this feature or the nest editor is busy, the call returns without doing anything.
            if( IsBusy || NestEditor.IsBusy )
            {
                return;
            }

            CurrentState = new Quaneren.Presentation.Core.Editors.States.CommittingChanges( );
            NestEditor.CurrentState = new Quaneren.Presentation.Core.Editors.States.CommittingChanges( );

            List<Pattern> originalPatterns = new List<Pattern>( );
            List<Pattern> newPatterns = new List<Pattern>( );

            // originalPatterns and newPatterns grow in step, so entry i of one is replaced by
            // entry i of the other.
            foreach( Pattern pattern in selectedPatterns )
            {
                originalPatterns.Add( pattern );
                newPatterns.Add( SetPatternGradeProperty( pattern, grade, fillColorSettings ) );
            }

            // Ungraded unselected patterns get Grade.AGrade, skipped when the chosen grade already
            // has A-grade quality. For example, 2 selected patterns set to a lower grade plus 3
            // unselected, 1 of them ungraded, give 3 replacements.
            if( settings.GradeUngradedPatternsAsPerfect && (grade.Quality != Grade.AGrade.Quality) )
            {
                foreach( Pattern pattern in
                         unselectedPatterns.Where( p => p.ExtendedPatternProperties.GetProperty<PatternGradeProperty>( ) == null ) )
                {
                    originalPatterns.Add( pattern );
                    newPatterns.Add( SetPatternGradeProperty( pattern, Grade.AGrade, fillColorSettings ) );
                }
            }

            SetPatternGradeReport report = new SetPatternGradeReport( newPatterns );

            ReadOnlyCollection<Pattern> replacementPatterns = newPatterns.AsReadOnly( );

            // Handlers are attached to both editors before ReplacePatterns so they are in place
            // when this commit's ChangesCompleted fires; an empty selection still takes this path.
            ChangesCompleted += RestoreEditorNoneStateAfterCommittedChangesCompleted;
            NestEditor.ChangesCompleted += RestoreNestEditorNoneStateAfterCommittedChangesCompleted;
            ReplacePatterns( originalPatterns.AsReadOnly( ), replacementPatterns, report, Quaneren.Presentation.Core.Rendering.GeometryResourceGeneration.New );
        }

        public void RemoveGrade<T>( IEnumerable<Pattern> patterns )
            where T : ExtendedPatternProperty
        {
            if( IsBusy || NestEditor.IsBusy )
            {
                return;
            }

            CurrentState = new Quaneren.Presentation.Core.Editors.States.CommittingChanges( );
            NestEditor.CurrentState = new Quaneren.Presentation.Core.Editors.States.CommittingChanges( );

            // ToList enumerates the input once, so the originals and the replacements built from
            // them line up by index.
            ReadOnlyCollection<Pattern> originalPatterns = patterns.ToList( ).AsReadOnly( );

            List<Pattern> newPatterns = new List<Pattern>( );
            foreach( Pattern pattern in originalPatterns )
            {
                ExtendedPropertyCollection extendedProperties = new ExtendedPropertyCollection( pattern.ExtendedPatternProperties );
                extendedProperties.RemoveProperty<T>( );

                // A pattern whose group is still in the project falls back to Group fill colors;
                // otherwise its fill styles become None. The copy fill style is None in both
                // cases.
                Boolean patternGroupStillExists = ProjectDefinition.Project.PatternGroups.ContainsKey( pattern.Group );

                newPatterns.Add(
                    pattern.With(
                               extendedPatternProperties: extendedProperties,
                               patternFillColorStyle: patternGroupStillExists ? PatternFillColorStyle.Group : PatternFillColorStyle.None,
                               quotaFillColorStyle: patternGroupStillExists ? PatternFillColorStyle.Group : PatternFillColorStyle.None,
                               copyFillColorStyle: patternGroupStillExists ? CopyFillColorStyle.None : CopyFillColorStyle.None
                           ) );
            }

            // Built from the new patterns, so its Details show the grade properties as they are
            // after removal.
            RemoveGradeReport report = new RemoveGradeReport( newPatterns );

            ChangesCompleted += RestoreEditorNoneStateAfterCommittedChangesCompleted;
            NestEditor.ChangesCompleted += RestoreNestEditorNoneStateAfterCommittedChangesCompleted;
            ReplacePatterns( originalPatterns, newPatterns.AsReadOnly( ), report, Quaneren.Presentation.Core.Rendering.GeometryResourceGeneration.New );
        }
    }
}
