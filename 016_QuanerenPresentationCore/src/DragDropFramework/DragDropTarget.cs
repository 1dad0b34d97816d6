using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Interactivity;
using System.Windows.Markup;
using Quaneren.Presentation.Core.DragDropFramework.Conditions;
using Quaneren.Presentation.Core.Triggers;

namespace Quaneren.Presentation.Core.DragDropFramework
{
	/// <summary>
	/// Behavior that switches its associated element into a "show" state and applies EnterSetters
	/// when a shared drag matches every guard, and reverts with ExitSetters when feedback ends for
	/// a matching group.
	/// </summary>
	[ContentProperty("Conditions"), System.ComponentModel.DefaultProperty("Conditions")]
	public class DragDropTarget : Behavior<FrameworkElement>
	{
		#region Dependency Properties

		public static readonly DependencyProperty
			DropDataTypeProperty = DependencyProperty.Register("DropDataType", typeof (Type), typeof (DragDropTarget),
				new PropertyMetadata(null));

		public static readonly DependencyProperty DropEffectsProperty =
			DependencyProperty.Register("DropEffects", typeof (DragDropEffects), typeof (DragDropTarget),
				new PropertyMetadata(DragDropEffects.None));

		public static readonly DependencyProperty GroupNameProperty =
			DependencyProperty.Register("GroupName", typeof (object), typeof (DragDropTarget),
				new PropertyMetadata(null));

		public static readonly DependencyProperty TargetStatesGroupProperty =
			DependencyProperty.Register("TargetStatesGroup", typeof (FrameworkElement), typeof (DragDropTarget),
				new PropertyMetadata(null));

		public static readonly DependencyProperty TargetShowStateNameProperty =
			DependencyProperty.Register("TargetShowStateName", typeof (string), typeof (DragDropTarget),
				new PropertyMetadata(null));

		public static readonly DependencyProperty TargetHideStateNameProperty =
			DependencyProperty.Register("TargetHideStateName", typeof (string), typeof (DragDropTarget),
				new PropertyMetadata(null));

		public static readonly DependencyProperty UseTransitionsProperty =
			DependencyProperty.Register("UseTransitions", typeof (bool), typeof (DragDropTarget),
				new PropertyMetadata(false));

		public static readonly DependencyProperty ConditionsProperty =
			DependencyProperty.Register("Conditions", typeof (Collection<TriggerCondition>), typeof (DragDropTarget),
				new FrameworkPropertyMetadata(null));

		public static readonly DependencyProperty EnterSettersProperty = DependencyProperty.Register("EnterSetters",
			typeof (Collection<Setter>), typeof (DragDropTarget),
			new PropertyMetadata(null));

		public static readonly DependencyProperty ExitSettersProperty = DependencyProperty.Register("ExitSetters",
			typeof (Collection<Setter>), typeof (DragDropTarget), new PropertyMetadata(null));

		public Type DropDataType
		{
			get { return (Type) GetValue(DropDataTypeProperty); }
			set { SetValue(DropDataTypeProperty, value); }
		}

		public DragDropEffects DropEffects
		{
			get { return (DragDropEffects) GetValue(DropEffectsProperty); }
			set { SetValue(DropEffectsProperty, value); }
		}

		public object GroupName
		{
			get { return GetValue(GroupNameProperty); }
			set { SetValue(GroupNameProperty, value); }
		}

		public FrameworkElement TargetStatesGroup
		{
			get { return (FrameworkElement) GetValue(TargetStatesGroupProperty); }
			set { SetValue(TargetStatesGroupProperty, value); }
		}

		public string TargetShowStateName
		{
			get { return (string) GetValue(TargetShowStateNameProperty); }
			set { SetValue(TargetShowStateNameProperty, value); }
		}

		public string TargetHideStateName
		{
			get { return (string) GetValue(TargetHideStateNameProperty); }
			set { SetValue(TargetHideStateNameProperty, value); }
		}

		public bool UseTransitions
		{
			get { return (bool) GetValue(UseTransitionsProperty); }
			set { SetValue(UseTransitionsProperty, value); }
		}

		public Collection<TriggerCondition> Conditions
		{
			get { return (Collection<TriggerCondition>) GetValue(ConditionsProperty); }
			set { SetValue(ConditionsProperty, value); }
		}

		public Collection<Setter> EnterSetters
		{
			get { return (Collection<Setter>) GetValue(EnterSettersProperty); }
			set { SetValue(EnterSettersProperty, value); }
		}

