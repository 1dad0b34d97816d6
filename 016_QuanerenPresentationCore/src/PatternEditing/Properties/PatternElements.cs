/*
 * Presents the entities of the host's editable pattern as a list of per-type element view models,
 * alongside a BomPartItemCollection built from that same pattern. The element list is built lazily
 * on the first read of Elements and then cached. Pressing Delete asks the host to remove the
 * selected visuals and then drops the cache, so the list is rebuilt from the entities that remain.
 * Cleanup deselects every listed element before the base cleanup runs.
 */
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Quaneren.Core;
using IContextWithBindImage = Quaneren.Core.IContextWithBindImage;
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.MarkupExtensions;
using Quaneren.Presentation.Core.PatternEditing.Properties.Elements.Arc;
using Quaneren.Presentation.Core.PatternEditing.Properties.Elements.Barcode;
using Quaneren.Presentation.Core.PatternEditing.Properties.Elements.Bezier;
using Quaneren.Presentation.Core.PatternEditing.Properties.Elements.BezierGroup;
using Quaneren.Presentation.Core.PatternEditing.Properties.Elements.Circle;
using Quaneren.Presentation.Core.PatternEditing.Properties.Elements.Ellipse;
using Quaneren.Presentation.Core.PatternEditing.Properties.Elements.Font;
using Quaneren.Presentation.Core.PatternEditing.Properties.Elements.Line;
using Quaneren.Presentation.Core.PatternEditing.Properties.Elements.Point;
using Quaneren.Presentation.Core.PatternEditing.Properties.Elements.Polyline;
using Quaneren.Presentation.Core.PatternEditing.Properties.Elements.Rectangle;
using Quaneren.Presentation.Core.PatternEditing.Properties.Elements.Spline;
using Quaneren.Presentation.Core.PatternEditing.Properties.Elements.Text;
using Quaneren.Presentation.Core.Production;
using GalaSoft.MvvmLight.CommandWpf;

namespace Quaneren.Presentation.Core.PatternEditing.Properties
{
  [System.Reflection.Obfuscation(Exclude = true)]
  public class PatternElements : ObservableObject, IContextWithBindImage, IViewScrollable
  {
    private readonly IToolHost _host;

    //--------------------------------------------------------------
    public PatternElements(IToolHost host)
    {
      _host = host;
      // The part items are built once, from the pattern being edited at construction time, and are
      // not rebuilt when the element list is.
      _partItems = new BomPartItemCollection (host.EditingSource.SettingsSource);
      _partItems.BuildFromPatterns(new[] { _host.EditingSource .EditablePattern });
    }

    //--------------------------------------------------------------
    public override void Cleanup()
    {
      // Reading Elements here builds the list if it has not been built yet. Entries can be null
      // (see BuildElements), which is why null entries are skipped.
      foreach (var e in Elements.Where(e => e != null && e.IsSelected))
        e.IsSelected = false;
      base.Cleanup();
    }

    public IToolHost Host => _host;
    public string Header => Quaneren.Presentation.Core.Properties.Resources.PatternInformation;
    public string ImageName => "LayoutView";
    public int ImageWidth => 32;
    public int ImageHeight => 32;

    private ReadOnlyCollection<Elements.BaseElement> _elements;
    //--------------------------------------------------------------
    public IEnumerable<Elements.BaseElement> BuildElements()
    {
      // Each entity yields exactly one item, so the list keeps one slot per entity in pattern
      // order.
      foreach (var e in _host.EditingSource.EditablePattern.Entities)
      {
        // The ?? chain tries the conversions in order and stops at the first non-null result, so
        // if several matched, the earlier one wins. An entity that matches none of the thirteen
        // types yields null.
        yield return
          e.As<ArcEntity, Elements.BaseElement>(
                                                          entity => new ArcElement(_host, entity)) ??
          e.As<BarcodeEntity, Elements.BaseElement>(entity => new BarcodeElement(_host, entity)) ??
          e.As<BezierEntity, Elements.BaseElement>(entity => new BezierElement(_host, entity)) ??
          e.As<BezierGroupEntity, Elements.BaseElement>(entity => new BezierGroupElement(_host, entity)) ??
          e.As<CircleEntity, Elements.BaseElement>(entity => new CircleElement(_host, entity)) ??
          e.As<EllipseEntity, Elements.BaseElement>(entity => new EllipseElement(_host, entity)) ??
          e.As<FontEntity, Elements.BaseElement>(entity => new FontElement(_host, entity)) ??
          e.As<LineEntity, Elements.BaseElement>(entity => new LineElement(_host, entity)) ??
          e.As<PointEntity, Elements.BaseElement>(entity => new PointElement(_host, entity)) ??
          e.As<PolyEntity, Elements.BaseElement>(entity => new PolylineElement(_host, entity)) ??
          e.As<RectangleEntity, Elements.BaseElement>(entity => new RectangleElement(_host, entity)) ??
          e.As<SplineEntity, Elements.BaseElement>(entity => new SplineElement(_host, entity)) ??
          e.As<TextEntity, Elements.BaseElement>(entity => new TextElement(_host, entity));
      }
    }

    /// <summary>
    /// ToList runs the iterator once, so element view models are created on the first read and
    /// reused afterwards. A null _elements means the list has not been built yet.
    /// </summary>
    public ReadOnlyCollection<Elements.BaseElement> Elements => _elements ?? (_elements = BuildElements().ToList().AsReadOnly());

    private void OnKeyDown(KeyEventArgs e)
    {
      // Every key other than Delete is ignored.
      if (e.Key != Key.Delete) return;
      _host.RemoveSelectedVisuals();
      // Assigning null through Set discards the cached list and signals a change to Elements. A
      // bound view then reads Elements again and gets a list rebuilt from the entities left after
      // the removal.
      Set(() => Elements, ref _elements, null);
    }

    private RelayCommand<KeyEventArgs> _keyDownCommand;
    /// <summary>
    /// Created on first read and reused afterwards, so every binding gets the same command
    /// instance.
    /// </summary>
    public RelayCommand<KeyEventArgs> KeyDownCommand => _keyDownCommand ??
                                                        (_keyDownCommand = new RelayCommand<KeyEventArgs>(OnKeyDown));

    private readonly BomPartItemCollection _partItems;

    public BomPartItemCollection PartItems => _partItems;
    public bool IsScrollingEnabled => false;
  }
}
