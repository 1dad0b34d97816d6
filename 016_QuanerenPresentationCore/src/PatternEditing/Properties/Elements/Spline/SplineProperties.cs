/*
 * Supplies the spline's property panel header, image key and geometry editor. The editor is built
 * in the constructor rather than on first read. When the previous panel content was also
 * SplineProperties, its geometry is handed over, so the selected segment and preview setting carry
 * into the new editor.
 */
using System.Reflection;
using Quaneren.Presentation.Core.VisualModel;

namespace Quaneren.Presentation.Core.PatternEditing.Properties.Elements.Spline
{
  using Properties = Quaneren.Presentation.Core.Properties;

  [Obfuscation(Exclude = true, StripAfterObfuscation = true)]
  public class SplineProperties : BaseProperties
  {
    #region Internal Fields

    #region Geometry

    private readonly SplineGeometry _geometry;

    #endregion

    #endregion

    #region Constructors

    public SplineProperties(IToolHost host, EntityVisual visual, object previousContent) : base(host, visual) {

      // Check if content from a property transfer was provided
      var presenter = previousContent as SplineProperties;
            
      // Without a previous SplineProperties this passes null, and the editor starts at segment 1
      // with its default preview setting.
      _geometry = new SplineGeometry(Host, Visual, presenter?.Geometry);
    }

    #endregion

    #region Overridden Properties

    public override string Header {
      get { return Properties.Resources.SplinePropertiesLabel; }
    }

    public override string ImageName {
      get { return "Spline"; }
    }

    #region Geometry

    public override Geometry Geometry {
      get { return _geometry; }
    }

    #endregion

    #endregion
  }
}
