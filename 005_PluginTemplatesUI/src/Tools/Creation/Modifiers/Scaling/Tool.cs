using System;
using System.Windows;
using Quaneren.Core.Entities;
using Plugin.Templates.UI.Properties;
using Plugin.Templates.UI.Tools.Properties.Modifiers.Scaling;
using SharpDX;
using Templates.Engine.Controls;
using Templates.Engine.Controls.Modifiers;

namespace Plugin.Templates.UI.Tools.Creation.Modifiers.Scaling
{
  /// <summary>
  /// Class for creating <see cref="Templates.Engine.Controls.Modifiers.Scaler"/> controls.
  /// </summary>
  /// <seealso cref="Plugin.Templates.UI.Tools.Creation.ControlCreationTool" />
  internal sealed class Tool : ControlCreationTool
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="Tool"/> class.
    /// </summary>
    /// <param name="editor">The editor.</param>
    public Tool(TemplateEditing.IEditor editor)
      : base(editor)
    {
      // The null argument means a new scaler is being made, not an existing one edited.
      Properties = new ScalerProperties(editor, null, ControlType);
    }

    /// <summary>
    /// Gets the scaler properties.
    /// </summary>
    public ScalerProperties Properties { get; }

    /// <summary>
    /// Gets the<see cref="T:Plugin.Templates.UI.Tools.Properties.ControlProperties" />.
    /// </summary>
    protected override Tools.Properties.ControlProperties ControlProperties => Properties;


    /// <summary>
    /// Gets a flag specifying whether or not the control may be instantiated without at least one selection.
    /// </summary>
    public override bool CanBeCreatedWithoutSelection => true;

    /// <summary>
    /// The scaler needs no point or entity picks, so this tool has no selection states; that is why
    /// ChangeStateVisuals does nothing.
    /// </summary>
    public override string Name => Resources.ScaleFactor;

    public override Type ElementType => typeof(Scaler);

    /// <summary>
    /// Gets the control type of the control.
    /// </summary>
    protected override ControlPositionerType ControlType => ControlPositionerType.Scale;

    public override Control GetControl() => new Scaler(Properties.VariableName, Properties.NativeValue);

    /// <summary>
    /// A new scale factor starts at 1, which leaves the template unchanged.
    /// </summary>
    protected override double GetControlValue() => 1.0;

    /// <summary>
    /// Changes to a specific state, set by <paramref name="newState" />.
    /// </summary>
    /// <param name="newState">The new state.</param>
    protected override void ChangeStateVisuals(ToolState newState)
    {
      // do nothing.
    }
  }
}
