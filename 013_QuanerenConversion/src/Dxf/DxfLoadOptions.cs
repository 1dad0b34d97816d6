/*
 * Holds the options for loading DXF files: units, text conversion, nesting, perimeter, block,
 * cut-line and AAMA line handling, the options-dialog flag and a default point size. Each option
 * has a public default and a matching AtomicElement that ties a field name, that default and a
 * version-1 reader and builder together for use by serialization code. Instances start from the
 * defaults, can be built from explicit values, or can be copied from another instance. Property
 * setters pass changes through the base class Set helper, and two setters add rules: forcing cut
 * lines left to right turns on the box perimeter, and the point size has a minimum.
 */
namespace Quaneren.Conversion.Dxf
{
  using System;
  using System.Collections.Generic;
  using System.Collections.ObjectModel;
  using System.Linq;
  using System.Reflection;
  using Quaneren.Core;
  using Quaneren.Core.Serialization;
  using Quaneren.Presentation.Core.Data;
  using V0001 = Quaneren.Conversion.Dxf.DxfLoadOptionsXml.Constants.V0001;

  [Obfuscation(Exclude=true)]
  public sealed class DxfLoadOptions : SettingsBase
  {
    #region Defaults

    /// <summary>
    /// Units fall back to inches when nothing else is given; this same value seeds both _units and
    /// the element below.
    /// </summary>
    public static readonly LengthUnits UnitsDefault = LengthUnits.Inches;

    /// <summary>
    /// Serialization descriptor for Units: the name matches the backing field, the default is
    /// UnitsDefault, and version 1 reads the stored value as an enum and builds it unchanged. The
    /// other elements in this region follow the same pattern, each with the reader that matches its
    /// type.
    /// </summary>
    public static readonly AtomicElement<LengthUnits> UnitsElement =
      new AtomicElement<LengthUnits>(
        "_units",
        UnitsDefault,
        new AtomicVersion<LengthUnits>(
          1,
          V0001.Units,
          AtomicReader.ReadAsEnum,
          AtomicBuilder.BuildAsIs));

    public static readonly ConvertTextElementOption ConvertTextElementOptionDefault = ConvertTextElementOption.BarcodeWithText;

    public static readonly AtomicElement<ConvertTextElementOption> ConvertTextElementsOptionElement =
      new AtomicElement<ConvertTextElementOption>(
        "_convertTextElementOption",
        ConvertTextElementOptionDefault,
        new AtomicVersion<ConvertTextElementOption>(
          1,
          V0001.ConvertTextElementOption,
          AtomicReader.ReadAsEnum,
          AtomicBuilder.BuildAsIs));

    /// <summary>
    /// Every bool option in this region defaults to false except ShowImportOptionsDialog, which
    /// defaults to true.
    /// </summary>
    public static readonly bool IsCreatingNestWithCopiesDefault = false;

    public static readonly AtomicElement<bool> IsCreatingNestWithCopiesElement =
      new AtomicElement<bool>(
        "_isCreatingNestWithCopies",
        IsCreatingNestWithCopiesDefault,
        new AtomicVersion<bool>(
          1,
          V0001.IsCreatingNestWithCopies,
          AtomicReader.ReadAsBoolean,
          AtomicBuilder.BuildAsIs));

    public static readonly bool IsBoxPerimeterDefault = false;

    public static readonly AtomicElement<bool> IsBoxPerimeterElement =
      new AtomicElement<bool>(
        "_isBoxPerimeter",
        IsBoxPerimeterDefault,
        new AtomicVersion<bool>(
          1,
          V0001.IsBoxPerimeter,
          AtomicReader.ReadAsBoolean,
          AtomicBuilder.BuildAsIs));

    public static readonly bool IsBlocksAsPatternsDefault = false;

    public static readonly AtomicElement<bool> IsBlocksAsPatternsElement =
      new AtomicElement<bool>(
        "_isBlocksAsPatterns",
        IsBlocksAsPatternsDefault,
        new AtomicVersion<bool>(
          1,
          V0001.IsBlocksAsPatterns,
          AtomicReader.ReadAsBoolean,
          AtomicBuilder.BuildAsIs));

    public static readonly bool IsForcingCutLinesLeftToRightDefault = false;

    public static readonly AtomicElement<bool> IsForcingCutLinesLeftToRightElement =
      new AtomicElement<bool>(
        "_isForcingCutLinesLeftToRight",
        IsForcingCutLinesLeftToRightDefault,
        new AtomicVersion<bool>(
          1,
          V0001.IsForcingCutLinesLeftToRight,
          AtomicReader.ReadAsBoolean,
          AtomicBuilder.BuildAsIs));

    /// <summary>
    /// Sew lines and internal lines both default to Mark.
    /// </summary>
    public static readonly AamaToolOption SewLinesDefault = AamaToolOption.Mark;

    public static readonly AtomicElement<AamaToolOption> SewLinesElement =
      new AtomicElement<AamaToolOption>(
        "_sewLines",
        SewLinesDefault,
        new AtomicVersion<AamaToolOption>(
          1,
          V0001.SewLines,
          AtomicReader.ReadAsEnum,
          AtomicBuilder.BuildAsIs));

