namespace Quaneren.Core
{
  /// <summary>Call made on an object for a given named variable item.</summary>
  internal delegate T NamedVarItemCall<T>(object obj, NamedVarItem ni);
}
