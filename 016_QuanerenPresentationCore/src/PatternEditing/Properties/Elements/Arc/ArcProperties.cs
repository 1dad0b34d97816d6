namespace Quaneren.Presentation.Core.PatternEditing.Properties.Elements.Arc
{
  using System.Reflection;

  /// <summary>
  /// Arc properties control.
  /// </summary>
  [Obfuscation(Exclude = true)]
  public class ArcProperties : BaseProperties
  {
    /// <summary>
    /// Created on the first read of Geometry and kept for the life of this panel, so repeated reads
    /// return the same instance.
    /// </summary>
    private ArcGeometry _geometry;

    /// <summary>
    /// Initializes a new instance of the <see cref="ArcProperties"/> class.
    /// </summary>
    /// <param name="host">Tool host.</param>
    /// <param name="visual">Entity visual.</param>
    public ArcProperties(IToolHost host, VisualModel.EntityVisual visual)
      : base(host, visual)
    {
    }

    /// <summary>
    /// Gets properties header.
    /// </summary>
    public override string Header
    {
      get { return Core.Properties.Resources.ArcPropertiesLabel; }
    }

    /// <summary>
    /// Gets element image name.
    /// </summary>
    public override string ImageName
    {
      get { return "Arc"; }
    }

    /// <summary>
    /// Gets arc geometry.
    /// </summary>
    public override Quaneren.Presentation.Core.PatternEditing.Properties.Elements.Geometry Geometry
    {
      // Lazy creation means ArcGeometry reads Host and Visual only when first asked, after the
      // base constructor has set them.
      get { return _geometry ?? (_geometry = new ArcGeometry(Host, Visual)); }
    }
  }
}
