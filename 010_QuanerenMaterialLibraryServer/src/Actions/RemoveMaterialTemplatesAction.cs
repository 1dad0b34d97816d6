/*
 * Turns a newline-separated string of material IDs into a trimmed read-only list for removal, and
 * passes AllowRemoving to the base action.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Quaneren.Core.Nesting.MaterialLibrary;
using Quaneren.MaterialLibrary.Server.Data;
// ReSharper disable PossibleUnintendedReferenceComparison

namespace Quaneren.MaterialLibrary.Server.Actions
{
    public class RemoveMaterialTemplatesAction : MaterialLibraryAction
    {
        #region Constructor

        public RemoveMaterialTemplatesAction(MaterialLibraryClientApi clientApi, string materialIds)
            : base(clientApi, SecurityRights.AllowRemoving)
        {
            // For example, "a\r\n b\n" splits into "a\r", " b" and "", which trim to "a", "b" and
            // "". An empty input gives one empty entry.
            MaterialIds = new ReadOnlyCollection<string>(materialIds.Split('\n').Select(l => l.Trim()).ToList());
        }

        #endregion

        #region Properties
        public ReadOnlyCollection<string> MaterialIds { get; }
        #endregion
    }
}
