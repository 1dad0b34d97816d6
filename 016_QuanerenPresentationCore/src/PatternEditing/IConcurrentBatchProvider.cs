/*
 * Exposes what is currently locked: the visuals as a read-only collection and the entities as a
 * plain sequence.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.VisualModel;

namespace Quaneren.Presentation.Core.PatternEditing {
	public interface IConcurrentBatchProvider {
		ReadOnlyCollection<EntityVisual> LockedVisuals { get; }
		IEnumerable<Entity> LockedEntities { get; }
	}
}
