/*
 * A ListBoxItem carrying the settings that UniformListBox copies into each container it creates. A
 * mouse press can first take focus. When IsKeepingSelectionOnSelect is set, a press without Ctrl
 * on an already-selected item is handled here and not passed to the base class. A double-click
 * runs an optional command.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Quaneren.Presentation.Core.Controls
{
   public class UniformListBoxItem : ListBoxItem
   {
      #region Static Constructor

      static UniformListBoxItem()
      {
         DefaultStyleKeyProperty.OverrideMetadata(typeof(UniformListBoxItem), new FrameworkPropertyMetadata(typeof(UniformListBoxItem)));
      }

      #endregion Static Constructor

      #region Dependency Properties

      public static readonly DependencyProperty CanSelectProperty = DependencyProperty.Register("CanSelect", typeof(bool), typeof(UniformListBoxItem), new PropertyMetadata(true));

      public bool CanSelect
      {
         get { return (bool)GetValue(CanSelectProperty); }
         set { SetValue(CanSelectProperty, value); }
      }

      public static readonly DependencyProperty IsKeepingSelectionOnSelectProperty = DependencyProperty.Register("IsKeepingSelectionOnSelect", typeof(bool), typeof(UniformListBoxItem), new PropertyMetadata(false));

      public bool IsKeepingSelectionOnSelect
      {
         get { return (bool)GetValue(IsKeepingSelectionOnSelectProperty); }
         set { SetValue(IsKeepingSelectionOnSelectProperty, value); }
      }

      public static readonly DependencyProperty IsFocusingOnMouseDownProperty = DependencyProperty.Register("IsFocusingOnMouseDown", typeof(bool), typeof(UniformListBoxItem), new PropertyMetadata(false));

      public bool IsFocusingOnMouseDown
      {
         get { return (bool)GetValue(IsFocusingOnMouseDownProperty); }
         set { SetValue(IsFocusingOnMouseDownProperty, value); }
      }

      // DoubleClickCommand is optional.
      public static readonly DependencyProperty DoubleClickCommandProperty = DependencyProperty.Register("DoubleClickCommand", typeof(ICommand), typeof(UniformListBoxItem), new PropertyMetadata(null));

      public ICommand DoubleClickCommand
      {
         get { return (ICommand)GetValue(DoubleClickCommandProperty); }
         set { SetValue(DoubleClickCommandProperty, value); }
      }

      #endregion Dependency Properties

      #region Override Event Handlers

      /// <summary>
      /// Focus is taken before the selection check, so a press that is handled here still moves
      /// focus.
      /// </summary>
      protected override void OnMouseDown(MouseButtonEventArgs e)
      {
         if (IsFocusingOnMouseDown)
         {
            Focus();
         }

         // keep selection on select without key combo behavior 
         if (IsKeepingSelectionOnSelect && IsSelected && !Keyboard.IsKeyDown(Key.LeftCtrl) && !Keyboard.IsKeyDown(Key.RightCtrl))
         {
            e.Handled = true;
         }
         else
         {
            base.OnMouseDown(e);
         }
      }

      /// <summary>
      /// Base handling runs first; the command then runs with a null parameter, and only if
      /// CanExecute(null) returns true.
      /// </summary>
      protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
      {
         base.OnMouseDoubleClick(e);

         // Execute the DoubleClickCommand, if enabled for this item:
         if ((DoubleClickCommand != null) && (DoubleClickCommand.CanExecute(null)))
         {
            DoubleClickCommand.Execute(null);
         }
      }

      public static readonly DependencyProperty HasLargeItemLayoutProperty = DependencyProperty.Register("HasLargeItemLayout", typeof(bool), typeof(UniformListBoxItem), new PropertyMetadata(false));

      public bool HasLargeItemLayout
      {
         get { return (bool)GetValue(HasLargeItemLayoutProperty); }
         set { SetValue(HasLargeItemLayoutProperty, value); }
      }

      #endregion Override Event Handlers
   }
}
