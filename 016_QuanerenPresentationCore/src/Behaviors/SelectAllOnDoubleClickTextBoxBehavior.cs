/*
 * Selects all the text in a TextBox when it is double-clicked. The behavior can be attached
 * directly or through the attached bool SelectAllOnDoubleClick. That property's change handler
 * passes the TextBox, the behavior type and the getter to BooleanPropertyBehaviorHelper.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace Quaneren.Presentation.Core.Behaviors
{
	public class SelectAllOnDoubleClickTextBoxBehavior : Behavior<TextBox>
	{
		private static void TextBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			((TextBox)sender).SelectAll();
		}

		protected override void OnAttached()
		{
			base.OnAttached();

			AssociatedObject.MouseDoubleClick += TextBox_MouseDoubleClick;
		}

		protected override void OnDetaching()
		{
			base.OnDetaching();

			AssociatedObject.MouseDoubleClick -= TextBox_MouseDoubleClick;
		}
	}

	public static class SelectAllOnDoubleClickTextBoxProperty
	{
		/// <summary>
		/// Defaults to false. Each change of value runs the handler below.
		/// </summary>
		public static readonly DependencyProperty SelectAllOnDoubleClickProperty = DependencyProperty.RegisterAttached("SelectAllOnDoubleClick",
			typeof(bool), typeof(SelectAllOnDoubleClickTextBoxProperty), new UIPropertyMetadata(false,
				OnPropertyDisableSpacebarChanged));

		private static void OnPropertyDisableSpacebarChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			// Targets that are not TextBoxes are ignored, so setting the property on them has no
			// effect.
			if (!(obj is TextBox))
			{
				return;
			}

			// The getter is passed so the helper can read the current value for this TextBox.
			BooleanPropertyBehaviorHelper.OnPropertyChanged(obj, typeof(SelectAllOnDoubleClickTextBoxBehavior), GetSelectAllOnDoubleClick); 
		}

		public static bool GetSelectAllOnDoubleClick(DependencyObject obj)
		{
			return (bool)obj.GetValue(SelectAllOnDoubleClickProperty);
		}

		public static void SetSelectAllOnDoubleClick(DependencyObject obj, bool value)
		{
			obj.SetValue(SelectAllOnDoubleClickProperty, value);
		}
	}
}
