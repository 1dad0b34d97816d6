/*
 * Builds an editable preview of a label template on a WPF canvas. LabelPrinting works on the
 * template's element list and offers the known label sizes, each with a caption in the user's
 * units. It draws a white label background, then each text or QR barcode element, placed by
 * scaling printer dot positions to canvas pixels. Drawing starts once the view hands over its
 * Canvas through InterfaceWithView. Picking another size replaces the elements with clones from
 * that size's stock template and redraws. LabelElementContext changes an element's text source and
 * refreshes its preview caption.
 */
using System;
using Quaneren.Core.Plotting.LabelPrinting;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Converters;
using Quaneren.Core;
using System.Collections.ObjectModel;
using Quaneren.Core.Plotting.Printing;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media;
using Quaneren.Presentation.Core.Controls;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Core.Imaging;

namespace Quaneren.PatternSmith.ProjectEditing.Plotting.Options
{
  public class LabelElementContext
  {
    private readonly LabelElement _element;

    private readonly TextBlock _textBlock;
    /// <summary>
    /// The text block is optional. When it is given, setting TextSource rewrites its caption so the
    /// preview stays in step; barcode elements pass none.
    /// </summary>
    public LabelElementContext(LabelElement element, TextBlock textBlock = null)
    {
      _element = element;
      _textBlock = textBlock;
    }

    public string Header => _element.Header;

    public ValueSource TextSource
    {
      get => _element.TextSource;
      set
      {
        _element.TextSource = value;
        if (_textBlock != null)
          _textBlock.Text = GetTextLabel(_element);
      }
    }

    /// <summary>
    /// With no text source, the caption is just the header. Otherwise the source's enum description
    /// follows the header after a colon.
    /// </summary>
    public static string GetTextLabel(LabelElement element)
    {
      return element.TextSource == ValueSource.None
        ? element.Header
        : $"{element.Header}: {EnumDescriptionConverter.GetEnumDescription(element.TextSource)}";
    }
  }

  public class LabelPrinting : ObservableObject, IViewObtainer
  {
    private readonly List<LabelElement> _elements;
    private Canvas _canvas;
    private LabelTemplateSizeContext _selectedLabelSize;
    public LabelPrinting(LabelTemplate template, Quaneren.Presentation.Core.Data.IPresentationSettingsSource settingsSource)
    {
      // The template's own list is kept by reference, so size changes clear and refill that same
      // list, and GetTemplate returns it.
      _elements = template.Elements;

      var templateSizes = LabelPrintingUtilities.AvailableSizes
        .Select(s => new LabelTemplateSizeContext(s, settingsSource))
        .ToList();

      // This is null when no available size matches the template's size.
      _selectedLabelSize = templateSizes.FirstOrDefault(s => s.Size == template.Size);
      AvailableSizes = templateSizes;
    }

    public ObservableCollection<LabelElementContext> Elements { get; } = new ObservableCollection<LabelElementContext>();

    public IEnumerable<LabelTemplateSizeContext> AvailableSizes { get; }

    public LabelTemplateSizeContext SelectedLabelSize
    {
      get => _selectedLabelSize;
      set
      {
        // Change notifications are raised first, then the stock template of the new size is looked
        // up. If none exists, the debugger breaks and the current elements stay unchanged.
        Set(() => SelectedLabelSize, ref _selectedLabelSize, value);
        RaisePropertyChanged(() => CanvasHeight);

        var template = LabelPrintingUtilities.AvailableTemplates.FirstOrDefault(t => t.Size == _selectedLabelSize.Size);
        if (template == null)
        {
          System.Diagnostics.Debugger.Break();
          return;
        }

        // Everything is cleared before cloning, so edits made under the old size are lost. _canvas
        // must already have been supplied by InterfaceWithView.
        Elements.Clear();
        _elements.Clear();
        _elements.AddRange(template.Elements.Select(e => e.Clone()));
        _canvas.Children.Clear();
        DrawElements();
      }
    }

    public double CanvasWidth => 500;

    /// <summary>
    /// The label's aspect ratio is kept at a fixed width of 500. For example, a 4x2 size gives a
    /// height of 500*2/4 = 250.
    /// </summary>
    public double CanvasHeight => CanvasWidth * _selectedLabelSize.Size.Height / _selectedLabelSize.Size.Width;
    
