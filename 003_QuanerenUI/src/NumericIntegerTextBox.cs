/*
 * Restricts a numeric text box to whole numbers: only int text parses, the format shows no
 * decimals, and IntegerValue truncates the stored double.
 */
namespace Quaneren.UI
{
  class NumericIntegerTextBox : NumericTextBox
  {
    public NumericIntegerTextBox()
    {
      FormatString = "0";
    }

    protected override bool ParseCore (string str, out double value)
    {
      int iValue;

      if (int.TryParse(str, out iValue))
      {
        value = iValue;
        return true;
      }
      value = 0;
      return false;
    }

    public int IntegerValue
    {
      get { return (int)Value; }
      set { Value = value; }
    }
  }
}
