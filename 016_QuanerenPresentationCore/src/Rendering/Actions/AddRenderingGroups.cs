/*
 * Wraps a snapshot of rendering group objects as an action; only the count appears in its debug
 * text.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Quaneren.Presentation.Core.Rendering.Actions
{
    public class AddRenderingGroups : PrecedingAction
    {
        #region Constructors
        public AddRenderingGroups(IEnumerable<object> groups)
        {
            // A null sequence yields a null clone here, which the next line turns into
            // ArgumentNullException.
            ReadOnlyCollection<object> clone = groups?.ToList().AsReadOnly();
            Groups = clone ?? throw new ArgumentNullException(nameof(groups));
        }
        #endregion

        #region Properties
        public ReadOnlyCollection<object> Groups { get; }
        public override string DebugInformation => $"{Groups.Count}";
        #endregion
    }
}
