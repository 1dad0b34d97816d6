/*
 * Holds the barcode tool's persisted settings: the text, the print-with-text flag and the height.
 * Each of these is paired with an Update flag, which Tool.Cleanup checks before writing the tool's
 * current value back. The static AtomicElement descriptors pair each backing field name with its
 * default, its version 1 XML element name, a reader and a builder for serialization.
 */
using System;
using System.Reflection;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Serialization;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Creation.Texts.Barcode
{
  /// <summary>
  /// Represents an object containing the current settings for the barcode creation tool.
  /// </summary>
  [Obfuscation(Exclude = true)]
  public class ToolSettings : ToolSettingsBase
  {

    #region Overrides

    public override string Title => Quaneren.Presentation.Core.Properties.Resources.BarcodeLabel;

    public override Type ToolType => typeof (Tool);

    public override string Category => Quaneren.Presentation.Core.Properties.Resources.CreateGroupLabel;

    #endregion

    #region Static Fields

    public static readonly string TextDefault = "";
    /// <summary>
    /// Each descriptor names the private field it reads and writes, and its default. It registers
    /// one format version, 1, with the reader that parses the element and the builder that writes
    /// the value unchanged.
    /// </summary>
    public static readonly AtomicElement<string> TextElement = new AtomicElement<string>("_text", TextDefault, new AtomicVersion<string>(1, ToolSettingsXmlConstants.V0001.Text, AtomicReader.ReadAsString, AtomicBuilder.BuildAsIs));
    /// <summary>
    /// All three Update flags default to true, so by default the last used text, height and print
    /// choice are carried into the next tool session.
    /// </summary>
    public static readonly bool TextUpdateDefault = true;
    public static readonly AtomicElement<bool> TextUpdateElement = new AtomicElement<bool>("_textUpdate", TextUpdateDefault, new AtomicVersion<bool>(1, ToolSettingsXmlConstants.V0001.TextUpdate, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs));
    public static readonly bool PrintWithTextDefault = false;
    public static readonly AtomicElement<bool> PrintWithTextElement = new AtomicElement<bool>("_printWithText", PrintWithTextDefault, new AtomicVersion<bool>(1, ToolSettingsXmlConstants.V0001.PrintWithText, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs));
    public static readonly bool PrintWithTextUpdateDefault = true;
    public static readonly AtomicElement<bool> PrintWithTextUpdateElement = new AtomicElement<bool>("_printWithTextUpdate", PrintWithTextUpdateDefault, new AtomicVersion<bool>(1, ToolSettingsXmlConstants.V0001.PrintWithTextUpdate, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs));
    /// <summary>
    /// Matches the initial height of the tool, so a missing settings object and a fresh one give
    /// the same height.
    /// </summary>
    public static readonly double HeightDefault = 0.5;
    public static readonly AtomicElement<double> HeightElement = new AtomicElement<double>("_height", HeightDefault, new AtomicVersion<double>(1, ToolSettingsXmlConstants.V0001.Height, AtomicReader.ReadAsDouble, AtomicBuilder.BuildAsIs));
    public static readonly bool HeightUpdateDefault = true;
    public static readonly AtomicElement<bool> HeightUpdateElement = new AtomicElement<bool>("_heightUpdate", HeightUpdateDefault, new AtomicVersion<bool>(1, ToolSettingsXmlConstants.V0001.HeightUpdate, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs));

    #endregion

    #region Public Properties

    public string Text
    {
      get => _text;
      set => Set(() => Text, ref _text, value);
    }

    public bool TextUpdate
    {
      get => _textUpdate;
      set => Set(() => TextUpdate, ref _textUpdate, value);
    }

    public bool PrintWithText
    {
      get => _printWithText;
      set => Set(() => PrintWithText, ref _printWithText, value);
    }

    public bool PrintWithTextUpdate
    {
      get => _printWithTextUpdate;
      set => Set(() => PrintWithTextUpdate, ref _printWithTextUpdate, value);
    }

    public double Height
    {
      get => _height;
      set
      {
        var val = value;
        // Clamped to the smallest plottable height, so a stored height is always within range when written
        // through this setter.
        val = Math.Max(val, Quaneren.Core.Vals.MinPlottingTextHeight);
        Set(() => Height, ref _height, val);
      }
    }

    public bool HeightUpdate
    {
      get => _heightUpdate;
      set => Set(() => HeightUpdate, ref _heightUpdate, value);
    }

    #endregion

    #region Private Fields

    /// <summary>
    /// Every field starts from its static default, so a newly made object matches what the
    /// descriptors would produce when nothing is stored.
    /// </summary>
    private string _text = TextDefault;
    private bool _textUpdate = TextUpdateDefault;
    private bool _printWithText = PrintWithTextDefault;
    private bool _printWithTextUpdate = PrintWithTextUpdateDefault;
    private double _height = HeightDefault;
    private bool _heightUpdate = HeightUpdateDefault;

    #endregion
  }
}
