namespace Quaneren.Presentation.Core.PatternEditing.Properties.Elements.Spline
{
  using System.Linq;
  using System.Reflection;
  using System.Windows;

  using Quaneren.Core.Entities;
  using Resources = Quaneren.Presentation.Core.Properties.Resources;

  /// <summary>
  /// Spline element object.
  /// </summary>
  [Obfuscation(Exclude = true)]
  public class SplineElement : BaseElement
  {
    /// <summary>
    /// Kept as the typed entity so the summary and validity check can read ControlPoints directly.
    /// </summary>
    private readonly SplineEntity _entity;

    /// <summary>
    /// Initializes a new instance of the <see cref="SplineElement"/> class.
    /// </summary>
    /// <param name="host">Tool host.</param>
    /// <param name="entity">Spline entity.</param>
    public SplineElement(IToolHost host, SplineEntity entity)
      : base(host, entity)
    {
      _entity = entity;
    }

    /// <summary>
    /// Gets element image name.
    /// </summary>
    public override string ImageName
    {
      get { return "Spline"; }
    }

    /// <summary>
    /// Gets element name.
    /// </summary>
    public string Name
    {
      get { return Resources.Spline; }
    }

    /// <summary>
    /// Gets element details.
    /// </summary>
    public string Details
    {
      // Count() enumerates the control points on each read; for example four points show as "4"
      // followed by the Points label.
      get { return string.Format("{0} {1}", _entity.ControlPoints.Count(), Resources.Points); }
    }

    /// <summary>
    /// A spline with fewer than four control points is marked invalid, so three points show the
    /// warning and four or more hide it.
    /// </summary>
    public override Visibility ErrorsVisibility
    {
      get { return _entity.ControlPoints.Count() < 4 ? Visibility.Visible : Visibility.Collapsed; }
    }
  }
}
