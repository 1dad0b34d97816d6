/*
 * Describes a Bezier element for the properties panel: a resource header, the image name "Bezier",
 * and a BezierGeometry built from the same editor and entity.
 */
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Properties;
using System.Reflection;

namespace Quaneren.Presentation.Pattern.Elements.Bezier
{
  [Obfuscation(Exclude = true)]
  public class BezierProperties : ElementProperties
  {
    #region Constructors

    public BezierProperties(IEditor editor, Entity entity) : base(editor, entity)
    {
      // The geometry is created once, and its constructor throws for a non-Bezier entity.
      Geometry = new BezierGeometry(editor, entity);
    }

    #endregion

    #region Properties

    public override string Header => Resources.BezierPropertiesLabel;

    public override string ImageName => "Bezier";

    public override ElementGeometry Geometry { get; }

    #endregion
  }
}
