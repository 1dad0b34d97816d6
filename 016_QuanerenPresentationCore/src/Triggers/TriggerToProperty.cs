/*
 * Event-to-command behavior that writes Value into Property when its event fires. The command runs
 * first, but only if one is set. When Condition is set it must accept the event parameter before
 * anything is written. Property binds two-way, so the written value flows into whatever source it
 * is bound to.
 */
using GalaSoft.MvvmLight.Command;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;

namespace Quaneren.Presentation.Core.Triggers
{
	/// <summary>
	/// A condition written as the element's XAML child is assigned to Condition.
	/// </summary>
	[ContentProperty("Condition")]
	public class TriggerToProperty : EventToCommand
	{
		#region DependencyProperties

		/// <summary>
		/// PropertyChanged as the update trigger pushes each assignment to the source at once
		/// rather than on focus loss.
		/// </summary>
		public static readonly DependencyProperty PropertyProperty =
			DependencyProperty.Register(
				nameof(Property),
				typeof(object),
				typeof(TriggerToProperty),
				new FrameworkPropertyMetadata(null)
				{
					BindsTwoWayByDefault = true,
					DefaultUpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
				});

		public static readonly DependencyProperty ValueProperty =
			DependencyProperty.Register(
				nameof(Value),
				typeof(object),
				typeof(TriggerToProperty),
				new PropertyMetadata(null));

		public static readonly DependencyProperty ConditionProperty =
			DependencyProperty.Register(
				nameof(Condition),
				typeof(TriggerCondition),
				typeof(TriggerToProperty),
				new PropertyMetadata(null));

		#endregion

		#region Properties

		[Bindable(true, BindingDirection.TwoWay)]
		public object Property
		{
			get => GetValue(PropertyProperty);
			set => SetValue(PropertyProperty, value);
		}

		public object Value
		{
			get => GetValue(ValueProperty);
			set => SetValue(ValueProperty, value);
		}

		public TriggerCondition Condition
		{
			get => (TriggerCondition)GetValue(ConditionProperty);
			set => SetValue(ConditionProperty, value);
		}

		/// <summary>
		/// Redeclared so Invoke can test for a missing command before calling the base.
		/// </summary>
		public ICommand Command
		{
			get => (ICommand)GetValue(CommandProperty);
			set => SetValue(CommandProperty, value);
		}

		#endregion

		#region Overrides of EventToCommand

		protected override void OnAttached()
		{
			base.OnAttached();
			PassEventArgsToCommand = true;
		}

		protected override void Invoke(object parameter)
		{
			// With no command set, the base invocation is skipped entirely.
			if (Command != null)
			{
				base.Invoke(parameter);
			}

			// A null Condition counts as passing, so Value is written on every event.
			if (Condition != null)
			{
				if (!Condition.TestCondition(parameter))
				{
					return;
				}
			}

			// While Property has no local value or binding, no value is written. Property binds
			// two-way by default, so the assignment goes back to the bound source.
			if (ReadLocalValue(PropertyProperty) != DependencyProperty.UnsetValue)
			{
				Property = Value;
			}
		}

		#endregion
	}
}
