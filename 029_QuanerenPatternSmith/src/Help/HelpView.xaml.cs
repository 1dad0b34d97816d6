/*
 * Code-behind for the help view; it only loads its markup.
 */
using System.Windows.Controls;

namespace Quaneren.PatternSmith.Help
{
   public partial class HelpView : UserControl
   {
      public HelpView()
      {
         InitializeComponent();
      }
   }
}
