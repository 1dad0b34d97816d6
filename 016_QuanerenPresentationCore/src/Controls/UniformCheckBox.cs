/*
 * A CheckBox that uses its own default style and adds properties for the template: a button style,
 * on and off content for the switch, help text and a read-only flag. When IsReadOnly is true, the
 * mouse press is handled in the preview stage and the keyboard toggle is skipped. The keyboard
 * toggle runs only on key up, where OnClick is called directly. OnApplyTemplate stores the
 * template's outer rectangle, and MeasureOverride reads it in Button style to size the control.
 * Each HelpText change recomputes the read-only HasHelpText flag.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;

namespace Quaneren.Presentation.Core.Controls
{
   [TemplatePart(Name="PART_OuterRectangle",Type=typeof(Rectangle))]
   public class UniformCheckBox : CheckBox
   {
      /// <summary>
      /// Set by OnApplyTemplate, and null if the template has no Rectangle with that name;
      /// MeasureOverride reads it only in Button style.
      /// </summary>
      private Rectangle _partOuterRectangle;

      #region Static Constructor

      static UniformCheckBox()
      {
         // Makes the control look up a style keyed by this type instead of the CheckBox style.
         FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(UniformCheckBox), new FrameworkPropertyMetadata(typeof(UniformCheckBox)));
      }

      #endregion

      #region Dependency Properties

      /// <summary>
      /// Defaults to Box; only the Button value changes how MeasureOverride sizes the control.
      /// </summary>
      public static readonly DependencyProperty ButtonStyleProperty = DependencyProperty.Register("ButtonStyle", typeof(UniformCheckBoxButtonStyle), typeof(UniformCheckBox), new PropertyMetadata(UniformCheckBoxButtonStyle.Box));

      public UniformCheckBoxButtonStyle ButtonStyle
      {
         get { return (UniformCheckBoxButtonStyle)GetValue(ButtonStyleProperty); }
         set { SetValue(ButtonStyleProperty, value); }
      }

      public static readonly DependencyProperty SwitchOffContentProperty = DependencyProperty.Register("SwitchOffContent", typeof(object), typeof(UniformCheckBox), new PropertyMetadata(""));

      public object SwitchOffContent
      {
         get { return GetValue(SwitchOffContentProperty); }
         set { SetValue(SwitchOffContentProperty, value); }
      }

      public static readonly DependencyProperty SwitchOnContentProperty = DependencyProperty.Register("SwitchOnContent", typeof(object), typeof(UniformCheckBox), new PropertyMetadata(""));

      public object SwitchOnContent
      {
         get { return GetValue(SwitchOnContentProperty); }
         set { SetValue(SwitchOnContentProperty, value); }
      }

      public static readonly DependencyProperty IsSwitchFillAlwaysOnProperty = DependencyProperty.Register("IsSwitchFillAlwaysOn", typeof(bool), typeof(UniformCheckBox), new PropertyMetadata(false));

      public bool IsSwitchFillAlwaysOn
      {
         get { return (bool)GetValue(IsSwitchFillAlwaysOnProperty); }
         set { SetValue(IsSwitchFillAlwaysOnProperty, value); }
      }

      public static readonly DependencyProperty IsInActionBarProperty = DependencyProperty.Register("IsInActionBar", typeof(bool), typeof(UniformCheckBox), new PropertyMetadata(false));

      public bool IsInActionBar
      {
         get { return (bool)GetValue(IsInActionBarProperty); }
         set { SetValue(IsInActionBarProperty, value); }
      }

      public static readonly DependencyProperty HelpTextProperty = DependencyProperty.Register("HelpText", typeof(string), typeof(UniformCheckBox), new PropertyMetadata(null, OnHelpTextPropertyChanged));

      /// <summary>
      /// The key lets this class set HasHelpText while callers can only read it.
      /// </summary>
      public static readonly DependencyPropertyKey HasHelpTextPropertyKey = DependencyProperty.RegisterReadOnly("HasHelpText", typeof(bool), typeof(UniformCheckBox), new FrameworkPropertyMetadata());

      /// <summary>
      /// HasHelpText is true only for text with a non-whitespace character, so "  ", "" and null
      /// all give false.
      /// </summary>
      private void OnHelpTextPropertyChanged(object newValue)
      {
         string newStringValue = (string)newValue;

         SetValue(HasHelpTextPropertyKey, !string.IsNullOrWhiteSpace(newStringValue));
      }

      /// <summary>
      /// Static change callback registered on HelpTextProperty; it forwards the new value to the
      /// instance overload.
      /// </summary>
      private static void OnHelpTextPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
      {
         ((UniformCheckBox)d).OnHelpTextPropertyChanged(e.NewValue);
      }

      public string HelpText
      {
         get { return (string)GetValue(HelpTextProperty); }
         set { SetValue(HelpTextProperty, value); }
      }

      public bool HasHelpText
      {
         get { return (bool)GetValue(HasHelpTextPropertyKey.DependencyProperty); }
      }

      public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(UniformCheckBox), new PropertyMetadata(false));

      public bool IsReadOnly
      {
         get { return (bool)GetValue(IsReadOnlyProperty); }
         set { SetValue(IsReadOnlyProperty, value); }
      }

      #endregion

      #region Override Event Handlers

      protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
      {
         if (IsReadOnly)
         {
            // Mark the event as handled to avoid control changing state
            e.Handled = true;
         }

         base.OnPreviewMouseDown(e);
      }

      protected override void OnKeyDown(KeyEventArgs e)
      {
         // Don't do anything - the KeyUp event handler will take care of changing the check state.
         // Setting e.Handled = true causes the space bar click not to work at all.
      }

      /// <summary>
      /// Base OnKeyUp is never called, so the only keyboard toggle is the OnClick below. The
      /// modifier test masks Alt and Control: Alt alone gives Alt and is skipped, while Ctrl+Space
      /// or Ctrl+Alt+Space still toggles.
      /// </summary>
      protected override void OnKeyUp(KeyEventArgs e)
      {
         // Space bar will toggle the check state of the check box
         // (But a combination of ALT-SPACE should be reserved for the system menu)
         if ((e.Key == Key.Space) && (!IsReadOnly) &&
             ((Keyboard.Modifiers & (ModifierKeys.Alt | ModifierKeys.Control)) != ModifierKeys.Alt))
         {
            OnClick();
            e.Handled = true;
         }
      }

      /// <summary>
      /// In Button style with a FrameworkElement as content, the size is the rectangle beside the
      /// content plus padding. Example: a 16x16 rectangle, 40x20 content and padding 2 on every
      /// side give a width of 16+40+2+2=60 and a height of max(16,20)+2+2=24. The incoming
      /// constraint does not limit this result.
      /// </summary>
      protected override Size MeasureOverride(Size constraint)
      {
         if (ButtonStyle == UniformCheckBoxButtonStyle.Button)
         {
            // Content that is not a FrameworkElement, such as a plain string, falls through to the
            // base measure.
            FrameworkElement contentVisual = Content as FrameworkElement;

            if (contentVisual != null)
            {
               Size infiniteSize = new Size(double.MaxValue, double.MaxValue);

               // Measure the content to get its desired size
               contentVisual.Measure(infiniteSize);

               _partOuterRectangle.Measure(infiniteSize);

               // Uses the rectangle's Width and Height properties rather than its DesiredSize.
               double width = _partOuterRectangle.Width + contentVisual.DesiredSize.Width + Padding.Left + Padding.Right;
               double height = Math.Max(_partOuterRectangle.Height, contentVisual.DesiredSize.Height) + Padding.Top + Padding.Bottom;

               return new Size(width, height);
            }
         }

         return base.MeasureOverride(constraint);
      }

      public override void OnApplyTemplate()
      {
         base.OnApplyTemplate();

         _partOuterRectangle = GetTemplateChild("PART_OuterRectangle") as Rectangle;
      }


      #endregion Override Event Handlers
   }
}
