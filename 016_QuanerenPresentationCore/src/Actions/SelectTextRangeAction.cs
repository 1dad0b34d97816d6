using System.Windows.Controls;
using System.Windows.Interactivity;

namespace Quaneren.Presentation.Core.Actions
{
  /// <summary>
  /// Selects a specific range of text in a text box.
  /// </summary>
  public class SelectTextRangeAction : TriggerAction<TextBox>
  {
    /// <summary>
    /// Invokes the action.
    /// </summary>
    /// <param name="parameter">The parameter to the action. If the action does not require a parameter, the parameter may be set to a null reference.</param>
    protected override void Invoke( object parameter )
    {
      // Parameters that are not SelectTextRangeEventArgs are ignored without error.
      SelectTextRangeEventArgs e = parameter as SelectTextRangeEventArgs;
      if (e == null)
      {
        return;
      }

      // TextBox.Select throws if StartIndex or Length is negative.
      AssociatedObject.Select(e.StartIndex, e.Length);
    }
  }
}
