/*
 * Defines two toggle-button controls that take their look from default styles keyed to their own
 * types. The base control adds an image for each checked state, and the derived control adds two
 * separate left and right flags. The properties only store values. Changing any of them makes WPF
 * re-measure and re-render the control, so a template bound to them is redrawn.
 */
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Quaneren.Plotting.UI
{
	public class ImageToggleButton : ToggleButton
	{
		/// <summary>
		/// Defaults to null. AffectsMeasure is set because a new image can have a different size
		/// and may change the button's layout, not just its pixels.
		/// </summary>
		public static readonly DependencyProperty UncheckedImageProperty = DependencyProperty.Register(
			"UncheckedImage",
			typeof(ImageSource),
			typeof(ImageToggleButton),
			new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.AffectsMeasure));
		public ImageSource UncheckedImage
		{
			get { return (ImageSource)GetValue(UncheckedImageProperty); }
			set { SetValue(UncheckedImageProperty, value); }
		}

		public static readonly DependencyProperty CheckedImageProperty = DependencyProperty.Register(
			"CheckedImage",
			typeof(ImageSource),
			typeof(ImageToggleButton),
			new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.AffectsMeasure));
		public ImageSource CheckedImage
		{
			get { return (ImageSource)GetValue(CheckedImageProperty); }
			set { SetValue(CheckedImageProperty, value); }
		}

		/// <summary>
		/// Overriding the style key makes WPF look up a style keyed by ImageToggleButton instead of
		/// using the ToggleButton style.
		/// </summary>
		static ImageToggleButton()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(ImageToggleButton), new FrameworkPropertyMetadata(typeof(ImageToggleButton)));
		}
	}

	/// <summary>
	/// IsLeftChecked and IsRightChecked are separate from each other and from the inherited
	/// IsChecked; nothing in this class keeps them in step.
	/// </summary>
	public class HorizontalSplitImageButton : ImageToggleButton
	{
		public static readonly DependencyProperty IsLeftCheckedProperty = DependencyProperty.Register(
			"IsLeftChecked",
			typeof(bool),
			typeof(HorizontalSplitImageButton),
			new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.AffectsMeasure));
		public bool IsLeftChecked
		{
			get { return (bool)GetValue(IsLeftCheckedProperty); }
			set { SetValue(IsLeftCheckedProperty, value); }
		}

		public static readonly DependencyProperty IsRightCheckedProperty = DependencyProperty.Register(
			"IsRightChecked",
			typeof(bool),
			typeof(HorizontalSplitImageButton),
			new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.AffectsMeasure));
		public bool IsRightChecked
		{
			get { return (bool)GetValue(IsRightCheckedProperty); }
			set { SetValue(IsRightCheckedProperty, value); }
		}

		/// <summary>
		/// Has its own key, so this control gets its own style rather than the ImageToggleButton
		/// one.
		/// </summary>
		static HorizontalSplitImageButton()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(HorizontalSplitImageButton), new FrameworkPropertyMetadata(typeof(HorizontalSplitImageButton)));
		}
	}
}