		public Collection<Setter> ExitSetters
		{
			get { return (Collection<Setter>) GetValue(ExitSettersProperty); }
			set { SetValue(ExitSettersProperty, value); }
		}

		#endregion

		#region Private Fields

		private bool _inShowState;

		#endregion

		#region Interface

		public DragDropTarget()
		{
			Conditions = new Collection<TriggerCondition>();
			EnterSetters = new Collection<Setter>();
			ExitSetters = new Collection<Setter>();
		}

		#endregion

		#region Private Methods

		private bool HasMatchingGroupName(object groupName)
		{
			// A null GroupName on this target matches every group; otherwise the group must
			// compare equal.
			return GroupName == null || GroupName.Equals(groupName);
		}

		private bool CancelFeedbackCheck1(FeedbackSharedEventArgs e)
		{
			return !HasMatchingGroupName(e.GroupName);
		}

		private bool CancelFeedbackCheck2(FeedbackSharedEventArgs e)
		{
			// Exact type match only: a subclass of DropDataType does not count, and a null
			// DropDataType never matches because the event always carries a type.
			return e.DropDataType != DropDataType;
		}

		private bool CancelFeedbackCheck3(FeedbackSharedEventArgs e)
		{
			// At least one effect flag must overlap; the default None never overlaps, so
			// DropEffects must be set for the target to react.
			return (e.Effects & DropEffects) == 0;
		}

		private bool CancelFeedbackCheck4(FeedbackSharedEventArgs e)
		{
			// Conditions receive the drop data, not drag event arguments, so conditions that
			// expect DragEventArgs fail here and block the feedback.
			return Conditions.Any(c => !c.TestCondition(e.DropData));
		}

		private bool CancelFeedbackCheck5()
		{
			// Blocks re-entry while already shown, so repeated FeedbackShared events do not
			// reapply the setters until FeedbackEnded resets the flag.
			return _inShowState;
		}

		/// <summary>
		/// Setter values written as StaticResource or DynamicResource markup are resolved by key
		/// against the target element; any other value returns null and is used directly.
		/// </summary>
		private static object TryGetResourceKey(object value)
		{
			var dynamicValue = value as DynamicResourceExtension;
			if (dynamicValue != null)
			{
				//Return the resource key
				return dynamicValue.ResourceKey;
			}
			var staticValue = value as StaticResourceExtension;
			if (staticValue != null)
			{
				//Return the resource key
				return staticValue.ResourceKey;
			}
			return null;
		}

		#endregion

		#region Event Handlers

		private void DragDropService_FeedbackShared(object sender, FeedbackSharedEventArgs e)
		{
			//If any guard fails we should cancel the evaluation
			if (new[]
			{
				CancelFeedbackCheck1(e),
				CancelFeedbackCheck2(e),
				CancelFeedbackCheck3(e),
				CancelFeedbackCheck4(e),
				CancelFeedbackCheck5()
			}.Any(s => s))
			{
				return;
			}

			//Alter visual states
			if (TargetStatesGroup != null && !string.IsNullOrWhiteSpace(TargetShowStateName))
			{
				VisualStateManager.GoToElementState(TargetStatesGroup, TargetShowStateName, UseTransitions);
			}
			foreach (Setter setter in EnterSetters)
			{
				//Find the framework element
				var element = AssociatedObject.FindName(setter.TargetName) as FrameworkElement;
				if (element == null)
				{
					// On enter, a setter naming an unknown element throws, whereas the exit path
					// silently skips it.
					throw new NotSupportedException("Unable to find element with name: " + setter.TargetName);
				}
				//If it doesn't match a static or dynamic resource it's a value we can just use as is.
				object resourceKey = TryGetResourceKey(setter.Value);
				// A resource key that cannot be resolved clears the property to UnsetValue instead
				// of leaving the markup object as the value.
				object result = resourceKey == null ? setter.Value : (element.TryFindResource(resourceKey) ?? DependencyProperty.UnsetValue);
				element.SetValue(setter.Property, result);
			}

			// Set only after every setter has been applied, so an exception above leaves the
			// target able to try again.
			_inShowState = true;
		}

