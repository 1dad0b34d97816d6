/*
 * Requests texture strips for a set of material IDs at a quality level, and holds the callback
 * that receives a read-only dictionary of byte arrays keyed by string.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Quaneren.Core.Nesting.MaterialLibrary;
using Quaneren.MaterialLibrary.Server.Data;

namespace Quaneren.MaterialLibrary.Server.Actions
{
    public class GetTextureStripAction : MaterialLibraryAction
    {
        #region Constructor

        public GetTextureStripAction(IEnumerable<string> materialIds, int qualityLevel, Action<ReadOnlyDictionary<string, byte[]>> action)
        {
            // The IDs are copied once at construction, so later edits to the source sequence do
            // not change MaterialIds.
            MaterialIds = materialIds.ToList().AsReadOnly();
            // A null callback throws ArgumentNullException, while QualityLevel is stored without a
            // range check.
            Action = action ?? throw new ArgumentNullException(nameof(action));
            QualityLevel = qualityLevel;
        }

        #endregion

        #region Properties

        public ReadOnlyCollection<string> MaterialIds { get; }

        public Action<ReadOnlyDictionary<string, byte[]>> Action { get; }
        
        public int QualityLevel { get; }

        #endregion
    }
}
