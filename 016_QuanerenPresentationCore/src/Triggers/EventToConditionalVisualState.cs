/*
 * Event-to-command behavior that, after running its command as usual, switches TargetStatesGroup
 * to the visual state StateName, using transitions. The switch happens only when Condition is set
 * and accepts the event parameter. With no Condition the command still runs but no state changes.
 */
using GalaSoft.MvvmLight.Command;
using System.Windows;
using System.Windows.Markup;

namespace Quaneren.Presentation.Core.Triggers
{
	/// <summary>
	/// A condition written as the element's XAML child is assigned to Condition.
	/// </summary>
	[ContentProperty("Condition")]
	public class EventToConditionalVisualState : EventToCommand
	{
		#region Public Static DependencyProperties

		public static readonly DependencyProperty ConditionProperty =
			DependencyProperty.Register(
				"Condition",
				typeof(TriggerCondition),
				typeof(EventToConditionalVisualState),
				new PropertyMetadata(null));

		/// <summary>
		/// The element whose visual state groups are searched for StateName.
		/// </summary>
		public static readonly DependencyProperty TargetStatesGroupProperty =
			DependencyProperty.Register(
				"TargetStatesGroup",
				typeof(FrameworkElement),
				typeof(EventToConditionalVisualState),
				new PropertyMetadata(null));

		public static readonly DependencyProperty StateNameProperty =
			DependencyProperty.Register(
				"StateName",
				typeof(string),
				typeof(EventToConditionalVisualState),
				new PropertyMetadata(null));

		#endregion

		#region Public Properties

		public TriggerCondition Condition
		{
			get => (TriggerCondition)GetValue(ConditionProperty);
			set => SetValue(ConditionProperty, value);
		}

		public FrameworkElement TargetStatesGroup
		{
			get => (FrameworkElement)GetValue(TargetStatesGroupProperty);
			set => SetValue(TargetStatesGroupProperty, value);
		}

		public string StateName
		{
			get => (string)GetValue(StateNameProperty);
			set => SetValue(StateNameProperty, value);
		}

		#endregion

		#region Overrides of EventToCommand

		protected override void OnAttached()
		{
			base.OnAttached();
			// Makes the bound command receive the event arguments as its parameter.
			PassEventArgsToCommand = true;
		}

		protected override void Invoke(object parameter)
		{
			// The command runs before the condition is tested, so it runs even when the state
			// change is skipped.
			base.Invoke(parameter);

			if (Condition == null)
			{
				return;
			}

			if (!Condition.TestCondition(parameter))
			{
				return;
			}

			// An unknown StateName leaves the state unchanged; the returned success flag is
			// ignored.
			VisualStateManager.GoToElementState(
				TargetStatesGroup,
				StateName,
				true);
		}

		#endregion
	}
}