    public static readonly AamaToolOption InternalLinesDefault = AamaToolOption.Mark;

    public static readonly AtomicElement<AamaToolOption> InternalLinesElement =
      new AtomicElement<AamaToolOption>(
        "_internalLines",
        InternalLinesDefault,
        new AtomicVersion<AamaToolOption>(
          1,
          V0001.InternalLines,
          AtomicReader.ReadAsEnum,
          AtomicBuilder.BuildAsIs));

    public static readonly bool ShowImportOptionsDialogDefault = true;

    public static readonly AtomicElement<bool> ShowImportOptionsDialogElement =
      new AtomicElement<bool>(
        "_showImportOptionsDialog",
        ShowImportOptionsDialogDefault,
        new AtomicVersion<bool>(
          1,
          V0001.ShowImportOptionsDialog,
          AtomicReader.ReadAsBoolean,
          AtomicBuilder.BuildAsIs));

    public static readonly bool ImportDxfAsAamaDefault = false;
    
    public static readonly AtomicElement<bool> ImportDxfAsAamaElement =
      new AtomicElement<bool>(
        "_importDxfAsAama",
        ImportDxfAsAamaDefault,
        new AtomicVersion<bool>(
          1,
          V0001.ImportDxfAsAama,
          AtomicReader.ReadAsBoolean,
          AtomicBuilder.BuildAsIs));

    /// <summary>
    /// Starts at 0.25, which is above the minimum of 0.0195 that the DefaultPointSize setter
    /// enforces.
    /// </summary>
    public static readonly double DefaultPointSizeDefault = 0.25;
    
    public static readonly AtomicElement<double> DefaultPointSizeElement =
      new AtomicElement<double>(
        "_defaultPointSize",
        DefaultPointSizeDefault,
        new AtomicVersion<double>(
          1,
          V0001.DefaultPointSize,
          AtomicReader.ReadAsDouble,
          AtomicBuilder.BuildAsIs));
    
    #endregion

    /// <summary>
    /// Each backing field starts at its public default, so the parameterless constructor yields an
    /// instance with every option at its default.
    /// </summary>
    private LengthUnits _units = UnitsDefault;
    private ConvertTextElementOption _convertTextElementOption = ConvertTextElementOptionDefault;
    private bool _isCreatingNestWithCopies = IsCreatingNestWithCopiesDefault;
    private bool _isBoxPerimeter = IsBoxPerimeterDefault;
    private bool _isBlocksAsPatterns = IsBlocksAsPatternsDefault;
    private bool _isForcingCutLinesLeftToRight = IsForcingCutLinesLeftToRightDefault;
    private AamaToolOption _sewLines = SewLinesDefault;
    private AamaToolOption _internalLines = InternalLinesDefault;
    private bool _showImportOptionsDialog = ShowImportOptionsDialogDefault;
    private bool _importDxfAsAama = ImportDxfAsAamaDefault;
    private double _defaultPointSize = DefaultPointSizeDefault;

    /// <summary>
    /// Leaves SettingsSource unassigned, and leaves CustomLayerToolReferences and LoadedFiles null,
    /// so callers that read those collections from such an instance must check for null.
    /// </summary>
    public DxfLoadOptions()
    {
#region pre-condition
#endregion
    }

    /// <summary>
    /// Sets every option from arguments in one step. Fields are written directly, so neither the
    /// DefaultPointSize minimum nor the rule that left-to-right cut lines turn on the box perimeter
    /// is applied here; for example, a point size of 0.01 is kept as 0.01.
    /// </summary>
    public DxfLoadOptions(
      IPresentationSettingsSource settingsSource,
      LengthUnits units,
      ConvertTextElementOption convertTextElementOption,
      bool isCreatingNestWithCopies,
      bool isBoxPerimeter,
      bool isBlocksAsPatterns,
      bool isForcingCutLinesLeftToRight,
      bool importDxfAsAama,
      AamaToolOption sewLines,
      AamaToolOption internalLines,
      IEnumerable<DxfLayerToolReference> customLayers,
      ReadOnlyCollection<DxfLoadedFile> loadedFiles, 
      bool showImportOptionsDialog,
      double defaultPointSize)
    {
#region pre-condition
#endregion
      SettingsSource = settingsSource;
      _units = units;
      _convertTextElementOption = convertTextElementOption;
      _isCreatingNestWithCopies = isCreatingNestWithCopies;
      _isBoxPerimeter = isBoxPerimeter;
      _isBlocksAsPatterns = isBlocksAsPatterns;
      _isForcingCutLinesLeftToRight = isForcingCutLinesLeftToRight;
      _importDxfAsAama = importDxfAsAama;
      _sewLines = sewLines;
      _internalLines = internalLines;
      _showImportOptionsDialog = showImportOptionsDialog;
      _defaultPointSize = defaultPointSize;
      // ToList copies the layer references, so later changes to the source sequence do not show in
      // this instance; a null customLayers makes ToList throw ArgumentNullException.
      CustomLayerToolReferences = customLayers.ToList().AsReadOnly();
      // The loaded-files collection is kept as the same instance the caller passed, not copied.
      LoadedFiles = loadedFiles;
    }

