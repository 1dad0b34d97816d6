/*
 * Code-behind for the automatic nesting window. The constructor only calls InitializeComponent,
 * which builds the content defined in the XAML part of this partial class.
 */
namespace Quaneren.Nesting
{
  using System.Windows;
  using Quaneren.Core.Nesting;
  using Quaneren.Nesting.Settings;
  using Quaneren.Presentation.Core;
  using Quaneren.Presentation.Core.Controls;
  
  using Quaneren.Presentation.Core.Data;
  using Quaneren.Presentation.Core.Editors;
  using Quaneren.Nesting.Scapos.ScaposInterop;

  //
  // AutoNestingWindow class:
  //

  public partial class AutoNestingWindow
  {
    //
    // Constructors:
    //

    public AutoNestingWindow()
    {
        InitializeComponent();
    }
  }
}
