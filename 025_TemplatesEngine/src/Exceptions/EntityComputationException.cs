/*
 * Exception for a failed computation on an entity; it keeps only the entity's persistent id, read
 * at construction, and appends it to the message in ToString.
 */
using System;
using Quaneren.Core.Entities;

namespace Templates.Engine.Exceptions {
  public class EntityComputationException : Exception {
    public EntityComputationException(string message, Entity currentEntity) : base(message) {
      EntityId = currentEntity.PersistentId;
    }

    public Guid EntityId { get; }

    public override string ToString() {
      return string.Format("{0}\nEntity: {1}", Message, EntityId);
    }
  }
}
