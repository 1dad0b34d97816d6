/*
 * Selects all the text in a TextBox whenever it gains keyboard focus. The behavior can be attached
 * directly or through the attached bool SelectAllOnKeyboardFocus. That property's change handler
 * passes the TextBox, the behavior type and the getter to BooleanPropertyBehaviorHelper.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace Quaneren.Presentation.Core.Behaviors
{
	public class SelectAllOnKeyboardFocusTextBoxBehavior : Behavior<TextBox>
	{
		/// <summary>
		/// Runs on every keyboard focus gain, whether focus arrives by mouse, Tab or code.
		/// </summary>
		private static void TextBox_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
		{
			((TextBox)sender).SelectAll();
		}

		protected override void OnAttached()
		{
			base.OnAttached();

			AssociatedObject.GotKeyboardFocus += TextBox_GotKeyboardFocus;
		}

		protected override void OnDetaching()
		{
			base.OnDetaching();

			AssociatedObject.GotKeyboardFocus -= TextBox_GotKeyboardFocus;
		}
	}

	public static class SelectAllOnKeyboardFocusTextBoxProperty
	{
		/// <summary>
		/// Defaults to false. Each change of value runs the handler below.
		/// </summary>
		public static readonly DependencyProperty SelectAllOnKeyboardFocusProperty = DependencyProperty.RegisterAttached("SelectAllOnKeyboardFocus",
			typeof(bool), typeof(SelectAllOnKeyboardFocusTextBoxProperty), new UIPropertyMetadata(false,
				OnPropertySelectAllOnKeyboardFocusChanged));

		private static void OnPropertySelectAllOnKeyboardFocusChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			// Targets that are not TextBoxes are ignored, so the property has no effect elsewhere.
			if (!(obj is TextBox))
			{
				return;
			}

			// The getter is passed so the helper can read the current value for this TextBox.
			BooleanPropertyBehaviorHelper.OnPropertyChanged(obj, typeof(SelectAllOnKeyboardFocusTextBoxBehavior), GetSelectAllOnKeyboardFocus);
		}

		public static bool GetSelectAllOnKeyboardFocus(DependencyObject obj)
		{
			return (bool)obj.GetValue(SelectAllOnKeyboardFocusProperty);
		}

		public static void SetSelectAllOnKeyboardFocus(DependencyObject obj, bool value)
		{
			obj.SetValue(SelectAllOnKeyboardFocusProperty, value);
		}
	}
}
