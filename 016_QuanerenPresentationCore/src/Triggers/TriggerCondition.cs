/*
 * Base for conditions that the trigger behaviors test against the event parameter.
 */
using System.Windows;

namespace Quaneren.Presentation.Core.Triggers
{
	public abstract class TriggerCondition : Freezable
	{
		public abstract bool TestCondition(object parameter);
	}
}
