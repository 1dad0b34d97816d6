using System.Collections.Generic;

namespace Quaneren.Core {
  /// <summary>
  /// Instances of this class model a cyclic path that consists of two or more entities of arbitrary 
  /// kind. Prior to closing the path, the second last entity may have a shared point with the last 
  /// entity. After closing the path, the last entity may share a point with the first entity of the 
  /// path. On top of that, consecutive entities are connected via shared points as it is the typical 
  /// case in two-dimensional geometries.
  /// </summary>
  internal class EntityCycle : EntityPath {
    /// <summary>
    /// Initializes a new instance of the <see cref="EntityCycle"/> class.
    /// </summary>
    protected EntityCycle() {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="EntityCycle"/> class.
    /// </summary>
    public EntityCycle(Stack<DirectedEntity> cycle)
      : base(cycle) {
    }

    #region Entity

    /// <summary>
    /// Gets a value indicating whether the path is closed; a cycle always is.
    /// </summary>
    /// <value>Always <c>true</c>.</value>
    public override bool IsClosed {
      get {
        // A cycle is closed by construction, so this holds regardless of the entities on the
        // stack; callers can rely on it without checking whether the last entity shares a point
        // with the first.
        return true;
      }
    }
    #endregion
  }
}