    public LabelTemplate GetTemplate()
    {
      return new LabelTemplate
      {
        Elements = _elements,
        Size = _selectedLabelSize.Size
      };
    }

    /// <summary>
    /// Only a Canvas instance is used; it is stored and drawn on at once, and any other instance is
    /// ignored.
    /// </summary>
    public void InterfaceWithView(string name, object instance)
    {
      switch (instance)
      {
        case Canvas canvas:
          _canvas = canvas;
          DrawElements();
          break;
      }
    }

    private void DrawElements()
    {
      _canvas.Children.Add(new Border
      {
        CornerRadius = CornerRadiusProvider.ControlCornerRadius,
        Background = Brushes.White,
        Width = CanvasWidth,
        Height = CanvasHeight
      });
      
      foreach (var element in _elements)
      {
        System.Windows.FrameworkElement view;
        switch (element)
        {
          case LabelText t:
            var textBlock = new TextBlock
            {
              Text = LabelElementContext.GetTextLabel(element),
              FontFamily = new FontFamily("Arial"),
              Foreground = Brushes.Black,
              FontSize = GetFontSize(t)
            };
            view = textBlock;
            Elements.Add(new LabelElementContext(element, textBlock));
            break;
          case LabelBarcode b:
            // The QR image is generated at the element width converted to canvas pixels, so it
            // matches the preview scale.
            var width = GetCanvasX(b.Width);
            view = new Image { Source = BarcodeImageUtility.GenerateQrCodeBitmapForLabelPrinting(b.Header, width).ToBitmapSource() };
            Elements.Add(new LabelElementContext(element));
            break;
          default:
            throw new ArgumentOutOfRangeException("Unsupported element type " + element.GetType().FullName);
        }

        _canvas.Children.Add(view);
        Canvas.SetLeft(view, GetCanvasX(element.Left));
        Canvas.SetTop(view, GetCanvasY(element.Top));
      }
    }

    /// <summary>
    /// Dot positions are divided by 203.2 per unit of label width. For a width of 4, dot 406.4
    /// gives 406.4/(4*203.2) = 0.5, which is 250 canvas pixels.
    /// </summary>
    private double GetCanvasX(int dotX)
    {
      var ratio = dotX / (_selectedLabelSize.Size.Width * 203.2);
      return CanvasWidth * ratio;
    }

    private double GetCanvasY(int dotY)
    {
      var ratio = dotY / (_selectedLabelSize.Size.Height * 203.2);
      return CanvasHeight * ratio;
    }

    /// <summary>
    /// Only the five known sizes are drawn; any other value throws.
    /// </summary>
    private static double GetFontSize(LabelText text)
    {
      switch(text.FontSize)
      {
        case LabelTextSize.FontSize10:
          return 10;
        case LabelTextSize.FontSize12:
          return 12;
        case LabelTextSize.FontSize14:
          return 14;
        case LabelTextSize.FontSize18:
          return 18;
        case LabelTextSize.FontSize24:
          return 24;
        default:
          throw new ArgumentOutOfRangeException(nameof(text), text.FontSize, $"Font size {text.FontSize} not supported.");
      }
    }
  }

  public sealed class LabelTemplateSizeContext
  {
		public LabelTemplateSizeContext(LabelTemplateSize size, Quaneren.Presentation.Core.Data.IPresentationSettingsSource settingsSource)
    {
      Size = size;
      // In imperial units the size values are shown as they are, with an inches label. Otherwise
      // each side is converted to millimeters and rounded to a whole number.
      if (settingsSource.LengthUnits.IsImperial())
      {
        Label = $"{size.Width}x{size.Height} {Quaneren.Presentation.Core.Properties.Resources.InchesLabel}";
        return;
      }

      var metricConverter = new LengthConverter(LengthUnits.Millimeters);
      Label = $"{metricConverter.FromNative(size.Width):F0}x{metricConverter.FromNative(size.Height):F0}" +
              $" {Quaneren.Presentation.Core.Properties.Resources.MillimetersLabel}";
    }

    public LabelTemplateSize Size { get; }
    public string Label { get; }
  }
}
