/*
 * A ComboBoxItem that uses a default style keyed by its own type; UniformComboBox creates these as
 * its item containers.
 */
using System.Windows;
using System.Windows.Controls;

namespace Quaneren.Presentation.Core.Controls
{
   public class UniformComboBoxItem : ComboBoxItem
   {
      #region Static Constructor

      static UniformComboBoxItem()
      {
         DefaultStyleKeyProperty.OverrideMetadata(typeof(UniformComboBoxItem), new FrameworkPropertyMetadata(typeof(UniformComboBoxItem)));
      }

      #endregion Static Constructor
   }
}
