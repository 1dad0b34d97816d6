/*
 * Passes when the dragged data offers a format for one of the listed types, and falls back to the
 * single Type property when the list is empty. The list is the XAML content property, so child
 * Type entries fill it. Any parameter that is not a DragEventArgs fails.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Quaneren.Presentation.Core.Triggers;

namespace Quaneren.Presentation.Core.DragDropFramework.Conditions
{
	[System.Windows.Markup.ContentProperty("TypesCollection")]
	public class DragDropTypeCondition : TriggerCondition
	{
		#region Dependency Properties

		public static readonly DependencyProperty TypeProperty = DependencyProperty.Register("Type",
			typeof (Type), typeof (DragDropTypeCondition),
			new PropertyMetadata(null));

		public static readonly DependencyProperty TypesCollectionProperty =
			DependencyProperty.Register("TypesCollection", typeof (Collection<Type>), typeof (DragDropTypeCondition),
				new PropertyMetadata(null));

		[System.ComponentModel.Bindable(true)]
		public Type Type
		{
			get { return (Type) GetValue(TypeProperty); }
			set { SetValue(TypeProperty, value); }
		}

		public Collection<Type> TypesCollection
		{
			get { return (Collection<Type>) GetValue(TypesCollectionProperty); }
			set { SetValue(TypesCollectionProperty, value); }
		}

		#endregion

		#region Interface

		public DragDropTypeCondition()
		{
			// Gives each instance its own empty list, so XAML content can be added without first
			// assigning a collection.
			TypesCollection = new Collection<Type>();
		}

		protected override Freezable CreateInstanceCore()
		{
			return new DragDropTypeCondition();
		}

		public override bool TestCondition(object parameter)
		{
			var e = parameter as DragEventArgs;
			if (e == null)
			{
				return false;
			}
			// A non-empty list takes precedence, and Type is then ignored even if it is set.
			if ((TypesCollection != null) && TypesCollection.Any())
			{
				return TypesCollection.Any(t => e.Data.GetDataPresent(t));
			}
			// With no list entries and no Type, the condition fails.
			return (Type != null) && e.Data.GetDataPresent(Type);
		}

		#endregion
	}
}
