/*
 * A ComboBox that wraps its items in UniformComboBoxItem containers and commits typed text in
 * editable mode. Pressing Return, or moving focus out of the template's editable UniformTextBox,
 * pushes the Text binding to its source and then raises EditingEnding. In non-editable mode, Tab
 * closes the open drop-down and Space toggles it. OnApplyTemplate unhooks the previous text box
 * before it looks up and hooks the new one.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;

namespace Quaneren.Presentation.Core.Controls
{
   [TemplatePart(Name = "PART_EditableTextBox", Type = typeof(UniformTextBox))]
   public class UniformComboBox : ComboBox
   {
      /// <summary>
      /// Holds the editable text box only while IsEditable was true when the template was last
      /// applied; otherwise it is null.
      /// </summary>
      private UniformTextBox _partEditableTextBox;

      #region Static Constructor

      static UniformComboBox()
      {
         FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(UniformComboBox), new FrameworkPropertyMetadata(typeof(UniformComboBox)));
      }

      #endregion

      #region Dependency Properties

      public static readonly DependencyProperty FocusOnEditingProperty = DependencyProperty.Register("FocusOnEditing", typeof(bool), typeof(UniformComboBox), new PropertyMetadata(false));

      public bool FocusOnEditing
      {
         get { return (bool)GetValue(FocusOnEditingProperty); }
         set { SetValue(FocusOnEditingProperty, value); }
      }

      public static readonly DependencyProperty ShowArrowOnHoverProperty = DependencyProperty.Register("ShowArrowOnHover", typeof(bool), typeof(UniformComboBox), new PropertyMetadata(false));

      public bool ShowArrowOnHover
      {
         get { return (bool)GetValue(ShowArrowOnHoverProperty); }
         set { SetValue(ShowArrowOnHoverProperty, value); }
      }

      public static readonly DependencyProperty PopupPlacementProperty = DependencyProperty.Register("PopupPlacement", typeof(PlacementMode), typeof(UniformComboBox), new PropertyMetadata(PlacementMode.Bottom));

      public PlacementMode PopupPlacement
      {
         get { return (PlacementMode)GetValue(PopupPlacementProperty); }
         set { SetValue(PopupPlacementProperty, value); }
      }

      public static readonly DependencyProperty PopupHeaderContentProperty = DependencyProperty.Register("PopupHeaderContent", typeof(object), typeof(UniformComboBox), new PropertyMetadata(null));

      public object PopupHeaderContent
      {
         get { return GetValue(PopupHeaderContentProperty); }
         set { SetValue(PopupHeaderContentProperty, value); }
      }

      public static readonly DependencyProperty HintTextProperty = DependencyProperty.Register("HintText", typeof(string), typeof(UniformComboBox), new PropertyMetadata(null));

      public string HintText
      {
         get { return (string)GetValue(HintTextProperty); }
         set { SetValue(HintTextProperty, value); }
      }

      #endregion

      #region Event Handlers

      /// <summary>
      /// Raised after any Text binding has been pushed to its source, so handlers see the committed
      /// value. Return followed by a focus loss calls EndEditing twice, and handlers get both
      /// events.
      /// </summary>
      public event EventHandler EditingEnding;

      /// <summary>
      /// The source update comes first and the event second; in the reverse order, handlers would
      /// read the source before it holds the typed text.
      /// </summary>
      private void EndEditing()
      {
         BindingExpression be = GetBindingExpression(TextProperty);

         // if there's a binding to the Text property, then this will physically update 
         // the value source of that binding.

         if (be != null)
         {
            be.UpdateSource();
         }

         // Once the value source for the combo box Text property has been updated, 
         // raise our EditingEnding and binding update event to indicate that the commit
         // should actually be committed.
         if (EditingEnding != null)
         {
            EditingEnding(this, EventArgs.Empty);
         }
      }

      #endregion Event Handlers

      #region Override Event Handlers

      protected override bool IsItemItsOwnContainerOverride(object item)
      {
         return (item is UniformComboBoxItem);
      }

      protected override DependencyObject GetContainerForItemOverride()
      {
         return new UniformComboBoxItem();
      }

      protected override void OnPreviewKeyDown(KeyEventArgs e)
      {
         // Base handling runs first, and the extra key handling below does not mark the event
         // handled.
         base.OnPreviewKeyDown(e);

         if (IsEditable)
         {
            // Key.Return and Key.Enter are the same value in WPF, so either key name covers the
            // main Enter key.
            if (e.Key == Key.Return)
            {
               EndEditing();
            }
         }
         else
         {
            switch (e.Key)
            {
               case Key.Tab:
                  if (IsDropDownOpen)
                  {
                     IsDropDownOpen = false;
                  }
                  break;
               case Key.Space:
                  IsDropDownOpen = !IsDropDownOpen;
                  break;
            }
         }
      }

      private void _partEditableTextBox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
      {
         EndEditing();
      }

      /// <summary>
      /// Detaching first keeps the LostKeyboardFocus handler from piling up on old text boxes when
      /// the template is applied again. IsEditable is read only here, so switching it later has no
      /// effect until the template is reapplied.
      /// </summary>
      public override void OnApplyTemplate()
      {
         base.OnApplyTemplate();

         if (_partEditableTextBox != null)
         {
            _partEditableTextBox.LostKeyboardFocus -= _partEditableTextBox_LostKeyboardFocus;
            _partEditableTextBox = null;
         }

         if (IsEditable)
         {
            _partEditableTextBox = GetTemplateChild("PART_EditableTextBox") as UniformTextBox;
         }

         if (_partEditableTextBox != null)
         {
            _partEditableTextBox.LostKeyboardFocus += _partEditableTextBox_LostKeyboardFocus;

            // The focus request happens once, when the template is applied, not on each later
            // edit.
            if (FocusOnEditing)
            {
               _partEditableTextBox.Focus();
            }
         }
      }

      #endregion Override Event Handlers
   }
}
