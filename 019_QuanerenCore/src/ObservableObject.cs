using System;
using System.Diagnostics;
using System.Linq.Expressions;
using System.Reflection;
using System.Windows;
using System.ComponentModel;
using System.Collections.Generic;

using System.Windows.Threading;
using System.Runtime.Serialization;
using System.Diagnostics.Contracts;

namespace Quaneren.Core
{
	/// <summary>
	/// Base class for all parameter objects.  Only properties can be used in the data-binding to the UI controls (Textblocks could not bind to a private field).
	/// </summary>


	[DataContract(Namespace = "http://quaneren.com/xml", IsReference = true),  Obfuscation(Exclude = true), Serializable]
	public abstract class ObservableObject : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Calls are removed outside DEBUG builds. In a debug build, an unknown non-empty name
		/// breaks into the debugger and then throws.
		/// </summary>
		[Conditional("DEBUG")]
		[DebuggerStepThrough]
		public void VerifyPropertyName(string propertyName)
		{
			// Verify that the property name matches a real,
			// public, instance property on this object.

			Type type = GetType();

			if (!string.IsNullOrEmpty(propertyName) && type.GetProperty(propertyName) == null)
			{
				Debugger.Break();

				throw new ArgumentException("Property not found", propertyName);
			}
		}

		/// <summary>
		/// An empty property name tells WPF bindings that every property may have changed.
		/// </summary>
		protected virtual void RaisePropertyChanged()
		{
			this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(string.Empty));
		}

		/// <summary>
		/// Raises PropertyChanged for the named property; an empty name tells WPF bindings that every
		/// property may have changed.
		/// </summary>
		protected virtual void RaisePropertyChanged(string propertyName)
		{
			this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		/// <summary>
		/// Raises the PropertyChanged event if needed.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="propertyExpression">A lambda expression like 'n => n.PropertyName'.</param>
		protected virtual void RaisePropertyChanged<T>(Expression<Func<T>> propertyExpression)
		{
			// Only a member access such as () => Name yields a name. Any other lambda body, or
			// null, raises nothing.
			if (propertyExpression?.Body is MemberExpression y)
				this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(y.Member.Name));
		}

		protected void DispatchPropertyChanged<T>(Expression<Func<T>> propertyExpression)
		{
			// Posts the notification to the UI dispatcher and returns at once. With no current
			// Application, nothing is raised.
			System.Windows.Application.Current?.Dispatcher?.BeginInvoke(new Action(() => this.RaisePropertyChanged(propertyExpression)));
		}

		/// <summary>
		/// The field is written at once on the calling thread. Only the notification is deferred to
		/// the dispatcher.
		/// </summary>
		protected void DispatchSet<T>(Expression<Func<T>> propertyExpression, ref T field, T newValue)
		{
			if (EqualityComparer<T>.Default.Equals(field, newValue))
				return;

			field = newValue;
			DispatchPropertyChanged (propertyExpression);
		}

		/// <summary>
		/// Returns true only when the value differed and was stored, so callers can act on real
		/// changes alone.
		/// </summary>
		protected bool Set<T>(Expression<Func<T>> propertyExpression, ref T field, T newValue)
		{
			if (EqualityComparer<T>.Default.Equals(field, newValue))
				return false;

			field = newValue;
			if (propertyExpression?.Body is MemberExpression y)
				this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(y.Member.Name));
			return true;
		}

		/// <summary>
		/// Cleans up remaining event handlers and references to original objects that are no longer needed and might cause memory leaks.
		/// </summary>
		public virtual void Cleanup()
		{
		}

		public virtual void OnThemeChanged()
		{
		}

		public virtual Visibility GetVisibility(bool state)
		{
			if (state == false) return Visibility.Collapsed;
			return Visibility.Visible;
		}

		public virtual Visibility GetHiddenVisibility(bool state)
		{
			return state == false ? Visibility.Hidden : Visibility.Visible;
		}
	}
}