		private void DragDropService_FeedbackEnded(object sender, DragDropServiceEventArgs e)
		{
			// Only the group is checked here, so every target in the group runs its exit setters
			// even if it never entered the show state.
			if (!HasMatchingGroupName(e.GroupName))
			{
				return;
			}

			//Alter visual states
			if (TargetStatesGroup != null && !string.IsNullOrWhiteSpace(TargetHideStateName))
			{
				VisualStateManager.GoToElementState(TargetStatesGroup, TargetHideStateName, UseTransitions);
			}
			foreach (Setter setter in ExitSetters)
			{
				//Find the framework element
				var element = AssociatedObject.FindName(setter.TargetName) as FrameworkElement;
				if (element == null)
				{
					// An unknown element is skipped and the remaining setters still run.
					continue;
				}
				//If it doesn't match a static or dynamic resource it's a value we can just use as is.
				object resourceKey = TryGetResourceKey(setter.Value);
				object result = resourceKey == null ? setter.Value : (element.TryFindResource(resourceKey) ?? DependencyProperty.UnsetValue);
				element.SetValue(setter.Property, result);
			}

			_inShowState = false;
		}

		#endregion

		#region Attaching/Detaching

		/// <summary>
		/// Replaces a binding with a new binding that uses the same path and takes the associated
		/// element's DataContext as its Source; every other binding setting is lost.
		/// </summary>
		private void RebindWithAssociatedDataContext(DependencyObject dependencyObject, DependencyProperty dependencyProperty)
		{
			//Check if we have a binding on the dependency property
			Binding binding = BindingOperations.GetBinding(dependencyObject, dependencyProperty);
			if (binding == null)
			{
				//No binding so nothing further to do
				return;
			}
			//Remove the existing binding
			BindingOperations.ClearBinding(dependencyObject, dependencyProperty);
			//Create an equivalent binding except use the dataContext of the attached visual element
			var bindingToSolidColor = new Binding(binding.Path.Path)
			{
				Source = AssociatedObject.DataContext
			};
			BindingOperations.SetBinding(dependencyObject, dependencyProperty, bindingToSolidColor);
		}

		private void RebindAllConditionsWithAssociatedDataContext()
		{
			//Test every condition property to see if we can substitute the data context with the visual elements
			foreach (TriggerCondition condition in Conditions)
			{
				//For each condition determine if if it needs to test for rebinding
				foreach (DependencyProperty dependencyProperty in GetRebindableDependencyProperties(condition))
				{
					RebindWithAssociatedDataContext(condition, dependencyProperty);
				}
			}
		}

		/// <summary>
		/// Only these condition types and properties are rebound; bindings on other conditions keep
		/// their own source.
		/// </summary>
		private static IEnumerable<DependencyProperty> GetRebindableDependencyProperties(TriggerCondition condition)
		{
			//Find any condition types which we should allow rebinds to occur
			if (condition is CollectionExcludesCondition)
			{
				yield return CollectionExcludesCondition.CollectionProperty;
			}
			if (condition is BooleanStateCondition)
			{
				yield return BooleanStateCondition.StateProperty;
				yield return BooleanStateCondition.StateValueProperty;
			}
		}

		private void AssociatedObject_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			//Test every condition property to see if we can substitute the data context with the visual elements
			RebindAllConditionsWithAssociatedDataContext();
		}

		/// <summary>
		/// Subscriptions are made on Loaded and removed on Unloaded, so the singleton service holds
		/// no reference to an unloaded element.
		/// </summary>
		private void AssociatedObject_Loaded(object sender, RoutedEventArgs e)
		{
			//Rebind when the data context changes or if we have a data context available when loaded
			if (AssociatedObject.DataContext != null)
			{
				//Test every condition property to see if we can substitute the data context with the visual elements
				RebindAllConditionsWithAssociatedDataContext();
			}
			AssociatedObject.DataContextChanged += AssociatedObject_DataContextChanged;
			DragDropService.Default.FeedbackShared += DragDropService_FeedbackShared;
			DragDropService.Default.FeedbackEnded += DragDropService_FeedbackEnded;
		}

		private void AssociatedObject_Unloaded(object sender, RoutedEventArgs e)
		{
			AssociatedObject.DataContextChanged -= AssociatedObject_DataContextChanged;
			DragDropService.Default.FeedbackShared -= DragDropService_FeedbackShared;
			DragDropService.Default.FeedbackEnded -= DragDropService_FeedbackEnded;
		}

		protected override void OnAttached()
		{
			base.OnAttached();

			AssociatedObject.Loaded += AssociatedObject_Loaded;
			AssociatedObject.Unloaded += AssociatedObject_Unloaded;
		}

		protected override void OnDetaching()
		{
			AssociatedObject.Loaded -= AssociatedObject_Loaded;
			AssociatedObject.Unloaded -= AssociatedObject_Unloaded;
			base.OnDetaching();
		}

		#endregion
	}
}
