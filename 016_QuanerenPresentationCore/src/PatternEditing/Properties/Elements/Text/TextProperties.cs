namespace Quaneren.Presentation.Core.PatternEditing.Properties.Elements.Text
{
  using System.Reflection;

  using Resources = Quaneren.Presentation.Core.Properties.Resources;

  /// <summary>
  /// Text properties control.
  /// </summary>
  [Obfuscation(Exclude = true)]
  public class TextProperties : BaseProperties
  {
    /// <summary>
    /// Created on the first read of Geometry and reused afterwards, so its captured text values
    /// stay fixed for this panel.
    /// </summary>
    private TextGeometry _geometry;

    /// <summary>
    /// Initializes a new instance of the <see cref="TextProperties"/> class.
    /// </summary>
    /// <param name="host">Tool host.</param>
    /// <param name="visual">Entity visual.</param>
    public TextProperties(IToolHost host, VisualModel.EntityVisual visual)
      : base(host, visual)
    {
    }

    /// <summary>
    /// Gets properties header.
    /// </summary>
    public override string Header
    {
      get { return Resources.TextPropertiesLabel; }
    }

    /// <summary>
    /// Gets element image name.
    /// </summary>
    public override string ImageName
    {
      get { return "Text"; }
    }

    /// <summary>
    /// Gets text geometry.
    /// </summary>
    public override Quaneren.Presentation.Core.PatternEditing.Properties.Elements.Geometry Geometry
    {
      // Lazy creation defers the cast to TextEntity inside TextGeometry until the geometry is
      // first shown.
      get { return _geometry ?? (_geometry = new TextGeometry(Host, Visual)); }
    }
  }
}
