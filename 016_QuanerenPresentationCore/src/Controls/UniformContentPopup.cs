/*
 * Shows Content in a transparent Popup beside the template's PART_layoutRoot border when the mouse
 * enters that border, and hides it once the mouse is over neither this control nor the popup.
 * Entering the border or the popup's container starts a repeating 500 ms DispatcherTimer. Each
 * tick checks the element under the mouse and calls Hide when it is outside both, which stops the
 * timer and closes the popup. The popup is rebuilt when the template is applied or Content
 * changes. Opening it hides sibling popups in a parent Border's StackPanel.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Markup;
using System.Windows.Threading;
using Quaneren.Core;

namespace Quaneren.Presentation.Core.Controls
{
	[ContentProperty("Content")]
	[TemplatePart(Name = "PART_layoutRoot", Type = typeof(Border))]
	public class UniformContentPopup : Control
	{
		public static readonly DependencyProperty HeaderProperty;
		public static readonly DependencyProperty ContentProperty;
		public static readonly DependencyProperty ArrowVisibilityProperty;
		public static readonly DependencyProperty VerticalPopupOffsetProperty;

		private Border _partLayoutRoot;
		/// <summary>
		/// Null until both the template part and Content exist.
		/// </summary>
		private Popup _contentPopup;
		/// <summary>
		/// Non-null only while hover polling runs. ClearTimer stops the timer and sets it back to
		/// null.
		/// </summary>
		private DispatcherTimer _timer;

		static UniformContentPopup()
		{
			HeaderProperty = DependencyProperty.Register("Header", typeof(object), typeof(UniformContentPopup), 
				new UIPropertyMetadata(null));

			ContentProperty = DependencyProperty.Register("Content", typeof(object), typeof(UniformContentPopup), 
				new UIPropertyMetadata(null, OnContentPropertyChanged));

			ArrowVisibilityProperty = DependencyProperty.Register("ArrowVisibility", typeof(Visibility), typeof(UniformContentPopup), 
				new UIPropertyMetadata(Visibility.Visible));

			VerticalPopupOffsetProperty = DependencyProperty.Register("VerticalPopupOffset", typeof(double), typeof(UniformContentPopup), 
				new UIPropertyMetadata(default(double)));

			DefaultStyleKeyProperty.OverrideMetadata(typeof(UniformContentPopup), 
				new FrameworkPropertyMetadata(typeof(UniformContentPopup)));
		}

		/// <summary>
		/// Throws NotImplementedException when the template lacks the part or the part is not a T.
		/// </summary>
		private T GetTemplatePart<T>(string partName) where T : class
		{
			var part = GetTemplateChild(partName) as T;

			if (part == null)
			{
				throw new System.NotImplementedException("Required template part not implemented.");
			}

			return part;
		}

		/// <summary>
		/// The Transparent background, unlike a null one, is hit-testable, so the padding area
		/// around the content also counts as being over the popup.
		/// </summary>
		private static FrameworkElement MakeContentContainer(object content, Thickness padding)
		{
			return new Border
			{
				Child = new ContentControl
				{
					Content = content,
					Margin = new Thickness(3, 3, 6, 6),
					MinWidth = 100,
					Effect = new System.Windows.Media.Effects.DropShadowEffect
					{
						ShadowDepth = 6, 
						BlurRadius = 6, 
						Opacity = 0.3, 
						Color = Colors.Black
					}
				},
				Background = Brushes.Transparent,
				Padding = padding
			};
		}

		private void ClearTimer()
		{
			if (_timer == null)
			{
				return;
			}

			_timer.Stop();
			_timer = null;
		}

		private void ResetTimer()
		{
			ClearTimer();

			// The timer keeps ticking until it is stopped. A tick that finds the mouse still
			// inside just returns, so polling continues.
			_timer = new DispatcherTimer(System.TimeSpan.FromMilliseconds(500), DispatcherPriority.Background, 
				ValidateHoverCallback, Dispatcher);

			_timer.Start();
		}

		private void ContentContainer_MouseEnter(object sender, MouseEventArgs e)
		{
			ResetTimer();
		}

		/// <summary>
		/// The offset holds the popup's HorizontalOffset and VerticalOffset. For a 24x24 target,
		/// offsets (1, 0) and a popup 100 tall, the first placement is (25, -23), to the right of
		/// the target. The fallback is (25, -100+48-0) = (25, -52), with a vertical primary axis.
		/// </summary>
		private static IEnumerable<CustomPopupPlacement> GetCustomPlacements(Size popupSize, Size targetSize, Point offset)
		{
			yield return new CustomPopupPlacement(
				new Point(targetSize.Width + offset.X, -targetSize.Height + 1 + offset.Y),
				PopupPrimaryAxis.None);

			yield return new CustomPopupPlacement(
				new Point(targetSize.Width + offset.X, -popupSize.Height + (targetSize.Height * 2) - offset.Y),
				PopupPrimaryAxis.Vertical);
		}

		/// <summary>
		/// Adapter with the signature the Popup's CustomPopupPlacementCallback needs.
		/// </summary>
		private static CustomPopupPlacement[] CustomPopupPlacement(Size popupSize, Size targetSize, Point offset)
		{
			return GetCustomPlacements(popupSize, targetSize, offset).ToArray();
		}

		/// <summary>
		/// Both the template part and Content are needed; this runs from OnApplyTemplate and on
		/// Content changes, so whichever arrives last builds the popup. Each call creates a new
		/// popup and closes the old one.
		/// </summary>
		private void TryInitializePopup()
		{
			// Either piece may still be missing while the control is being constructed or
			// templated.
			if (_partLayoutRoot == null || Content == null)
			{
				return;
			}

			// Padding of 30 on the top, right and bottom, with none on the left, widens the hover
			// area around the content on every side except the one facing the target.
			FrameworkElement container = MakeContentContainer(Content, new Thickness(0, 30, 30, 30));

			container.MouseEnter += ContentContainer_MouseEnter;

			ClosePopup();

			// With StaysOpen true, outside clicks do not close the popup; it is closed only
			// through ClosePopup. VerticalPopupOffset is read here, so later changes take effect
			// only when the popup is rebuilt.
			_contentPopup = new Popup
			{
				AllowsTransparency = true, 
				Child = container, 
				CustomPopupPlacementCallback = CustomPopupPlacement, 
				Placement = PlacementMode.Custom, 
				PlacementTarget = _partLayoutRoot, 
				HorizontalOffset = 1, 
				VerticalOffset = VerticalPopupOffset, 
				PopupAnimation = PopupAnimation.None, 
				StaysOpen = true, 
				IsOpen = false
			};
		}

		private void ClosePopup()
		{
			if (_contentPopup == null)
			{
				return;
			}

			_contentPopup.IsOpen = false;
		}

		private void ValidateHoverCallback(object sender, System.EventArgs e)
		{
			// A null DirectlyOver, or one that is not a DependencyObject, counts as outside and
			// hides the popup.
			var dep = Mouse.DirectlyOver as DependencyObject;

			if (dep != null && 
				(dep.HasParent(this) ||
				dep.HasParent(_contentPopup.Child)))
			{
				return;
			}

			Hide();
		}

		private void partLayoutRoot_MouseEnter(object sender, MouseEventArgs e)
		{
			if (_contentPopup == null)
			{
				return;
			}

			// Opens the popup on the first entry; later entries only restart the hover polling.
			if (!_contentPopup.IsOpen)
			{
				_contentPopup.IsOpen = true;
			}

			ResetTimer();

			// Siblings are found only when the logical parent is a Border whose Child is a
			// StackPanel. In any other layout the siblings are left open.
			var parent = Parent as Border;

			if (parent == null)
			{
				return;
			}

			var panel = parent.Child as StackPanel;

			if (panel == null)
			{
				return;
			}

			var others = panel.Children.OfType<UniformContentPopup>().Where(f => !f.References(this));

			foreach (var c in others)
			{
				c.Hide();
			}
		}

		/// <summary>
		/// Also called by sibling popups and by HideContentPopupOnMouseEnter. It stops polling
		/// before closing.
		/// </summary>
		public void Hide()
		{
			ClearTimer();
			ClosePopup();
		}

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			// When the template is reapplied, the old border is unhooked so it no longer opens the
			// popup.
			if (_partLayoutRoot != null)
			{
				_partLayoutRoot.MouseEnter -= partLayoutRoot_MouseEnter;
			}

			// Throws if the template has no PART_layoutRoot Border.
			_partLayoutRoot = GetTemplatePart<Border>("PART_layoutRoot");

			_partLayoutRoot.MouseEnter += partLayoutRoot_MouseEnter;

			// Content may already be set, so the popup can be built right away.
			TryInitializePopup();
		}

		public object Header
		{
			get { return GetValue(HeaderProperty); } 
			set { SetValue(HeaderProperty, value); }
		}

		public object Content
		{
			get { return GetValue(ContentProperty); } 
			set { SetValue(ContentProperty, value); }
		}

		/// <summary>
		/// A static metadata callback that forwards to the instance, which rebuilds the popup.
		/// </summary>
		private static void OnContentPropertyChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			((UniformContentPopup)sender).OnContentPropertyChanged();
		}

		private void OnContentPropertyChanged()
		{
			TryInitializePopup();
		}

		public Visibility ArrowVisibility
		{
			get { return (Visibility)GetValue(ArrowVisibilityProperty); } 
			set { SetValue(ArrowVisibilityProperty, value); }
		}

		/// <summary>
		/// Used only when the popup is built; it shifts the first placement down and the fallback
		/// placement up.
		/// </summary>
		public double VerticalPopupOffset
		{
			get { return (double)GetValue(VerticalPopupOffsetProperty); } 
			set { SetValue(VerticalPopupOffsetProperty, value); }
		}
	}
}
