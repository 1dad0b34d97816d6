/*
 * A WPF control that lets the user pick one of nine `Alignment` values with a set of toggle
 * buttons taken from its template, one button per value. `OnApplyTemplate` looks up the nine
 * buttons and wires each button's `Click` to a handler that writes a fixed value into
 * `SelectedAlignment`. Any change to that property runs through the instance overload of
 * `OnSelectedAlignmentPropertyChanged`. That overload unchecks all nine buttons and checks the
 * matching one, so the buttons always show the current value as a single checked button. Changes
 * made before the control is loaded are skipped. The `Loaded` handler that `OnApplyTemplate`
 * attaches replays the current value, so the template must be applied before the control loads.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Quaneren.Presentation.Core.Controls
{
	/// <summary>
	/// Each `TemplatePart` names a template element that `OnApplyTemplate` looks up by that exact
	/// string, with the type it must have to be used.
	/// </summary>
	[TemplatePart(Name = "PART_TopLeftButton", Type = typeof(UniformRibbonToggleButton))]
	[TemplatePart(Name = "PART_TopCenterButton", Type = typeof(UniformRibbonToggleButton))]
	[TemplatePart(Name = "PART_TopRightButton", Type = typeof(UniformRibbonToggleButton))]
	[TemplatePart(Name = "PART_CenterLeftButton", Type = typeof(UniformRibbonToggleButton))]
	[TemplatePart(Name = "PART_CenterButton", Type = typeof(UniformRibbonToggleButton))]
	[TemplatePart(Name = "PART_CenterRightButton", Type = typeof(UniformRibbonToggleButton))]
	[TemplatePart(Name = "PART_BottomLeftButton", Type = typeof(UniformRibbonToggleButton))]
	[TemplatePart(Name = "PART_BottomCenterButton", Type = typeof(UniformRibbonToggleButton))]
	[TemplatePart(Name = "PART_BottomRightButton", Type = typeof(UniformRibbonToggleButton))]
	public class UniformAlignmentPad : Control
	{
		/// <summary>
		/// These fields are null until `OnApplyTemplate` runs, and stay null for any part the
		/// template lacks or gives another type, because the lookup uses an `as` cast.
		/// </summary>
		private UniformRibbonToggleButton _partTopLeftButton;
		private UniformRibbonToggleButton _partTopCenterButton;
		private UniformRibbonToggleButton _partTopRightButton;
		private UniformRibbonToggleButton _partCenterLeftButton;
		private UniformRibbonToggleButton _partCenterButton;
		private UniformRibbonToggleButton _partCenterRightButton;
		private UniformRibbonToggleButton _partBottomLeftButton;
		private UniformRibbonToggleButton _partBottomCenterButton;
		private UniformRibbonToggleButton _partBottomRightButton;

		/// <summary>
		/// The default is `Center`, so that button is checked on first load. `BindsTwoWayByDefault`
		/// sends button clicks back to a bound source without the binding having to ask for it.
		/// </summary>
		public static readonly DependencyProperty SelectedAlignmentProperty =
			DependencyProperty.Register("SelectedAlignment", typeof(Alignment), typeof(UniformAlignmentPad),
				new FrameworkPropertyMetadata(Alignment.Center, 
					FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectedAlignmentPropertyChanged));

		/// <summary>
		/// Points the default style key at this type, so a theme style keyed on
		/// `UniformAlignmentPad` supplies the template with the nine parts.
		/// </summary>
		static UniformAlignmentPad()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(UniformAlignmentPad), new FrameworkPropertyMetadata(typeof(UniformAlignmentPad)));
		}

		/// <summary>
		/// Checked states are rebuilt from scratch: all nine are cleared, then exactly one is set.
		/// Before `Loaded` the parts may not exist yet, so the method returns and leaves the sync
		/// to the `Loaded` handler. Once loaded, it expects all nine parts to be present. Any value
		/// outside the nine named cases, such as an undefined integer cast to `Alignment`, throws
		/// `ArgumentOutOfRangeException` after every button has already been cleared.
		/// </summary>
		private void OnSelectedAlignmentPropertyChanged(Alignment newValue)
		{
			if (!IsLoaded)
			{
				return;
			}

			_partTopLeftButton.IsChecked = false;
			_partTopCenterButton.IsChecked = false;
			_partTopRightButton.IsChecked = false;
			_partCenterLeftButton.IsChecked = false;
			_partCenterButton.IsChecked = false;
			_partCenterRightButton.IsChecked = false;
			_partBottomLeftButton.IsChecked = false;
			_partBottomCenterButton.IsChecked = false;
			_partBottomRightButton.IsChecked = false;
			switch (newValue)
			{
				case Alignment.TopLeft:
					_partTopLeftButton.IsChecked = true;
					break;
				case Alignment.TopCenter:
					_partTopCenterButton.IsChecked = true;
					break;
				case Alignment.TopRight:
					_partTopRightButton.IsChecked = true;
					break;
				case Alignment.CenterLeft:
					_partCenterLeftButton.IsChecked = true;
					break;
				case Alignment.Center:
					_partCenterButton.IsChecked = true;
					break;
				case Alignment.CenterRight:
					_partCenterRightButton.IsChecked = true;
					break;
				case Alignment.BottomLeft:
					_partBottomLeftButton.IsChecked = true;
					break;
				case Alignment.BottomCenter:
					_partBottomCenterButton.IsChecked = true;
					break;
				case Alignment.BottomRight:
					_partBottomRightButton.IsChecked = true;
					break;
				default:
					throw new ArgumentOutOfRangeException(nameof(newValue), newValue, null);
			}
		}

		/// <summary>
		/// The dependency-property callback is static, so it casts the owner and forwards the new
		/// value to the instance overload of the same name.
		/// </summary>
		private static void OnSelectedAlignmentPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((UniformAlignmentPad) d).OnSelectedAlignmentPropertyChanged((Alignment) e.NewValue);
		}

		public Alignment SelectedAlignment
		{
			get => (Alignment) GetValue(SelectedAlignmentProperty);
			set => SetValue(SelectedAlignmentProperty, value);
		}

		/// <summary>
		/// Handlers are first detached from the previously found parts, so a control that is
		/// re-templated does not keep reacting to clicks on discarded buttons. The new parts are
		/// then looked up and wired.
		/// </summary>
		public override void OnApplyTemplate()
		{
			if (_partTopLeftButton != null)
			{
				_partTopLeftButton.Click -= _partTopLeftButton_Clicked;
			}
			if (_partTopCenterButton != null)
			{
				_partTopCenterButton.Click -= _partTopCenterButton_Clicked;
			}
			if (_partTopRightButton != null)
			{
				_partTopRightButton.Click -= _partTopRightButton_Clicked;
			}
			if (_partCenterLeftButton != null)
			{
				_partCenterLeftButton.Click -= _partCenterLeftButton_Clicked;
			}
			if (_partCenterButton != null)
			{
				_partCenterButton.Click -= _partCenterButton_Clicked;
			}
			if (_partCenterRightButton != null)
			{
				_partCenterRightButton.Click -= _partCenterRightButton_Clicked;
			}
			if (_partBottomLeftButton != null)
			{
				_partBottomLeftButton.Click -= _partBottomLeftButton_Clicked;
			}
			if (_partBottomCenterButton != null)
			{
				_partBottomCenterButton.Click -= _partBottomCenterButton_Clicked;
			}
			if (_partBottomRightButton != null)
			{
				_partBottomRightButton.Click -= _partBottomRightButton_Clicked;
			}
			base.OnApplyTemplate();
			// Each lookup yields null if the name is missing or the element is not a
			// `UniformRibbonToggleButton`; the null checks below then skip wiring that part.
			_partTopLeftButton = GetTemplateChild("PART_TopLeftButton") as UniformRibbonToggleButton;
			_partTopCenterButton = GetTemplateChild("PART_TopCenterButton") as UniformRibbonToggleButton;
			_partTopRightButton = GetTemplateChild("PART_TopRightButton") as UniformRibbonToggleButton;
			_partCenterLeftButton = GetTemplateChild("PART_CenterLeftButton") as UniformRibbonToggleButton;
			_partCenterButton = GetTemplateChild("PART_CenterButton") as UniformRibbonToggleButton;
			_partCenterRightButton = GetTemplateChild("PART_CenterRightButton") as UniformRibbonToggleButton;
			_partBottomLeftButton = GetTemplateChild("PART_BottomLeftButton") as UniformRibbonToggleButton;
			_partBottomCenterButton = GetTemplateChild("PART_BottomCenterButton") as UniformRibbonToggleButton;
			_partBottomRightButton = GetTemplateChild("PART_BottomRightButton") as UniformRibbonToggleButton;
			if (_partTopLeftButton != null)
			{
				_partTopLeftButton.Click += _partTopLeftButton_Clicked;
			}

			if (_partTopCenterButton != null)
			{
				_partTopCenterButton.Click += _partTopCenterButton_Clicked;
			}

			if (_partTopRightButton != null)
			{
				_partTopRightButton.Click += _partTopRightButton_Clicked;
			}

			if (_partCenterLeftButton != null)
			{
				_partCenterLeftButton.Click += _partCenterLeftButton_Clicked;
			}

			if (_partCenterButton != null)
			{
				_partCenterButton.Click += _partCenterButton_Clicked;
			}

			if (_partCenterRightButton != null)
			{
				_partCenterRightButton.Click += _partCenterRightButton_Clicked;
			}

			if (_partBottomLeftButton != null)
			{
				_partBottomLeftButton.Click += _partBottomLeftButton_Clicked;
			}

			if (_partBottomCenterButton != null)
			{
				_partBottomCenterButton.Click += _partBottomCenterButton_Clicked;
			}

			if (_partBottomRightButton != null)
			{
				_partBottomRightButton.Click += _partBottomRightButton_Clicked;
			}

			// The `Loaded` handler copies the current `SelectedAlignment` onto the buttons. It
			// covers values that were set, or left at the default, before loading.
			Loaded += UniformAlignmentPad_Loaded;
		}
        
		/// <summary>
		/// This is the only path that applies a value set before load, because the property
		/// callback returned early at that time.
		/// </summary>
		private void UniformAlignmentPad_Loaded(object sender, RoutedEventArgs e)
		{
			OnSelectedAlignmentPropertyChanged(SelectedAlignment);
		}

		/// <summary>
		/// Each click handler maps its button to one fixed value. The property callback then
		/// unchecks the other eight buttons; for example, clicking the bottom-right button sets
		/// `BottomRight` and leaves only that button checked.
		/// </summary>
		private void _partBottomRightButton_Clicked(object sender, RoutedEventArgs e)
		{
			SelectedAlignment = Alignment.BottomRight;
		}

		private void _partBottomCenterButton_Clicked(object sender, RoutedEventArgs e)
		{
			SelectedAlignment = Alignment.BottomCenter;
		}

		private void _partBottomLeftButton_Clicked(object sender, RoutedEventArgs e)
		{
			SelectedAlignment = Alignment.BottomLeft;
		}

		private void _partCenterRightButton_Clicked(object sender, RoutedEventArgs e)
		{
			SelectedAlignment = Alignment.CenterRight;
		}

		private void _partCenterButton_Clicked(object sender, RoutedEventArgs e)
		{
			SelectedAlignment = Alignment.Center;
		}

		private void _partCenterLeftButton_Clicked(object sender, RoutedEventArgs e)
		{
			SelectedAlignment = Alignment.CenterLeft;
		}

		private void _partTopRightButton_Clicked(object sender, RoutedEventArgs e)
		{
			SelectedAlignment = Alignment.TopRight;
		}

		private void _partTopCenterButton_Clicked(object sender, RoutedEventArgs e)
		{
			SelectedAlignment = Alignment.TopCenter;
		}

		private void _partTopLeftButton_Clicked(object sender, RoutedEventArgs e)
		{
			SelectedAlignment = Alignment.TopLeft;
		}

	}
}
