/*
 * Replaces one pattern with another in a PatternCollection. A null old pattern means an add, a
 * null new pattern means a removal, and otherwise the two are swapped. Undo and Redo run the same
 * body, which acts and then exchanges the two references, so successive calls alternate direction.
 * The static helper wraps an edit task in a GroupTask together with tasks that delete, or
 * re-point, table copies owned by the old pattern.
 */
using System;
using System.Collections.Generic;
using Quaneren.Core;

namespace Quaneren.UI
{
	internal abstract class PatternReplaceTask : Task
	{
		private PatternCollection _owner;
		private Pattern _old, _new;
		/// <summary>
		/// Holds the index returned by RemovePattern so a later add can reinsert the pattern at the
		/// same position. It is -1 until a removal has happened.
		/// </summary>
		private int _removedIndex = -1;

		protected PatternReplaceTask(PatternCollection owner, Pattern oldPattern, Pattern newPattern)
		{
			if (owner == null) throw new ArgumentNullException("owner");
			// At least one pattern must exist, or Undo would have nothing to apply.
			if (oldPattern == null && newPattern == null) throw new ArgumentException("oldPattern and newPattern cannot both be null.");
			_old = oldPattern;
			_new = newPattern;
			_owner = owner;
		}

		public override void Undo()
		{
			if (_old == null)
			{
				_owner.AddPattern(_removedIndex, _new);
			}
			else if (_new == null)
			{
				_removedIndex = _owner.RemovePattern(_old);
			}
			else
			{
				_owner.SwapPatterns(_old, _new);
			}

			// Exchanging the references makes the next call reverse this one, which is why Redo
			// simply calls Undo.
			Pattern temp = _old;
			_old = _new;
			_new = temp;
		}

		public override void Redo()
		{
			Undo();
		}

		public static Task BuildTaskWithCopyUpdate(Task tEdit, string title, PatternCollection owner, Pattern oldPattern, Pattern newPattern, MaterialCollection materials)
		{
			// With no old pattern, no copy can refer to it, so the edit task is returned alone.
			if (oldPattern == null)
				return tEdit;

			GroupTask grp = new GroupTask(title);
			if (newPattern == null)
			{
				foreach (var mat in materials)
				{
					foreach (var tab in mat.Tables)
					{
						// Delete copies that use this pattern.

						List<Copy> copies = new List<Copy>(tab.Copies);
						foreach (var copy in copies)
						{
							// Only copies owned by the old pattern get a task. Each delegate
							// invalidates the table's copies after changing them.
							if (copy.Owner != oldPattern)
								continue;

							grp.AddTask(new AnonymousTask(
									"Delete Copy",
									delegate() { tab.Copies.Add(copy); tab.Copies.InvalidateCopies(); },
									delegate() { tab.Copies.Remove(copy); tab.Copies.InvalidateCopies(); }
									));
						}
					}
				}
			}
			else
			{
				foreach (var mat in materials)
				{
					foreach (var tab in mat.Tables)
					{
						// Changes copies using this pattern to the new pattern, but doesn't
						// do re-synchronization on them.

						List<Copy> copies = new List<Copy>(tab.Copies);
						foreach (var copy in copies)
						{
							if (copy.Owner != oldPattern)
								continue;

							grp.AddTask(new AnonymousTask(
									"Copy Update",
									delegate() { copy.Owner = oldPattern; tab.Copies.InvalidateCopies(); },
									delegate() { copy.Owner = newPattern; tab.Copies.InvalidateCopies(); }
									));
						}
					}
				}
			}

			// If no copy matched, the plain edit is returned rather than an empty group.
			if (grp.TaskCount == 0)
				return tEdit;

			// The edit task is added last, after all copy tasks.
			grp.AddTask(tEdit);
			return grp;
		}
	}
}
