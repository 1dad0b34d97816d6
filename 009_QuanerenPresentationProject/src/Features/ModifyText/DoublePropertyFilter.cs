/*
 * Filters items by a double property read through an expression. Exact matches are allowed a
 * tolerance, while greater-than and less-than tests are strict.
 */
using System;
using System.Linq.Expressions;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Data;

namespace Quaneren.Presentation.Project.Features.ModifyText
{
  public sealed class DoublePropertyFilter : MultiItemFilter<ModifyTextEntitiesPropertiesContext, double>
  {
    private readonly double _tolerance;

    public DoublePropertyFilter(Expression<Func<ModifyTextEntitiesPropertiesContext, double>> propertyExpression, IPresentationSettingsSource settingsSource, double tolerance, double defaultValue)
      : base(propertyExpression, settingsSource)
    {
      _tolerance = tolerance;
      // Seeds the inherited filter value with the caller's default.
      _value = defaultValue;
    }

    protected override bool IsExact(double value, double filterValue)
    {
      // The tolerance band is inclusive. With a tolerance of 0.01 and a filter value of 2.0, a
      // value of 2.005 counts as exact.
      return Math.Abs(value - filterValue) <= _tolerance;
    }

    protected override bool IsGreaterThan(double value, double filterValue)
    {
      return value > filterValue;
    }

    protected override bool IsLessThan(double value, double filterValue)
    {
      return value < filterValue;
    }
  }
}
