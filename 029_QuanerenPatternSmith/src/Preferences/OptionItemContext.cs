/*
 * Base for entries in the options list: subclasses supply a header, may be header-only and may
 * react to activation; the window context saves an entry only when CallSaveOptionContent is true.
 */
using System.Windows;
using Quaneren.Core;
using Quaneren.Core.Serialization;


namespace Quaneren.PatternSmith.Preferences
{
	public abstract class OptionItemContext : ObservableObject
	{
		public abstract string Header { get; }

		public virtual bool IsHeaderOnly => false;

		public virtual void SaveOptionContent() { }

		public virtual bool CallSaveOptionContent => false;

		public virtual void Activate() { }
		public virtual void Deactivate() { }

		public virtual Visibility ImageVisibility { get; } = Visibility.Collapsed;
	}
}
