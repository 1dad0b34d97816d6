/*
 * Names the new Location for the library; the parameterless base constructor is used, so no client
 * or rights are passed.
 */
using Quaneren.Core.Nesting.MaterialLibrary;
// ReSharper disable PossibleUnintendedReferenceComparison

namespace Quaneren.MaterialLibrary.Server.Actions
{
  public class MoveLibraryAction : MaterialLibraryAction
  {
    public MoveLibraryAction(string location)
    {
      Location = location;
    }

    public string Location { get; }
  }
}
