/*
 * Applies a constraint change to a set of patterns and finds a constraint value that the patterns
 * share. ConstrainPatterns puts both editors into CommittingChanges and builds the new patterns
 * from the old ones. It then hands both lists to ReplacePatterns. GetCommonConstraint compares
 * every pattern's constraints with the first one's.
 */
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.UndoRedo;

using System;
using System.Collections.Generic;
using System.Linq;

namespace Quaneren.Presentation.Project.Features
{
	public class ConstrainHelper : Feature
	{
		public ConstrainHelper(IEditor editor) : base(editor)
		{
		}

		/// <summary>
		/// The predicate maps each pattern's constraint container to a new one; each new pattern is
		/// a copy made by With, so the old and new lists stay paired by position.
		/// </summary>
		public void ConstrainPatterns(IEnumerable<Quaneren.Core.Pattern> patterns, Func<PatternConstraintContainer, PatternConstraintContainer> predicate, OperationReport report)
		{
			this.CurrentState = new CommittingChanges();
			this.NestEditor.CurrentState = new CommittingChanges();

			var oldPatterns = patterns.ToReadOnly();
			var newPatterns = oldPatterns
				.Select(p => p.With(constraints: predicate(p.Constraints)))
				.ToReadOnly();

			// Both handlers are attached before ReplacePatterns runs, so they are registered for
			// any ChangesCompleted event that the replacement raises.
			this.ChangesCompleted += this.RestoreEditorNoneStateAfterCommittedChangesCompleted;
			this.NestEditor.ChangesCompleted += this.RestoreNestEditorNoneStateAfterCommittedChangesCompleted;
			this.ReplacePatterns(oldPatterns, newPatterns, report, Core.Rendering.GeometryResourceGeneration.New);
		}

		public bool GetCommonConstraint<T>(IEnumerable<Quaneren.Core.Pattern> patterns, Func<PatternConstraintContainer, PatternConstraintContainer, bool> predicate, Func<PatternConstraintContainer, T> resultFunc, out T result)
		{
			result = default;
			var cs = patterns.Select(p=>p.Constraints).ToArray();
			// With no patterns there is no common value, so the method returns false and result
			// stays at its default.
			if (cs.Length == 0)
			{
				return false;
			}

			var first = cs[0];
			// Each later container is compared with the first; for example, quota flags true,
			// true, false fail on the third, and the method returns false.
			if (!cs.Skip(1).All(c => predicate(c, first)))
			{
				return false;
			}

			result = resultFunc(first);
			return true;
		}
	}
}
