/*
 * Edits a length that is stored in inches but shown in either the application's current units or
 * the box's own chosen units. Every text change reparses the text, converts it to inches and
 * recolors it to mark it valid, out of range or unparseable. ValueChanged fires only when a new
 * in-range value appears. Setting Value, the format or the units rewrites the text, and the new
 * text goes through the same parse. The three colors are shared by all instances through a static
 * event.
 */
using Quaneren.Mathematics;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Quaneren.UI
{
  class NumericTextBox : TextBox
  {
    /// <summary>
    /// Shared by every instance; each setter below raises the static ColorChanged so that each
    /// subscribed box reparses and recolors.
    /// </summary>
    private static Color _colorValid = Color.Black;
    private static Color _colorOutOfRange = Color.Goldenrod;
    private static Color _colorInvalidNumber = Color.Red;

    private Label _lblUnits = null;
    /// <summary>
    /// When true, the display follows Units.Current, and _lengthUnits is only consulted once this
    /// is turned off.
    /// </summary>
    private bool _bUseCurrentUnits = true;
    private LengthUnits _lengthUnits;
    /// <summary>
    /// The defaults span all doubles, so any parsed number counts as in range until Min or Max is
    /// narrowed.
    /// </summary>
    private double _dMin = Double.MinValue;
    private double _dMax = Double.MaxValue;
    /// <summary>
    /// Held in inches, whatever units the text is shown in.
    /// </summary>
    private double _value = 0;
    private string _strFormat = "g";

    public NumericTextBox()
    {
      ColorChanged += new EventHandler(NumericTextBox_ColorChanged);
      // The text is still empty here, so the parse fails: a new box starts in the invalid color
      // with _value set to DefaultValue.
      UpdateText();
      _lengthUnits = Units.Current.LengthUnits;
      // The units subscription captures only a weak reference, so the global units object does not
      // keep a discarded box alive; once the box is collected, the handler does nothing.
      WeakReference weakThis = new WeakReference(this);
      Units.Current.LengthUnitsChanged += delegate(object sender, EventArgs e)
      {
        if (weakThis.IsAlive)
          (weakThis.Target as NumericTextBox).Current_LengthUnitsChanged(sender, e);
      };
    }

    protected override void Dispose (bool disposing)
    {
      // Delegate equality compares target and method, so this new delegate matches and removes the
      // one added in the constructor.
      if (disposing)
        ColorChanged -= new EventHandler(NumericTextBox_ColorChanged);
      base.Dispose(disposing);
    }

    private void Current_LengthUnitsChanged (object sender, EventArgs e)
    {
      if (UseCurrentUnits)
        OnUnitsChanged(e);
    }

    private void NumericTextBox_ColorChanged (object sender, EventArgs e)
    {
      // When the event is raised off the control's thread, the call is re-run on that thread
      // through Invoke.
      if (InvokeRequired)
        Invoke(new EventHandler(NumericTextBox_ColorChanged), new object[] { sender, e });
      else
        UpdateText();
    }

    public Label UnitsLabel
    {
      get { return _lblUnits; }
      set
      {
        _lblUnits = value;
        if (_lblUnits != null)
          _lblUnits.Text = ((object)Units).ToString();
      }
    }

    public bool UseCurrentUnits
    {
      get { return _bUseCurrentUnits; }
      set
      {
        if (_bUseCurrentUnits != value)
        {
          _bUseCurrentUnits = value;
          // Switching the mode changes what is shown only when the current units differ from the
          // stored ones, so only then is the text rewritten.
          if (Units.Current.LengthUnits != _lengthUnits)
            OnUnitsChanged(EventArgs.Empty);
        }
      }
    }

    public LengthUnits LengthUnits
    {
      get { return UseCurrentUnits ? Units.Current.LengthUnits : _lengthUnits; }
      set { _lengthUnits = value; }
    }

    public Units Units
    {
      get
      {
        if (UseCurrentUnits)
          return Units.Current;
        return Units.GetUnits(LengthUnits);
      }
    }

    public event EventHandler UnitsChanged;

    protected virtual void OnUnitsChanged (EventArgs e)
    {
      if (_lblUnits != null)
        _lblUnits.Text = ((object)Units).ToString();

      // Rewriting the text in the new units triggers OnTextChanged, which parses it back to
      // inches; formatting may round, so _value can shift slightly.
      Text = ValueInUnits.ToString(_strFormat);

      EventHandler a = UnitsChanged;
      if (a != null)
        a(this, e);
    }

    public void SetMinMax (double min, double max)
    {
      Min = min;
      Max = max;
      UpdateText();
    }

    public double Min
    {
      get { return _dMin; }
      set
      {
        _dMin = value;
        UpdateText();
      }
    }

    public double Max
    {
      get { return _dMax; }
      set
      {
        _dMax = value;
        UpdateText();
      }
    }

    public bool IsValueValidNumber
    {
      // These three answers are read back from ForeColor as set by UpdateText, so a ForeColor set
      // elsewhere changes them too.
      get { return ForeColor != InvalidNumberColor; }
    }

    public bool IsValueOutOfRange
    {
      get { return ForeColor == OutOfRangeColor; }
    }
    
    public bool IsValueValid
    {
      get { return ForeColor == ValidColor; }
    }
   
    public double Value 
    {
      get { return _value; }
      set
      {
        _value = value;
        Text = ValueInUnits.ToString(_strFormat);
        // The Text setter raises TextChanged only when the string differs, so UpdateText is called
        // again to reparse and recolor in every case.
        UpdateText();
      }
    }

    public event EventHandler ValueChanged;

    protected void OnValueChanged (EventArgs e)
    {
      EventHandler a = ValueChanged;
      if (a != null)
        a(this, e);
    }

    public void SetFormatByDecimalDigits (int digits)
    {
      System.Text.StringBuilder format = new System.Text.StringBuilder("0.");
      // For example, 3 gives "0.000", while 0, negatives or 30 and above leave "0." with no
      // decimal placeholders.
      if (digits < 30 && digits > 0)
        format.Append('0', digits);
      FormatString = format.ToString();
    }

    public string FormatString
    {
      get { return _strFormat; }
      set
      {
        _strFormat = value;
        // Reassigning Value reformats the text with the new format string.
        Value = _value;
      }
    }

    public double ValueInUnits
    {
      get { return Units.FromInches(_value); }
    }

    protected override void OnTextChanged (EventArgs e)
    {
      UpdateText();
      base.OnTextChanged(e);
    }

    protected virtual bool ParseCore (string str, out double value)
    {
      return double.TryParse(str, out value);
    }

    protected bool Parse (string str, out double value)
    {
      double dValue;

      if (ParseCore(str, out dValue))
      {
        // Typed numbers are in the displayed units, so they are converted to inches before being
        // stored.
        value = Units.ToInches(dValue);
        return true;
      }
      value = DefaultValue;
      return false;
    }

    private double DefaultValue
    {
      get
      {
        // Picks the in-range value nearest zero: Min 2, Max 5 gives 2; Min -5, Max -2 gives -2;
        // otherwise 0.
        if (0 < Min)
          return Min;
        if (0 > Max)
          return Max;
        return 0;
      }
    }

    private void UpdateText()
    {
      double oldValue = _value;

      // Parse writes _value even when the text is invalid or out of range, yet ValueChanged is raised
      // only for an in-range change.
      if (!Parse(Text, out _value))
        ForeColor = InvalidNumberColor;
      else if (_value < Min || _value > Max)
        ForeColor = OutOfRangeColor;
      else
      {
        ForeColor = ValidColor;

        // The comparison is against whatever the previous parse stored, so with the default range,
        // text going from "abc" (stored 0) to "0" raises nothing.
        if (oldValue != _value)
          OnValueChanged(EventArgs.Empty);
      }
    }

    public static event EventHandler ColorChanged;

    public static void OnColorChanged (EventArgs e)
    {
      EventHandler a = ColorChanged;
      // The sender is null because the event belongs to the class, not an instance.
      if (a != null)
        a(null, e);
    }

    public static Color ValidColor
    {
      get { return _colorValid; }
      set
      {
        _colorValid = value;
        OnColorChanged(EventArgs.Empty);
      }
    }

    public static Color OutOfRangeColor
    {
      get { return _colorOutOfRange; }
      set
      {
        _colorOutOfRange = value;
        OnColorChanged(EventArgs.Empty);
      }
    }

    public static Color InvalidNumberColor
    {
      get { return _colorInvalidNumber; }
      set
      {
        _colorInvalidNumber = value;
        OnColorChanged(EventArgs.Empty);
      }
    }

  }
}
