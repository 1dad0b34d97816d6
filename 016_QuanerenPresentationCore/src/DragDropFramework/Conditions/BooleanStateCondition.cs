/*
 * Passes when the bindable State equals StateValue and ignores the tested parameter; both default
 * to false, so an unset condition passes.
 */
using System.Windows;

namespace Quaneren.Presentation.Core.DragDropFramework.Conditions
{
	public class BooleanStateCondition : Triggers.TriggerCondition
	{
		#region Dependency Properties

		public static readonly DependencyProperty StateProperty = DependencyProperty.Register("State", typeof(bool),
			 typeof(BooleanStateCondition), new PropertyMetadata(false));

		public static readonly DependencyProperty StateValueProperty = DependencyProperty.Register("StateValue", typeof(bool), 
			typeof(BooleanStateCondition), new PropertyMetadata(false));

		[System.ComponentModel.Bindable(true)]
		public bool State
		{
			get { return (bool)GetValue(StateProperty); }
			set { SetValue(StateProperty, value); }
		}

		public bool StateValue
		{
			get { return (bool)GetValue(StateValueProperty); }
			set { SetValue(StateValueProperty, value); }
		}

		#endregion

		#region Interface

		/// <summary>
		/// Freezable cloning starts from this empty instance.
		/// </summary>
		protected override Freezable CreateInstanceCore()
		{
			return new BooleanStateCondition();
		}

		public override bool TestCondition(object parameter)
		{
			// Example: State bound to true with StateValue left false fails; setting StateValue to
			// true makes it pass.
			return State == StateValue;
		}

		#endregion
	}
}
