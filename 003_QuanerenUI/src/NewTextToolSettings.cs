/*
 * Holds the default text and height that a text-creation tool starts from. Either value raises the
 * base change notification only when it actually changes, and Clone duplicates the settings
 * through the copy constructor.
 */
using System;
using System.ComponentModel;

namespace Quaneren.UI
{
	public class NewTextToolSettings : NewEntityToolSettings
	{
    private string _text  = "ABC";
    private double _height = 1;

		public NewTextToolSettings()
		{
    }

    /// <summary>
    /// Copies both fields after the base copies its own state; Clone relies on this to duplicate
    /// the settings.
    /// </summary>
    public NewTextToolSettings(NewTextToolSettings value): base(value)
    {
      _text = value._text;
      _height = value._height;
    }

    public override ToolSettings Clone()
    {
			return new NewTextToolSettings(this);
    }

		[Description("The default text for the label.")]
		[Category("Default Attributes")]
		[DefaultValue("ABC")]
    public string Text
    {
      get
      {
        return _text;
      }
      set
      {
        if (_text != value)
        {
          _text = value;
          OnChanged(EventArgs.Empty);
        }
      }
    }

    [Category("Default Attributes")]
    [DefaultValue(1.0)]
    [Description("The default height for text.")]
    public double Height
    {
      get
      {
        return _height;
      }
      set
      {
        if (_height != value)
        {
          _height = value;
          OnChanged(EventArgs.Empty);
        }
      }
    }
  }
}
