namespace Quaneren.Presentation.Core.PatternEditing.Properties.Elements.Text
{
  using System.Reflection;
  using System.Windows;

  using Quaneren.Core.Entities;
  using Resources = Quaneren.Presentation.Core.Properties.Resources;

  /// <summary>
  /// Text element object.
  /// </summary>
  [Obfuscation(Exclude = true)]
  public class TextElement : BaseElement
  {
    /// <summary>
    /// Kept as the typed entity so Details and ErrorsVisibility can read Text without a cast.
    /// </summary>
    private readonly TextEntity _entity;

    /// <summary>
    /// Initializes a new instance of the <see cref="TextElement"/> class.
    /// </summary>
    /// <param name="host">Tool host.</param>
    /// <param name="entity">Text entity.</param>
    public TextElement(IToolHost host, TextEntity entity)
      : base(host, entity)
    {
      _entity = entity;
    }

    /// <summary>
    /// Gets element image name.
    /// </summary>
    public override string ImageName
    {
      get { return "Text"; }
    }

    /// <summary>
    /// Gets element name.
    /// </summary>
    public string Name
    {
      get { return Resources.Text; }
    }

    /// <summary>
    /// Gets element details.
    /// </summary>
    public string Details
    {
      // Wraps the wording in double quotes; a null Text gives an empty pair of quotes.
      get { return string.Format("\"{0}\"", _entity.Text); }
    }

    /// <summary>
    /// Flags the item as invalid when its wording is null, empty or only white space, the same rule
    /// TextGeometry applies on edit.
    /// </summary>
    public override Visibility ErrorsVisibility
    {
      get { return string.IsNullOrWhiteSpace(_entity.Text) ? Visibility.Visible : Visibility.Collapsed; }
    }
  }
}
