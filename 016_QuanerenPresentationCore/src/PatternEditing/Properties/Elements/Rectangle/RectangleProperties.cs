/*
 * Supplies the rectangle's property panel header, image key and geometry editor. The geometry
 * editor is created on first access from the host and visual given to the constructor. The same
 * instance is returned on every later read.
 */
using System.Reflection;
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.VisualModel;

namespace Quaneren.Presentation.Core.PatternEditing.Properties.Elements.Rectangle
{
  using Properties = Quaneren.Presentation.Core.Properties;

  [Obfuscation(Exclude = true, StripAfterObfuscation = true)]
  public class RectangleProperties : BaseProperties
  {
    #region Internal Fields

    #region Geometry

    /// <summary>
    /// Null until Geometry is first read; after that it holds the editor for this panel.
    /// </summary>
    private RectangleGeometry _geometry;

    #endregion

    #endregion

    #region Constructors

    public RectangleProperties(IToolHost host, EntityVisual visual) : base(host, visual) {
    }

    #endregion

    #region Overridden Properties

    public override string Header {
      get { return Properties.Resources.RectanglePropertiesLabel; }
    }

    public override string ImageName {
      get { return "Rectangle"; }
    }

    #region Geometry

    public override Geometry Geometry {
      get { return _geometry ?? (_geometry = new RectangleGeometry(Host, Visual)); }
    }

    #endregion

    #endregion
  }
}
