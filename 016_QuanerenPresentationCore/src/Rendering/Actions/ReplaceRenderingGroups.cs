/*
 * Holds an old and a new set of rendering group objects as an action, each copied into a read-only
 * list when it is built.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System;

namespace Quaneren.Presentation.Core.Rendering.Actions
{
    public class ReplaceRenderingGroups : PrecedingAction
    {
        #region Constructors
        public ReplaceRenderingGroups(IEnumerable<object> oldGroups, IEnumerable<object> newGroups)
        {
            ReadOnlyCollection<object> oldClone = oldGroups?.ToList().AsReadOnly();
            // The old set is checked first, so if both are null the exception names oldGroups and
            // newGroups is never copied.
            OldGroups = oldClone ?? throw new ArgumentNullException(nameof(oldGroups));

            ReadOnlyCollection<object> newClone = newGroups?.ToList().AsReadOnly();
            NewGroups = newClone ?? throw new ArgumentNullException(nameof(newGroups));
        }
        #endregion

        #region Properties
        public ReadOnlyCollection<object> OldGroups { get; }
        public ReadOnlyCollection<object> NewGroups { get; }
        #endregion
    }
}