    /// <summary>
    /// Copies every option from another instance through its public getters and writes the fields
    /// directly, so no value passes through Set or through the setter rules.
    /// </summary>
    public DxfLoadOptions(DxfLoadOptions options)
    {
#region pre-condition
#endregion
      SettingsSource = options.SettingsSource;
      _units = options.Units;
      _convertTextElementOption = options.ConvertTextElementOption;
      _isCreatingNestWithCopies = options.IsCreatingNestWithCopies;
      _isBoxPerimeter = options.IsBoxPerimeter;
      _isBlocksAsPatterns = options.IsBlocksAsPatterns;
      _isForcingCutLinesLeftToRight = options.IsForcingCutLinesLeftToRight;
      _importDxfAsAama = options.ImportDxfAsAama;
      _sewLines = options.SewLines;
      _internalLines = options.InternalLines;
      _showImportOptionsDialog = options.ShowImportOptionsDialog;
      _defaultPointSize = options.DefaultPointSize;
      // Both collections are the same objects held by the source instance, not copies.
      CustomLayerToolReferences = options.CustomLayerToolReferences;
      LoadedFiles = options.LoadedFiles;
    }

    public LengthUnits Units
    {
      get
      {
        return _units;
      }

      set
      {
        // Each setter passes a lambda naming the property, the backing field by ref and the new
        // value to the base class Set helper, which does the assignment.
        Set(() => Units, ref _units, value);
      }
    }

    public ConvertTextElementOption ConvertTextElementOption
    {
      get
      {
        return _convertTextElementOption;
      }

      set
      {
        Set(() => ConvertTextElementOption, ref _convertTextElementOption, value);
      }
    }

    /// <summary>
    /// Always false; no field backs this property and it has no setter.
    /// </summary>
    public bool IsImporting
    {
      get
      {
        return false;
      }
    }

    public bool IsCreatingNestWithCopies
    {
      get
      {
        return _isCreatingNestWithCopies;
      }

      set
      {
        Set(() => IsCreatingNestWithCopies, ref _isCreatingNestWithCopies, value);
      }
    }

    public bool IsBoxPerimeter
    {
      get
      {
        return _isBoxPerimeter;
      }

      set
      {
        Set(() => IsBoxPerimeter, ref _isBoxPerimeter, value);
      }
    }

    public bool IsBlocksAsPatterns
    {
      get
      {
        return _isBlocksAsPatterns;
      }

      set
      {
        Set(() => IsBlocksAsPatterns, ref _isBlocksAsPatterns, value);
      }
    }

    public bool IsForcingCutLinesLeftToRight
    {
      get
      {
        return _isForcingCutLinesLeftToRight;
      }

      set
      {
        // The new value is stored first, and only then is the coupled rule below applied.
        Set(() => IsForcingCutLinesLeftToRight, ref _isForcingCutLinesLeftToRight, value);

        // Turning this on also forces IsBoxPerimeter on through its own setter; turning it off
        // leaves IsBoxPerimeter as it was, so setting false does not undo that earlier change.
        if (value)
        {
          IsBoxPerimeter = true;
        }
      }
    }

    public AamaToolOption SewLines
    {
      get
      {
        return _sewLines;
      }

      set
      {
        Set(() => SewLines, ref _sewLines, value);
      }
    }

    public AamaToolOption InternalLines
    {
      get
      {
        return _internalLines;
      }

      set
      {
        Set(() => InternalLines, ref _internalLines, value);
      }
    }

    public bool ShowImportOptionsDialog
    {
      get
      {
        return _showImportOptionsDialog;
      }

      set
      {
        Set(() => ShowImportOptionsDialog, ref _showImportOptionsDialog, value);
      }
    }

    public bool ImportDxfAsAama
    {
      get
      {
        return _importDxfAsAama;
      }

      set
      {
        Set(() => ImportDxfAsAama, ref _importDxfAsAama, value);
      }
    }

    public double DefaultPointSize
    {
      get
      {
        return _defaultPointSize;
      }

      set
      {
        // Values below 0.0195 are raised to 0.0195 before they are stored: setting 0.01 stores
        // 0.0195, while setting 0.25 stores 0.25. Zero and negative values are raised in the same
        // way.
        Set(() => DefaultPointSize, ref _defaultPointSize, Math.Max(value, 0.0195));
      }
    }
    
    /// <summary>
    /// Only the full and copy constructors set this; on a default-constructed instance it stays
    /// null.
    /// </summary>
    public ReadOnlyCollection<DxfLayerToolReference> CustomLayerToolReferences
    {
      get;
      private set;
    }

    /// <summary>
    /// Set only by the constructors; the copy constructor shares the source instance's collection.
    /// </summary>
    public ReadOnlyCollection<DxfLoadedFile> LoadedFiles
    {
      get;
      private set;
    }
  }
}
