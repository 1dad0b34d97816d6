/*
 * Groups fixed string literals as public const fields in one sealed class, so that other
 * conversion code can refer to these keys and values by name instead of repeating them.
 */
using System;
using Quaneren.Core;
using Quaneren.Core.Geometry;

namespace Quaneren.Conversion.Psxml
{
  public sealed class PsxmlStrings
  {
    public const string Flaw = "flaw";
    public const string MaterialPattern = "matpat";
    public const string Name = "name";
    public const string PatternAlternate = "alternate_stripe_values";
    public const string PatternHorizontal = "horz";
    public const string PatternPlaid = "plaid";
    public const string PatternVertical = "vert";
    public const string PS9Values = "ps9values";
    public const string Type = "type";
  }
}
