/*
 * Bundles the inputs for building entity visuals into one object whose values are fixed at
 * construction. The entity list and the selection map are copied, so later changes to the
 * pattern's entities or to the caller's dictionary do not show here. The other objects are held by
 * reference.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Cycles;
using Quaneren.Core.Plotting;
using Quaneren.Presentation.Core.Data;

namespace Quaneren.Presentation.Core.Editors
{
    public class EntityVisualDataSource
    {
        public EntityVisualDataSource(Pattern pattern, ToolCollection toolCollection, ToolMap toolMap, Layer referenceLayer, EntityGroupResult entityGroupResult, Dictionary<Guid, bool> entitySelectionStates, IPresentationSettingsSource settingsSource, CancellationToken cancellationToken)
        {
            Pattern = pattern ?? throw new ArgumentNullException(nameof(pattern));
            Entities = pattern.Entities.ToList().AsReadOnly();
            ToolCollection = toolCollection ?? throw new ArgumentNullException(nameof(toolCollection));
            ToolMap = toolMap ?? throw new ArgumentNullException(nameof(toolMap));
            ReferenceLayer = referenceLayer ?? throw new ArgumentNullException(nameof(referenceLayer));
            EntityGroupResult = entityGroupResult ?? throw new ArgumentNullException(nameof(entityGroupResult));
            // The dictionary is null-checked before the copy is made, and the copy can still be
            // changed through the property.
            EntitySelectionStates = new Dictionary<Guid, bool>(entitySelectionStates ?? throw new ArgumentNullException(nameof(entitySelectionStates)));
            // The settings source is the only reference argument left unchecked, so it may be
            // null.
            SettingsSource = settingsSource;
            CancellationToken = cancellationToken;
        }

        public Pattern Pattern { get; }
        public ReadOnlyCollection<Entity> Entities { get; }
        public ToolCollection ToolCollection { get; }
        public ToolMap ToolMap { get; }
        public Layer ReferenceLayer { get; }
        public EntityGroupResult EntityGroupResult { get; }
        public Dictionary<Guid, bool> EntitySelectionStates { get; }
        public IPresentationSettingsSource SettingsSource { get; }
        public CancellationToken CancellationToken { get; }
    }
}
