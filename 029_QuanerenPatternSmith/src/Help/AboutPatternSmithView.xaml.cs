/*
 * Code-behind for the about-product view; it only loads its markup.
 */
using System.Windows.Controls;

namespace Quaneren.PatternSmith.Help
{
   public partial class AboutPatternSmithView : UserControl
   {
      public AboutPatternSmithView()
      {
         InitializeComponent();
      }
   }
}
