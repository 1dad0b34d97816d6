/*
 * Passes when the tested parameter is absent from the bound Collection, comparing with each
 * collection item's Equals. ParameterModelHint chooses whether the parameter is one element or,
 * with Collection, a sequence that passes when at least one of its items is missing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Quaneren.Presentation.Core.Triggers;

namespace Quaneren.Presentation.Core.DragDropFramework.Conditions
{
	public class CollectionExcludesCondition : TriggerCondition
	{

		#region Dependency Properties

		public static readonly DependencyProperty ParameterModelHintProperty = DependencyProperty.Register("ParameterModelHint",
			typeof (ParameterModelHint), typeof (CollectionExcludesCondition),
			new PropertyMetadata(ParameterModelHint.Element));

		public static readonly DependencyProperty CollectionProperty = DependencyProperty.Register("Collection",
			typeof (IEnumerable), typeof (CollectionExcludesCondition),
			new PropertyMetadata(null));

		[System.ComponentModel.Bindable(true)]
		public IEnumerable Collection
		{
			get { return (IEnumerable) GetValue(CollectionProperty); }
			set { SetValue(CollectionProperty, value); }
		}

		public ParameterModelHint ParameterModelHint
		{
			get { return (ParameterModelHint) GetValue(ParameterModelHintProperty); }
			set { SetValue(ParameterModelHintProperty, value); }
		}

		#endregion

		#region Interface

		protected override Freezable CreateInstanceCore()
		{
			return new CollectionExcludesCondition();
		}

		public override bool TestCondition(object parameter)
		{
			// An unbound collection makes the condition fail rather than pass.
			if (Collection == null)
			{
				return false;
			}
			// Snapshots the sequence once so the repeated lookups below do not enumerate it again.
			List<object> collection = Collection.Cast<object>().ToList();
			switch (ParameterModelHint)
			{
				case ParameterModelHint.Element:
					return !collection.Any(i => i.Equals(parameter));
				case ParameterModelHint.Collection:
					var list = parameter as IEnumerable;
					if (list != null)
					{
						// Example: Collection {a, b} with parameter {a, c} passes because c is
						// missing; {a, b} fails; an empty list fails because Any finds nothing. A
						// string parameter counts as a sequence of chars here.
						return
							list.Cast<object>().Any(
								item => !collection.Any(i => i.Equals(item)));
					}
					// A parameter that is not enumerable falls back to the single-element test.
					return !collection.Any(i => i.Equals(parameter));
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		#endregion
	}
}
