/*
 * Trigger that runs its actions when Binding holds an object whose runtime type equals Type
 * exactly. It checks on each change of Binding and again each time a FrameworkElement it is
 * attached to raises Loaded. Instances of derived types do not match.
 */
using System;
using System.Windows;
using System.Windows.Interactivity;

namespace Quaneren.Presentation.Core.Triggers
{
	public class TypeTrigger : TriggerBase<DependencyObject>
	{
		#region Public Static DependencyProperties

		/// <summary>
		/// The change callback runs the type check on every new value.
		/// </summary>
		public static readonly DependencyProperty BindingProperty =
			DependencyProperty.Register(
				nameof(Binding),
				typeof(object),
				typeof(TypeTrigger),
				new PropertyMetadata(
					null,
					OnBindingPropertyChanged));

		public static readonly DependencyProperty TypeProperty =
			DependencyProperty.Register(
				nameof(Type),
				typeof(Type),
				typeof(TypeTrigger),
				new PropertyMetadata(null));

		#endregion

		#region Public Properties

		public object Binding
		{
			get => GetValue(BindingProperty);
			set => SetValue(BindingProperty, value);
		}

		public Type Type
		{
			get => (Type)GetValue(TypeProperty);
			set => SetValue(TypeProperty, value);
		}

		#endregion

		#region Private Methods

		void FrameworkElement_Loaded(object sender, RoutedEventArgs e)
		{
			// Loaded can fire more than once for an element, and each time the actions run again
			// if the type still matches.
			if (Binding == null || Binding.GetType() != Type)
			{
				return;
			}

			InvokeActions(null);
		}

		#endregion

		#region Private Methods [Events]

		private void OnBindingPropertyChanged(object newValue)
		{
			// Exact comparison: a value whose type derives from Type does not match, and a null
			// Type never matches a non-null value.
			if (newValue == null || newValue.GetType() != Type)
			{
				return;
			}

			InvokeActions(null);
		}

		/// <summary>
		/// Static callback required by the metadata; it forwards to the instance method.
		/// </summary>
		private static void OnBindingPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			((TypeTrigger)sender).OnBindingPropertyChanged(e.NewValue);
		}

		#endregion

		#region Overrides of TriggerBase

		protected override void OnAttached()
		{
			base.OnAttached();

			// On other objects only changes of Binding can fire the actions.
			if (!(AssociatedObject is FrameworkElement element))
			{
				return;
			}

			element.Loaded += FrameworkElement_Loaded;
		}

		protected override void OnDetaching()
		{
			if (AssociatedObject is FrameworkElement element)
			{
				element.Loaded -= FrameworkElement_Loaded;
			}

			base.OnDetaching();
		}

		#endregion
	}
}
