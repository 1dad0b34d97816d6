/*
 * A GridSplitter whose only change is to look up a default style keyed by its own type instead of
 * the GridSplitter style.
 */
using System.Windows;
using System.Windows.Controls;

namespace Quaneren.Presentation.Core.Controls
{
   public class UniformGridSplitter : GridSplitter
   {
      #region Static Constructor

      static UniformGridSplitter()
      {
         FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(UniformGridSplitter), new FrameworkPropertyMetadata(typeof(UniformGridSplitter)));
      }

      #endregion Static Constructor
   }
}
