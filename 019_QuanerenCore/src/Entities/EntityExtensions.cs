/*
 * Applies method only when the entity is a T, and otherwise returns default(TR), such as null for
 * references or 0 for int.
 */
using System;

namespace Quaneren.Core.Entities
{
  public static class EntityExtensions
  {
    public static TR As<T, TR>(this Entity entity, Func<T, TR> method) where T : Entity
    {
      if (!(entity is T obj))
        return default (TR);
      return method(obj);
    }
  }
}
