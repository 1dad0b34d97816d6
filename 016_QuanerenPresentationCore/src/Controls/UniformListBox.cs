/*
 * A ListBox that creates UniformListBoxItem containers and copies several of its own settings into
 * each one. When CanSelectItems is false, a SelectionChanged handler clears any selection as soon
 * as it is made. A left click on empty space can run EmptySpaceClickedCommand. During a drag, the
 * read-only IsDragEnterActive turns on when every DragEnterConditions entry accepts the drag, and
 * it turns off on leave or drop.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Quaneren.Presentation.Core.Triggers;

namespace Quaneren.Presentation.Core.Controls
{
   public class UniformListBox : ListBox
   {
      #region Static Constructor

      static UniformListBox()
      {
         FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(UniformListBox), new FrameworkPropertyMetadata(typeof(UniformListBox)));
      }

      #endregion Static Constructor

      #region DependencyProperties

      public static readonly DependencyProperty EmptySpaceClickedCommandProperty = DependencyProperty.Register("EmptySpaceClickedCommand", typeof(ICommand), typeof(UniformListBox), new PropertyMetadata(null));

      public ICommand EmptySpaceClickedCommand
      {
         get { return (ICommand)GetValue(EmptySpaceClickedCommandProperty); }
         set { SetValue(EmptySpaceClickedCommandProperty, value); }
      }

      #region CanSelectItems Property

      /// <summary>
      /// The default of true means the clearing handler is not attached until the value first
      /// becomes false.
      /// </summary>
      public static readonly DependencyProperty CanSelectItemsProperty = DependencyProperty.Register("CanSelectItems", typeof(bool), typeof(UniformListBox), new PropertyMetadata(true, CanSelectItemsChanged));

      public bool CanSelectItems
      {
         get { return (bool)GetValue(CanSelectItemsProperty); }
         set { SetValue(CanSelectItemsProperty, value); }
      }

      /// <summary>
      /// Property-changed callbacks fire only when the value really changes, so the handler is
      /// added once on each switch to false and removed on each switch back to true.
      /// </summary>
      private static void CanSelectItemsChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
      {
         UniformListBox listBox = sender as UniformListBox;

         if (listBox == null)
            return;

         if (!listBox.CanSelectItems)
         {
            listBox.SelectionChanged += listBox.OnSelectionChanged;
         }
         else
         {
            listBox.SelectionChanged -= listBox.OnSelectionChanged;
         }
      }

      /// <summary>
      /// Setting SelectedItem to null raises SelectionChanged again, but SelectedIndex is then -1,
      /// so the second call does nothing.
      /// </summary>
      private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
      {
         // If the listbox currently has a selectedItem, 
         // and the listbox is not allowed to be selectable
         // then immediately set it back to null.

         if (!CanSelectItems && (SelectedIndex >= 0))
         {
            SelectedItem = null;
         }
      }

      #endregion End CanSelectItems Property

      public static readonly DependencyProperty ItemPaddingProperty = DependencyProperty.Register("ItemPadding", typeof(Thickness), typeof(UniformListBox), new PropertyMetadata(new Thickness(0)));

      public Thickness ItemPadding
      {
         get { return (Thickness)GetValue(ItemPaddingProperty); }
         set { SetValue(ItemPaddingProperty, value); }
      }

      public static readonly DependencyProperty ScrollViewerFlowDirectionProperty = DependencyProperty.Register("ScrollViewerFlowDirection", typeof(FlowDirection), typeof(UniformListBox), new PropertyMetadata(FlowDirection.LeftToRight));

      public FlowDirection ScrollViewerFlowDirection
      {
         get { return (FlowDirection)GetValue(ScrollViewerFlowDirectionProperty); }
         set { SetValue(ScrollViewerFlowDirectionProperty, value); }
      }

      public static readonly DependencyProperty DisableKeyboardSelectionToggleProperty = DependencyProperty.Register("DisableKeyboardSelectionToggle", typeof(bool), typeof(UniformListBox), new PropertyMetadata(false));

      public bool DisableKeyboardSelectionToggle
      {
         get { return (bool)GetValue(DisableKeyboardSelectionToggleProperty); }
         set { SetValue(DisableKeyboardSelectionToggleProperty, value); }
      }

      /// <summary>
      /// Defaults to 1 on every side, while ItemPadding defaults to 0.
      /// </summary>
      public static readonly DependencyProperty ScrollViewerPaddingProperty = DependencyProperty.Register("ScrollViewerPadding", typeof(Thickness), typeof(UniformListBox), new PropertyMetadata(new Thickness(1)));

      public Thickness ScrollViewerPadding
      {
         get { return (Thickness)GetValue(ScrollViewerPaddingProperty); }
         set { SetValue(ScrollViewerPaddingProperty, value); }
      }

      public static readonly DependencyProperty IsKeepingSelectionOnSelectProperty = DependencyProperty.Register("IsKeepingSelectionOnSelect", typeof(bool), typeof(UniformListBox), new PropertyMetadata(false));

      public bool IsKeepingSelectionOnSelect
      {
         get { return (bool)GetValue(IsKeepingSelectionOnSelectProperty); }
         set { SetValue(IsKeepingSelectionOnSelectProperty, value); }
      }

      public static readonly DependencyProperty IsFocusingOnMouseDownProperty = DependencyProperty.Register("IsFocusingOnMouseDown", typeof(bool), typeof(UniformListBox), new PropertyMetadata(false));

      public bool IsFocusingOnMouseDown
      {
         get { return (bool)GetValue(IsFocusingOnMouseDownProperty); }
         set { SetValue(IsFocusingOnMouseDownProperty, value); }
      }

      /// <summary>
      /// Set only by the drag overrides below; callers can read it but cannot set it.
      /// </summary>
      public static readonly DependencyPropertyKey IsDragEnterActivePropertyKey = DependencyProperty.RegisterReadOnly("IsDragEnterActive", typeof(bool), typeof(UniformListBox), new FrameworkPropertyMetadata());

      public bool IsDragEnterActive
      {
         get { return (bool)GetValue(IsDragEnterActivePropertyKey.DependencyProperty); }
      }

      public static readonly DependencyProperty DragEnterConditionsProperty = DependencyProperty.Register("DragEnterConditions", typeof(Collection<TriggerCondition>), typeof(UniformListBox), new PropertyMetadata(null));

      public Collection<TriggerCondition> DragEnterConditions
      {
         get { return (Collection<TriggerCondition>)GetValue(DragEnterConditionsProperty); }
         set { SetValue(DragEnterConditionsProperty, value); }
      }

      public static readonly DependencyProperty HasLargeItemLayoutProperty = DependencyProperty.Register("HasLargeItemLayout", typeof(bool), typeof(UniformListBox), new PropertyMetadata(false));

      public bool HasLargeItemLayout
      {
         get { return (bool)GetValue(HasLargeItemLayoutProperty); }
         set { SetValue(HasLargeItemLayoutProperty, value); }
      }
      #endregion DependencyProperties

      /// <summary>
      /// Gives each instance its own empty collection. An empty collection makes every DragEnter
      /// set IsDragEnterActive, because no condition fails.
      /// </summary>
      public UniformListBox()
      {
         DragEnterConditions = new Collection<TriggerCondition>();
      }

      #region Override Event Handlers

      protected override bool IsItemItsOwnContainerOverride(object item)
      {
         return (item is UniformListBoxItem);
      }

      /// <summary>
      /// The values are copied when the container is created. Changing ItemPadding, CanSelectItems
      /// or the other copied properties later does not update containers that already exist.
      /// </summary>
      protected override DependencyObject GetContainerForItemOverride()
      {
         UniformListBoxItem newItem = new UniformListBoxItem()
         {
            Padding = ItemPadding,
            CanSelect = CanSelectItems,
            IsKeepingSelectionOnSelect = IsKeepingSelectionOnSelect,
            IsFocusingOnMouseDown = IsFocusingOnMouseDown,
            HasLargeItemLayout = HasLargeItemLayout
         };

         return newItem;
      }

      protected override void OnKeyDown(KeyEventArgs e)
      {
         // HasFlag matches any modifier set that includes Control, so Ctrl+Shift+Space is also
         // swallowed.
         if (DisableKeyboardSelectionToggle && (e.Key == Key.Space) && Keyboard.Modifiers.HasFlag(ModifierKeys.Control))
         {
            // Mark the event as handled to avoid selection state changing
            e.Handled = true;
         }
         else
         {
            // DO NOT call the base OnKeyDown if the space has been pressed with CTRL, 
            // because the base method would always treat this key combo as a 
            // selection change of ONE single item, no matter what, because CTRL is down!
            base.OnKeyDown(e);
         }
      }

      protected override void OnMouseDown(MouseButtonEventArgs e)
      {
         if (IsFocusingOnMouseDown)
         {
            Focus();
         }

         base.OnMouseDown(e);
      }

      /// <summary>
      /// Base runs first. The command runs with a null parameter only for an unmodified left press
      /// inside the list that is not over a selected item, so a press on an unselected item also
      /// runs it. This is a preview handler, so IsSelected shows the state from before this click.
      /// </summary>
      protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
      {
         base.OnPreviewMouseDown(e);

         if (EmptySpaceClickedCommand != null)
         {
            // If a command is stated, and the left mouse button is pressed, detect wether it is pressed
            // ON an item or on some empty space nearby:
            if (e.ChangedButton == MouseButton.Left)
            {
               // Using the CTRL key wants to multi-select! So don't execute the command.
               if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                  return;

               // Pressing a mouse button outside of the list means the mouse cursor
               // to be outside of the list.
               if (!IsMouseOver)
                  return;

               // Check if any of the selected child items is currently moused over
               var listBoxItems =
               from listItem in Items.Cast<object>().Select(i => ItemContainerGenerator.ContainerFromItem(i)).OfType<UniformListBoxItem>()
               where listItem.IsMouseOver && listItem.IsSelected
               select listItem;

               if (listBoxItems.Any())
                  return;

               if (EmptySpaceClickedCommand.CanExecute(null))
               {
                  EmptySpaceClickedCommand.Execute(null);
               }
            }
         }
      }

      #endregion Override Event Handlers

      protected override void OnDragEnter(DragEventArgs e)
      {
         base.OnDragEnter(e);

         // Test for drag drop conditions
         if ((DragEnterConditions != null) && (!DragEnterConditions.Any(c => !c.TestCondition(e))))
         {
            SetValue(IsDragEnterActivePropertyKey, true);
         }
      }

      protected override void OnDragLeave(DragEventArgs e)
      {
         base.OnDragLeave(e);

         // Cleared on both leave and drop, because after a drop no DragLeave follows.
         SetValue(IsDragEnterActivePropertyKey, false);
      }

      protected override void OnDrop(DragEventArgs e)
      {
         base.OnDrop(e);

         SetValue(IsDragEnterActivePropertyKey, false);
      }
   }
}
