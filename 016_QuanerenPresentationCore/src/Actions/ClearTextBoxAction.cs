using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace Quaneren.Presentation.Core.Actions
{
  /// <summary>
  /// Clears the text of a text box.
  /// </summary>
  public class ClearTextBoxAction : TriggerAction<TextBox>
  {
    /// <summary>
    /// Invokes the action.
    /// </summary>
    /// <param name="parameter">The parameter to the action. If the action does not require a parameter, the parameter may be set to a null reference.</param>
    protected override void Invoke( object parameter )
    {
      // Assigns an empty string, which raises the normal TextChanged event.
      AssociatedObject.Text = "";
    }
  }
}
