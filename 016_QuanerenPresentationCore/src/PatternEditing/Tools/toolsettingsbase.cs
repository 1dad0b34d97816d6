/*
 * Base for tool settings objects. The image is hidden by default, 16 by 16 with an empty name.
 * Settings can contain child settings, and GetChildSettings searches them.
 */
namespace Quaneren.Presentation.Core.PatternEditing.Tools
{
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using System.Linq;
	using System.Reflection;
	using System.Windows;

	using Quaneren.Presentation.Core.Data;

	[Obfuscation(Exclude = true)]
	public abstract class ToolSettingsBase : SettingsBase, IEditorToolSettings
	{
		public virtual string ImageName { get; } = "";
		public virtual int ImageWidth { get; } = 16;
		public virtual int ImageHeight { get; } = 16;
		public virtual Visibility ImageVisibility { get; } = Visibility.Collapsed;

		public abstract string Title { get; }
		public abstract Type ToolType { get; }
		public abstract string Category { get; }
		public virtual int CategoryNumber => 0;
		public bool HasView => true;

		public virtual IEnumerable<IEditorToolSettings> ChildSettingsCollection
		{
			get { yield break; }
		}

		/// <summary>
		/// First looks at direct children for the exact type T. If none matches, it searches each
		/// child's own children in order and returns the first non-null result, or null.
		/// </summary>
		public T GetChildSettings<T>() where T : class
		{
			return this.ChildSettingsCollection.FirstOrDefault(s => s.GetType() == typeof(T)) as T
				   ?? this.ChildSettingsCollection.Select(s => s.GetChildSettings<T>()).FirstOrDefault(s => s != null);
		}

		/// <summary>
		/// Always three decimal places in the current culture; for example 2.5 gives "2.500" where
		/// the decimal separator is a point.
		/// </summary>
		protected string Format(double value)
		{
			return string.Format(CultureInfo.CurrentCulture, "{0:F3}", value);
		}
	}
}
