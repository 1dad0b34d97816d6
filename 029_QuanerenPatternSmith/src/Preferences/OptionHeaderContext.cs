using System.Windows;
using Quaneren.Core;

namespace Quaneren.PatternSmith.Preferences
{
	/// <summary>
	/// Base for the group headings in the options list; these carry a 16 by 16 image and no content
	/// of their own.
	/// </summary>
	public abstract class OptionHeaderContext : OptionItemContext, IContextWithBindImage
	{
		public abstract string ImageName { get; }

		/// <summary>
		/// Sealed so every heading stays header only, which the style and template selectors rely
		/// on.
		/// </summary>
		public sealed override bool IsHeaderOnly => true;

		public int ImageWidth => 16;

		public int ImageHeight => 16;

		protected OptionHeaderContext()	// Define protected constructor to ensure derived classes are created using default constructor
		{
		}
	}
}
