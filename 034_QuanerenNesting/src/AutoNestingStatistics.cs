/*
 * Holds bindable counts from a nesting run: copies to nest, nests created, copies left unplaced
 * and efficiency. Each setter raises a change notification through Set.
 */
namespace Quaneren.Nesting
{
  using Quaneren.Core;

  //
  // AutoNestingStatistics class:
  //

  public class AutoNestingStatistics : ObservableObject
  {
    //
    // Member Fields:
    //

    int _copiesToNest;
    int _nestsCreated;
    int _copiesUnnested;
    double _efficiency;

    //
    // Properties:
    //

    public int CopiesToNest
    {
      get => _copiesToNest;
      set => Set(() => CopiesToNest, ref _copiesToNest, value);
    }

    public int NestsCreated
    {
      get => _nestsCreated;
      set => Set(() => NestsCreated, ref _nestsCreated, value);
    }

    public int CopiesUnnested
    {
      get => _copiesUnnested;
      set => Set(() => CopiesUnnested, ref _copiesUnnested, value);
    }

    public double Efficiency
    {
      get => _efficiency;
      set => Set(() => Efficiency, ref _efficiency, value);
    }

    //
    // Methods:
    //

    public void Clear(bool clearPatternCount = false)
    {
      // Writing the backing fields directly resets all four values without raising any
      // property-change notification.
      _copiesToNest = 0;
      _nestsCreated = 0;
      _copiesUnnested = 0;
      _efficiency = 0;
    }

  }// AutoNestingStatistics class
}
