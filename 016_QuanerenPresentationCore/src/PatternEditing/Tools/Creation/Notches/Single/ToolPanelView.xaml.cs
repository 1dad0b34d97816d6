namespace Quaneren.Presentation.Core.PatternEditing.Tools.Creation.Notches.Single
{
  using System.Windows;
  using System.Windows.Controls;
  using Quaneren.Presentation.Core.Controls;
  using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
  using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;


  /// <summary>
  /// Interaction logic for ToolPanelView.xaml
  /// </summary>
  public partial class ToolPanelView : UserControl
  {


    /// <summary>
    /// Initializes a new instance of the <see cref="ToolPanelView"/> class.
    /// </summary>
    public ToolPanelView()
    {
      // Each named control from the XAML becomes a field; Tool focuses DistanceTextBox,
      // DistanceTextBox2 and AddNotchButton directly.
      InitializeComponent();
    }
  }
}
