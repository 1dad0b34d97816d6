/*
 * Code-behind for the support view; it only loads its markup.
 */
using System.Windows.Controls;

namespace Quaneren.PatternSmith.Help
{
   public partial class SupportView : UserControl
   {
      public SupportView()
      {
         InitializeComponent();
      }
   }
}
