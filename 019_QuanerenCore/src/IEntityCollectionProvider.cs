namespace Quaneren.Core
{
  using System;
  using Quaneren.Core.Entities;

  /// <summary>Object capable of providing a collection of entities for a context.</summary>
  public interface IEntityCollectionProvider
  {
    /// <summary>Gets the EntityCollection.</summary>
    EntityCollection Entities { get; }
  }
}
