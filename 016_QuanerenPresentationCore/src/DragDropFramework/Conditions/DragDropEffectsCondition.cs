/*
 * Passes when the tested parameter is a DragEventArgs whose Effects share at least one flag with
 * the configured Effects.
 */
using System.Windows;
using Quaneren.Presentation.Core.Triggers;

namespace Quaneren.Presentation.Core.DragDropFramework.Conditions
{
	public class DragDropEffectsCondition : TriggerCondition
	{
		#region Dependency Properties

		public static readonly DependencyProperty EffectsProperty =
			DependencyProperty.Register("Effects", typeof (DragDropEffects), typeof (DragDropEffectsCondition),
				new PropertyMetadata(DragDropEffects.None));

		[System.ComponentModel.Bindable(true)]
		public DragDropEffects Effects
		{
			get { return (DragDropEffects) GetValue(EffectsProperty); }
			set { SetValue(EffectsProperty, value); }
		}

		#endregion

		#region Interface

		protected override Freezable CreateInstanceCore()
		{
			return new DragDropEffectsCondition();
		}

		public override bool TestCondition(object parameter)
		{
			var e = parameter as DragEventArgs;
			// Example: Effects Copy|Move against an event that allows Move passes; with the
			// default None the AND is zero, so the condition fails.
			return e != null && (e.Effects & Effects) != 0;
		}

		#endregion
	}
}
