/*
 * Presents a rectangle entity as a list element: a fixed image key, a localized name, a
 * width-and-height summary, and an error indicator that reflects the entity's current dimensions.
 */
using System.Globalization;
using System.Reflection;
using System.Windows;
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.Properties;

namespace Quaneren.Presentation.Core.PatternEditing.Properties.Elements.Rectangle {
  using Properties = Quaneren.Presentation.Core.Properties;

  [Obfuscation(Exclude = true, StripAfterObfuscation = true)]
  public class RectangleElement : BaseElement {
    #region Internal Fields

    private readonly RectangleEntity _entity;

    #endregion

    #region Constructors

    public RectangleElement(IToolHost host, RectangleEntity entity) : base(host, entity) {
      _entity = entity;
    }

    #endregion

    #region Overridden Properties

    public override string ImageName {
      get { return "Rectangle"; }
    }

    #endregion

    #region Public Properties

    public string Name {
      get { return Properties.Resources.Rectangle; }
    }

    public string Details {
      get {
        // Formats both dimensions to three decimals in the current culture. For example, width 2.5
        // and height 1 read as the width label, 2.500, the height label, 1.000.
        return string.Format(CultureInfo.CurrentCulture, "{0} {1:F3} {2} {3:F3}", Properties.Resources.WidthColonLabel, _entity.Width, Properties.Resources.HeightColonLabel, _entity.Height);
      }
    }

    #endregion

    public override Visibility ErrorsVisibility {
      get {
        var dimensionMin = 0.001;
        // Either dimension below 0.001 shows the error indicator. Width 0.0005 with height 4 is
        // Visible, while exactly 0.001 is Collapsed.
        if (_entity.Width < dimensionMin || _entity.Height < dimensionMin) {
          return Visibility.Visible;
        }
        return Visibility.Collapsed;
      }
    }
  }
}
