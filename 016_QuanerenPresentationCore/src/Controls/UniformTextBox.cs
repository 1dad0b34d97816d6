using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Quaneren.Core;
using Quaneren.Presentation.Core.MarkupExtensions;
using Quaneren.Presentation.Core.Validation;
using TextBox = System.Windows.Controls.TextBox;

namespace Quaneren.Presentation.Core.Controls {

	///<summary>
	/// Represents a uniform text box.
	///</summary>
	[TemplatePart(Name="PART_PopupButton", Type=typeof(Button))]
	[TemplatePart(Name="PART_RangeBorder", Type=typeof(Border))]
	[TemplatePart(Name="PART_RangeMaskBorder", Type=typeof(Border))]
	[TemplatePart(Name="PART_RangeMaskBorder2", Type=typeof(Border))]
	public class UniformTextBox : TextBox, ITextValidTextBox {

		#region Private Members
		private Boolean _hasValidationRule;
		private Button _partPopupButton;
		private Border _partRangeBorder;
		private Border _partRangeMaskBorder;
		private Border _partRangeMaskBorder2;
		private Popup _popup;
		private ContentControl _control;
		private Border _border;
		#endregion

		#region Label
		///<summary>
		/// Identifies the <see cref="Label"/> dependency property.
		///</summary>
		public static readonly DependencyProperty LabelProperty =
			DependencyProperty.Register("Label", typeof(String), typeof(UniformTextBox),
				new PropertyMetadata(null));

		///<summary>
		/// Represents the label of the text box.
		///</summary>
		public String Label {
			get { return (String)GetValue(LabelProperty); }
			set { SetValue(LabelProperty, value); }
		}
		#endregion

		#region IsTextValid
		///<summary>
		/// Identifies the <see cref="IsTextValid"/> dependency property.
		///</summary>
		public static readonly DependencyProperty IsTextValidProperty =
			DependencyProperty.Register("IsTextValid", typeof(Boolean), typeof(UniformTextBox),
				new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

		/// <summary>
		/// Raised when <see cref="IsTextValid" /> is changed.
		/// </summary>
		public event EventHandler IsTextValidChanged;

		///<summary>
		/// Gets or sets whether the text in the control is valid. This property will be set by <see cref="NumericalTextValidationRule"/>.
		///</summary>
		public Boolean IsTextValid {
			// IsTextValidChanged is raised only through this CLR setter, even when the value does
			// not change. Updates through bindings, styles or SetValue bypass it.
			get { return (Boolean)GetValue(IsTextValidProperty); }
			set {
				SetValue(IsTextValidProperty, value);
				IsTextValidChanged?.Invoke(this, EventArgs.Empty);
			}
		}
		#endregion

		#region DisableEmptyReadonlyText
		///<summary>
		/// Identifies the <see cref="DisableEmptyReadonlyText"/> dependency property.
		///</summary>
		public static readonly DependencyProperty DisableEmptyReadonlyTextProperty =
			DependencyProperty.Register("DisableEmptyReadonlyText", typeof(Boolean), typeof(UniformTextBox),
				new PropertyMetadata(true));

		///<summary>
		/// Gets or sets whether the readonly textbox will be disabled if the text is empty.
		///</summary>
		public Boolean DisableEmptyReadonlyText {
			get { return (Boolean)GetValue(DisableEmptyReadonlyTextProperty); }
			set { SetValue(DisableEmptyReadonlyTextProperty, value); }
		}
		#endregion

		#region Feature Enhancement
		///<summary>
		/// Identifies <see cref="SelectAllOnDoubleClick"/> dependecy property.
		///</summary>
		public static readonly DependencyProperty SelectAllOnDoubleClickProperty =
			DependencyProperty.Register("SelectAllOnDoubleClick", typeof(Boolean), typeof(UniformTextBox),
				new PropertyMetadata(true));

		///<summary>
		/// Identifies <see cref="SelectLineOnTripleClick"/> dependency property.
		///</summary>
		public static readonly DependencyProperty SelectLineOnTripleClickProperty =
			DependencyProperty.Register("SelectLineOnTripleClick", typeof(Boolean), typeof(UniformTextBox),
				new PropertyMetadata(false));

		///<summary>
		/// Identifies <see cref="SelectAllOnKeyboardFocus"/> dependency property.
		///</summary>
		public static readonly DependencyProperty SelectAllOnKeyboardFocusProperty =
			DependencyProperty.Register("SelectAllOnKeyboardFocus", typeof(Boolean), typeof(UniformTextBox),
				new PropertyMetadata(true));

		///<summary>
		/// Identifies <see cref="UpdateTextBindingSourceOnKey"/> dependency property.
		///</summary>
		public static readonly DependencyProperty UpdateTextBindingSourceOnKeyProperty =
			DependencyProperty.Register("UpdateTextBindingSourceOnKey", typeof(Key), typeof(UniformTextBox),
				new PropertyMetadata(Key.Return));

		///<summary>
		/// Gets or sets whether to select all text on double click. WPF FrameworkElement, TextBox specific related property.
		///</summary>
		public Boolean SelectAllOnDoubleClick {
			get { return (Boolean)GetValue(SelectAllOnDoubleClickProperty); }
			set { SetValue(SelectAllOnDoubleClickProperty, value); }
		}

		///<summary>
		/// Gets or sets whether to select the whole line on triple click. WPF FrameworkElement, TextBox specific related property.
		///</summary>
		public Boolean SelectLineOnTripleClick {
			get { return (Boolean)GetValue(SelectLineOnTripleClickProperty); }
			set { SetValue(SelectLineOnTripleClickProperty, value); }
		}

		///<summary>
		/// Gets or sets whether to select all text on got keyboard focus.
		///</summary>
		public Boolean SelectAllOnKeyboardFocus {
			get { return (Boolean)GetValue(SelectAllOnKeyboardFocusProperty); }
			set { SetValue(SelectAllOnKeyboardFocusProperty, value); }
		}

		///<summary>
		/// Gets or sets the key to update the binding source. If the key is Key.None, no automatic binding source update.
		///</summary>
		public Key UpdateTextBindingSourceOnKey {
			get { return (Key)GetValue(UpdateTextBindingSourceOnKeyProperty); }
			set { SetValue(UpdateTextBindingSourceOnKeyProperty, value); }
		}

		///<summary>
		/// Identifies the <see cref="OnlyAllowNumbers"/> dependency property.
		///</summary>
		public static readonly DependencyProperty OnlyAllowNumbersProperty =
			DependencyProperty.Register("OnlyAllowNumbers", typeof(Boolean), typeof(UniformTextBox),
				new PropertyMetadata(false));

		///<summary>
		/// Identifies the <see cref="IsAllowingEmptyWithNumbersOnly"/> dependency property.
		///</summary>
		public static readonly DependencyProperty IsAllowingEmptyWithNumbersOnlyProperty =
			DependencyProperty.Register("IsAllowingEmptyWithNumbersOnly", typeof(Boolean), typeof(UniformTextBox),
				new PropertyMetadata(false));

		///<summary>
		/// Gets or sets whether the only numbers only will be allowed.
		/// It uses <see cref="NumericalTextValidationRule"/> to perform it.
		///</summary>
		public Boolean OnlyAllowNumbers {
			get { return (Boolean)GetValue(OnlyAllowNumbersProperty); }
			set { SetValue(OnlyAllowNumbersProperty, value); }
		}

		///<summary>
		/// Gets or sets whether an empty text is accepted when only numbers are allowed.
		///</summary>
		public Boolean IsAllowingEmptyWithNumbersOnly {
			get { return (Boolean)GetValue(IsAllowingEmptyWithNumbersOnlyProperty); }
			set { SetValue(IsAllowingEmptyWithNumbersOnlyProperty, value); }
		}

		/// <summary>
		/// The base handler runs first, so TextBox processes the key before the source is pushed.
		/// Key.None disables the push, and read-only boxes never push. When Text has no binding,
		/// the call does nothing.
		/// </summary>
		protected override void OnKeyDown(KeyEventArgs e) {
			base.OnKeyDown(e);
			//If the specified key is not None and is the key reported in the event arguments and the textbox is not readonly, update the binding source
			if(UpdateTextBindingSourceOnKey!=Key.None && UpdateTextBindingSourceOnKey==e.Key && !IsReadOnly) {

				
				BindingExpression bindingExpression=BindingOperations.GetBindingExpression(this, TextProperty);
				bindingExpression?.UpdateSource();
			}
		}

		protected override void OnMouseDoubleClick(MouseButtonEventArgs e) {
			base.OnMouseDoubleClick(e);
			if(SelectAllOnDoubleClick)
				SelectAll();
		}

		/// <summary>
		/// Triple-click line selection runs only when SelectAllOnDoubleClick is false. With both
		/// enabled, the select-all from the double click is left in place.
		/// </summary>
		protected override void OnMouseDown(MouseButtonEventArgs e) {
			base.OnMouseDown(e);
			//If occurring a triple mouse down, select the whole line the caret is currently at.
			if(e.ClickCount==3 && SelectLineOnTripleClick && !SelectAllOnDoubleClick) {

				// The line is taken from the caret position that the base mouse handling has just
				// set.
				int lineIndex=this.GetLineIndexFromCharacterIndex(CaretIndex);
				SelectionStart=this.GetCharacterIndexFromLineIndex(lineIndex);
				SelectionLength=this.GetLineLength(lineIndex);
			}
		}

		/// <summary>
		/// Text is selected before the validation checks, so SelectAll still runs when the method
		/// returns early.
		/// </summary>
		protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e) {
			base.OnGotKeyboardFocus(e);

			if(SelectAllOnKeyboardFocus)
				SelectAll();


			//If already handled validation or if OnlyAllowNumbers hasn't been set, stop handling
			if(!OnlyAllowNumbers || _hasValidationRule)
				return;

			//Obtain the expression from the source. Believe it or not, the expression does have a parent binding even if it is not specified.
			BindingExpression bindingExpression=GetBindingExpression(TextProperty);
			// The rule is attached lazily on the first keyboard focus that finds a Text binding.
			// It is attached at most once per instance.
			if(bindingExpression==null)
				return;

			Binding parentBinding=bindingExpression.ParentBinding;
			// IsAllowingEmptyWithNumbersOnly is read once here. Later changes to it, or to
			// OnlyAllowNumbers, do not alter the rule that has already been attached.
			var rule=new NumericalTextValidationRule(this.IsAllowingEmptyWithNumbersOnly);
			rule.ValidationFailed+=Rule_ValidationFailed;
			rule.ValidationSuccess+=Rule_ValidationSuccess;
			// The rule is added to the binding object shared by the expression, so every
			// expression created from that same Binding receives it.
			parentBinding.ValidationRules.Add(rule);
			_hasValidationRule=true;
		}

		/// <summary>
		/// These handlers go through the CLR setter so that IsTextValidChanged fires on every
		/// validation result.
		/// </summary>
		private void Rule_ValidationFailed(Object sender, EventArgs e) {
			IsTextValid=false;
		}

		private void Rule_ValidationSuccess(Object sender, EventArgs e) {
			IsTextValid=true;
		}
		#endregion

		#region Popup
		///<summary>
		/// Identifies the <see cref="Popup"/> dependency property.
		///</summary>
		public static readonly DependencyProperty PopupProperty =
			DependencyProperty.Register("Popup", typeof(Object), typeof(UniformTextBox),
				new PropertyMetadata(null, OnPopupPropertyChanged));

		/// <summary>
		/// Internal key, so only this assembly can set HasPopup. It becomes true when popup content
		/// is set and false when that content is cleared.
		/// </summary>
		internal static readonly DependencyPropertyKey HasPopupPropertyKey =
			DependencyProperty.RegisterReadOnly("HasPopup", typeof(Boolean), typeof(UniformTextBox), new FrameworkPropertyMetadata());

		///<summary>
		/// Identifies the <see cref="IsPopupOpen"/> dependency property.
		///</summary>
		public static readonly DependencyProperty IsPopupOpenProperty =
			DependencyProperty.Register("IsPopupOpen", typeof(Boolean),
				typeof(UniformTextBox),
				new FrameworkPropertyMetadata(false,
					FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnIsPopupOpenPropertyChanged));

		///<summary>
		/// Identifies the <see cref="StaysOpen"/> dependency property.
		///</summary>
		public static readonly DependencyProperty StaysOpenProperty =
			DependencyProperty.Register("StaysOpen", typeof(Boolean),
				typeof(UniformTextBox), new PropertyMetadata(false));

		///<summary>
		/// Identifies the <see cref="PopupPlacement"/> dependency property.
		///</summary>
		public static readonly DependencyProperty PopupPlacementProperty =
			DependencyProperty.Register("PopupPlacement", typeof(PlacementMode),
				typeof(UniformTextBox),
				new PropertyMetadata(PlacementMode.Right, OnPopupPlacementPropertyChanged));

		///<summary>
		/// Identifies the <see cref="PopupVerticalOffset"/> dependency property.
		///</summary>
		public static readonly DependencyProperty PopupVerticalOffsetProperty =
			DependencyProperty.Register("PopupVerticalOffset", typeof(Double),
				typeof(UniformTextBox),
				new PropertyMetadata(0D, OnPopupVerticalOffsetPropertyChanged));

		///<summary>
		/// Identifies the <see cref="PopupHorizontalOffset"/> dependency property.
		///</summary>
		public static readonly DependencyProperty PopupHorizontalOffsetProperty =
			DependencyProperty.Register("PopupHorizontalOffset", typeof(Double),
				typeof(UniformTextBox),
				new PropertyMetadata(4D, OnPopupHorizontalOffsetPropertyChanged));

		///<summary>
		/// Identifies the <see cref="PopupBackground"/> dependency property.
		///</summary>
		public static readonly DependencyProperty PopupBackgroundProperty =
			DependencyProperty.Register("PopupBackground", typeof(Brush),
				typeof(UniformTextBox),
				new PropertyMetadata(null, OnPopupBackgroundPropertyChanged));

		///<summary>
		/// Identifies the <see cref="PopupBorderBrush"/> dependency property.
		///</summary>
		public static readonly DependencyProperty PopupBorderBrushProperty =
			DependencyProperty.Register("PopupBorderBrush", typeof(Brush),
				typeof(UniformTextBox),
				new PropertyMetadata(null, OnPopupBorderBrushPropertyChanged));

		///<summary>
		/// Identifies the <see cref="PopupButtonVisibility"/> dependency property.
		///</summary>
		public static readonly DependencyProperty PopupButtonVisibilityProperty =
			DependencyProperty.Register("PopupButtonVisibility", typeof(Visibility),
				typeof(UniformTextBox), new PropertyMetadata(Visibility.Visible));

		///<summary>
		/// Gets or sets the popup content.
		///</summary>
		public Object Popup {
			get { return GetValue(PopupProperty); }
			set { SetValue(PopupProperty, value); }
		}

		///<summary>
		/// Gets whether the textbox has a popup.
		///</summary>
		public Boolean HasPopup {
			get { return (Boolean)GetValue(HasPopupPropertyKey.DependencyProperty); }
		}

		/// <summary>
		/// The handlers are detached from the previous content host first, so that the old content
		/// can no longer close the popup after it has been replaced.
		/// </summary>
		private void OnPopupPropertyChanged(Object oldContent, Object newContent) {
			if(_control!=null) {
				_control.LostFocus-=_control_LostFocus;
				_control.LostKeyboardFocus-=_control_LostKeyboardFocus;
			}

			//If the new content is null, clear all references
			if(newContent==null) {
				SetValue(HasPopupPropertyKey, false);

				_control=null;
				_border=null;
				_popup=null;
				return;
			}

			// A new host, border and popup are built for every content change. Background, brush,
			// placement and offsets are read here, and their change callbacks update the live
			// objects afterwards. StaysOpen is read only here, so later changes to it do not reach
			// an existing popup.
			_control=new ContentControl {
				Content=newContent,
				DataContext=DataContext,
				Focusable=true,
			};
			_control.LostFocus+=_control_LostFocus;
			_control.LostKeyboardFocus+=_control_LostKeyboardFocus;

			_border=new Border {
				Background=PopupBackground,
				BorderBrush=PopupBorderBrush,
				BorderThickness=new Thickness(1.0),
				//Use a predetermined corner radius
				CornerRadius=CornerRadiusProvider.ControlCornerRadius,
				Margin=new Thickness(left: 0.0, top: 0.0, right: 6.0, bottom: 6.0),
				Child=_control
			};

			_popup=new Popup {
				Child=new Border {
					Effect=new System.Windows.Media.Effects.DropShadowEffect {
						//Shadow depth:6, blur radius:6, opacity:0.35, color:black, rendering bias:quality
						ShadowDepth=6.0,
						BlurRadius=6.0,
						Opacity=0.35,
						Color=Colors.Black,
						RenderingBias=System.Windows.Media.Effects.RenderingBias.Quality
					},
					Child=_border
				},
				AllowsTransparency=true,
				PlacementTarget=this,
				Placement=PopupPlacement,
				VerticalOffset=PopupVerticalOffset,
				HorizontalOffset=PopupHorizontalOffset,
				PopupAnimation=PopupAnimation.Fade,
				StaysOpen=StaysOpen,
				IsOpen=false
			};

			SetValue(HasPopupPropertyKey, true);
		}

		/// <summary>
		/// Closes the popup once focus has left the content entirely. Focus landing on the popup
		/// button is excluded, so a button click can toggle the popup instead of having it closed
		/// first and then reopened.
		/// </summary>
		private void _control_LostFocus(Object sender, RoutedEventArgs e) {
			var c=sender as FrameworkElement;
			if(c!=null && !c.IsFocused && !c.IsKeyboardFocusWithin && (_partPopupButton==null || !_partPopupButton.IsKeyboardFocused))
				IsPopupOpen=false;
		}

		/// <summary>
		/// Unlike the LostFocus handler, this one also requires the content's focus scope to report
		/// a focused element before it closes the popup.
		/// </summary>
		private void _control_LostKeyboardFocus(Object sender, KeyboardFocusChangedEventArgs e) {
			var c=sender as FrameworkElement;
			if(c!=null && !c.IsKeyboardFocusWithin && (_partPopupButton==null || !_partPopupButton.IsKeyboardFocused) && FocusManager.GetFocusedElement(c)!=null)
				IsPopupOpen=false;
		}

		/// <summary>
		/// Closes the popup only when focus has left the text box, the popup button and the popup
		/// content. The popup stays as it is when the template has no popup button or no popup
		/// content has been set.
		/// </summary>
		private void UniformTextBox_LostFocus(Object sender, RoutedEventArgs e) {
			//Close the popup if the following condition is met
			if(!IsKeyboardFocusWithin && _partPopupButton!=null && !_partPopupButton.IsKeyboardFocused &&
			  _control!=null && !_control.IsKeyboardFocusWithin && !_control.IsFocused && !_control.IsKeyboardFocused)
				IsPopupOpen=false;
		}

		private void UniformTextBox_LostKeyboardFocus(Object sender, KeyboardFocusChangedEventArgs e) {
			//Close the popup if the following condition is met
			if(!IsKeyboardFocusWithin && _partPopupButton!=null && !_partPopupButton.IsKeyboardFocused &&
			  _control!=null && !_control.IsKeyboardFocusWithin && !_control.IsFocused && !_control.IsKeyboardFocused)
				IsPopupOpen=false;
		}

		private static void OnPopupPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			(d as UniformTextBox)?.OnPopupPropertyChanged(e.OldValue, e.NewValue);
		}

		/// <summary>
		/// Returns early when there is no popup, or when its content is not a FrameworkElement. For
		/// such content, setting IsPopupOpen never opens the popup; only the popup button toggles
		/// it. _control is non-null whenever _popup is, because both are created together.
		/// </summary>
		private void OnIsPopupOpenPropertyChanged(Boolean oldValue, Boolean newValue) {
			//All code below this line will be executed only if the popup is not null
			if(_popup==null || !(_control.Content is FrameworkElement frameworkElement))
				return;

			if(frameworkElement.DataContext==null)
				frameworkElement.DataContext=DataContext;

			// Focus moves into the popup content when it opens. Without that, the content's
			// LostFocus and LostKeyboardFocus handlers would never run, and focus leaving the
			// popup would not close it.
			_popup.IsOpen=newValue;
			if(newValue)
				_control.Focus();
		}

		private static void OnIsPopupOpenPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e) {
			(sender as UniformTextBox)?.OnIsPopupOpenPropertyChanged((Boolean)e.OldValue, (Boolean)e.NewValue);
		}

		///<summary>
		/// Gets or sets whether the popup is open.
		///</summary>
		public Boolean IsPopupOpen {
			get { return (Boolean)GetValue(IsPopupOpenProperty); }
			set { SetValue(IsPopupOpenProperty, value); }
		}

		///<summary>
		/// Gets or sets whether the popup should stay opened when user mouses away.
		///</summary>
		public Boolean StaysOpen {
			get { return (Boolean)GetValue(StaysOpenProperty); }
			set { SetValue(StaysOpenProperty, value); }
		}

		private void OnPopupPlacementPropertyChanged(PlacementMode newValue) {
			if(_popup==null)
				return;
			_popup.Placement=newValue;
		}

		private static void OnPopupPlacementPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			(d as UniformTextBox)?.OnPopupPlacementPropertyChanged((PlacementMode)e.NewValue);
		}

		///<summary>
		/// Gets or sets the popup placement strategy.
		///</summary>
		public PlacementMode PopupPlacement {
			get { return (PlacementMode)GetValue(PopupPlacementProperty); }
			set { SetValue(PopupPlacementProperty, value); }
		}

		private void OnPopupVerticalOffsetPropertyChanged(Double newValue) {
			if(_popup==null)
				return;
			_popup.VerticalOffset=newValue;
		}

		private static void OnPopupVerticalOffsetPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			(d as UniformTextBox)?.OnPopupVerticalOffsetPropertyChanged((Double)e.NewValue);
		}

		///<summary>
		/// Gets or Sets the popup vertical offset.
		///</summary>
		public Double PopupVerticalOffset {
			get { return (Double)GetValue(PopupVerticalOffsetProperty); }
			set { SetValue(PopupVerticalOffsetProperty, value); }
		}

		private void OnPopupHorizontalOffsetPropertyChanged(Double newValue) {
			if(_popup==null)
				return;
			_popup.HorizontalOffset=newValue;
		}

		private static void OnPopupHorizontalOffsetPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			(d as UniformTextBox)?.OnPopupHorizontalOffsetPropertyChanged((Double)e.NewValue);
		}

		///<summary>
		/// Gets or Sets the popup horizontal offset.
		///</summary>
		public Double PopupHorizontalOffset {
			get { return (Double)GetValue(PopupHorizontalOffsetProperty); }
			set { SetValue(PopupHorizontalOffsetProperty, value); }
		}

		private void OnPopupBackgroundPropertyChanged() {
			if(_border!=null)
				_border.Background=PopupBackground;
		}

		private static void OnPopupBackgroundPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e) {
			(sender as UniformTextBox)?.OnPopupBackgroundPropertyChanged();
		}

		///<summary>
		/// Gets or sets the popup border background.
		///</summary>
		public Brush PopupBackground {
			get { return (Brush)GetValue(PopupBackgroundProperty); }
			set { SetValue(PopupBackgroundProperty, value); }
		}

		private void OnPopupBorderBrushPropertyChanged() {
			if(_border!=null)
				_border.BorderBrush=PopupBorderBrush;
		}

		private static void OnPopupBorderBrushPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e) {
			(sender as UniformTextBox)?.OnPopupBorderBrushPropertyChanged();
		}

		///<summary>
		/// Gets or sets the popup border brush.
		///</summary>
		public Brush PopupBorderBrush {
			get { return (Brush)GetValue(PopupBorderBrushProperty); }
			set { SetValue(PopupBorderBrushProperty, value); }
		}

		///<summary>
		/// Gets or sets whether the popup button is visible.
		///</summary>
		public Visibility PopupButtonVisibility {
			get { return (Visibility)GetValue(PopupButtonVisibilityProperty); }
			set { SetValue(PopupButtonVisibilityProperty, value); }
		}
		#endregion

		#region RangeBorder
		///<summary>
		/// Identifies the <see cref="IsRangeEnabled"/> dependency property.
		///</summary>
		public static readonly DependencyProperty IsRangeEnabledProperty =
			DependencyProperty.Register("IsRangeEnabled", typeof(Boolean),
				typeof(UniformTextBox), new PropertyMetadata(false, OnRangePropertyChanged));

		///<summary>
		/// Identifies the <see cref="IsRangeRounded"/> dependency property.
		///</summary>
		public static readonly DependencyProperty IsRangeRoundedProperty =
			DependencyProperty.Register("IsRangeRounded", typeof(Boolean),
				typeof(UniformTextBox), new PropertyMetadata(false, OnRangePropertyChanged));

		///<summary>
		/// Identifies the <see cref="MinimumRange"/> dependency property.
		///</summary>
		public static readonly DependencyProperty MinimumRangeProperty =
			DependencyProperty.Register("MinimumRange", typeof(Double),
				typeof(UniformTextBox), new PropertyMetadata(0.0, OnRangePropertyChanged));

		///<summary>
		/// Identifies the <see cref="MaximumRange"/> dependency property.
		///</summary>
		public static readonly DependencyProperty MaximumRangeProperty =
			DependencyProperty.Register("MaximumRange", typeof(Double),
				typeof(UniformTextBox), new PropertyMetadata(100.0, OnRangePropertyChanged));

		///<summary>
		/// Identifies the <see cref="RangeValue"/> dependency property.
		///</summary>
		public static readonly DependencyProperty RangeValueProperty =
			DependencyProperty.Register("RangeValue", typeof(Double),
				typeof(UniformTextBox), new PropertyMetadata(0.0, OnRangePropertyChanged));

		///<summary>
		/// Identifies the <see cref="RangeMode"/> dependency property.
		///</summary>
		public static readonly DependencyProperty RangeModeProperty =
			DependencyProperty.Register("RangeMode", typeof(UniformTextBoxRangeMode),
				typeof(UniformTextBox), new PropertyMetadata(UniformTextBoxRangeMode.RelativeToMinimum, OnRangePropertyChanged));

		/// <summary>
		/// Scales RangeValue against MaximumRange alone; MinimumRange is ignored in this mode. With
		/// RangeValue 25, MaximumRange 100 and a width of 200, the ratio is 0.25 and the mask's
		/// left margin is 50. Ratios below 0 or above 1 are pinned to the edges.
		/// </summary>
		private void CalculateAbsoluteRange() {
			// Rounding applies only to the drawn position; RangeValue itself keeps its fractional
			// part.
			Double value=IsRangeRounded ? Math.Round(RangeValue) : RangeValue;
			Double relativeValue=value/MaximumRange; //Relative to the maximum range only
			relativeValue=Math.Max(0.0, Math.Min(relativeValue, 1.0));
			// ActualWidth is 0 until layout has run, so the bar stays empty until the SizeChanged
			// handler recomputes it.
			Double width=_partRangeBorder.ActualWidth*relativeValue;
			_partRangeMaskBorder.Margin=new Thickness(width, 0.0, 0.0, 0.0);
		}

		/// <summary>
		/// Maps a value onto a margin measured from the left edge, where the range's half width
		/// equals half the border width. With a width of 200, a range of 100 and a value of 25:
		/// halfWidth 100, percentage 0.5, result 150. The result is not clamped, so a value beyond
		/// range/2 gives a margin wider than the border.
		/// </summary>
		private Double GetRelativeMargin(Double value, Double range) {
			Double halfWidth=_partRangeBorder.ActualWidth/2.0;
			Double percentage=value/(range/2.0);
			return halfWidth+percentage*halfWidth;
		}

		/// <summary>
		/// Draws two masks around the midpoint of the range: the first mask's right margin and the
		/// second mask's left margin both come from GetRelativeMargin. When min and max are equal,
		/// both masks are reset to zero margins.
		/// </summary>
		private void CalculateRelativeToCenterRange() {
			Double value=IsRangeRounded ? Math.Round(RangeValue) : RangeValue;
			Double totalRange=MaximumRange-MinimumRange;
			if(Math.Abs(totalRange)<Double.Epsilon) {
				_partRangeMaskBorder.Margin=new Thickness(0.0, 0.0, 0.0, 0.0);
				_partRangeMaskBorder2.Margin=new Thickness(0.0, 0.0, 0.0, 0.0);
				return;
			}

			//Calculate the requested value relative to the center of the totalRange
			//Example: min -50,max 50: center at 0; min 30,max 50: center at 40; min 0,max 50: center at 25;
			Double center=MinimumRange+(totalRange/2.0);

			//Calculate the lower half range
			//If the value is higher than the center point, the value will be floored to the center point
			Double lowerHalf=Math.Max(center-value, 0.0);
			// With min -50, max 50 (center 0) and a width of 200: a value of 20 gives lowerHalf 0,
			// so the right margin is 100 (the midpoint). A value of -20 gives lowerHalf 20, so the
			// right margin is 140.
			Double lowerMargin=GetRelativeMargin(lowerHalf, totalRange);
			_partRangeMaskBorder.Margin=new Thickness(0.0, 0.0, lowerMargin, 0.0);

			//Calculate the upper half range
			//If the value is lower than the center point, the value will be floored to the center point
			Double upperHalf=Math.Max(value-center, 0.0);
			// With the same -50..50 range and a width of 200: a value of 20 gives upperHalf 20, so
			// the left margin is 140. A value of -20 gives upperHalf 0, so the left margin is 100.
			Double upperMargin=GetRelativeMargin(upperHalf, totalRange);
			_partRangeMaskBorder2.Margin=new Thickness(upperMargin, 0.0, 0.0, 0.0);
		}

		/// <summary>
		/// Fills from the left in proportion to how far RangeValue sits between min and max. With
		/// min 20, max 120, value 70 and a width of 200, the ratio is 0.5 and the mask's left
		/// margin is 100. A value outside min..max pins the mask at the nearest edge.
		/// </summary>
		private void CalculateRelativeToMinimumRange() {
			Double value=IsRangeRounded ? Math.Round(RangeValue) : RangeValue;
			Double totalRange=MaximumRange-MinimumRange; //Calculate the whole range
			// Double.Epsilon is the smallest positive double, so this test holds only when min and
			// max are exactly equal. In that case the mask is reset instead of dividing by zero.
			if(Math.Abs(totalRange)<Double.Epsilon) {
				_partRangeMaskBorder.Margin=new Thickness(0.0, 0.0, 0.0, 0.0);
				return;
			}

			//Calculate the percentage relative to the minimum value
			Double relativeValue=(value-MinimumRange)/totalRange;
			relativeValue=Math.Max(0.0, Math.Min(relativeValue, 1.0));

			//Calculate the distance between range, translate the mask
			Double width=_partRangeBorder.ActualWidth*relativeValue;
			_partRangeMaskBorder.Margin=new Thickness(width, 0.0, 0.0, 0.0);
		}

		/// <summary>
		/// Called on every range property change and on every resize of the range border. It does
		/// nothing before the template supplies PART_RangeBorder, or while IsRangeEnabled is false.
		/// </summary>
		private void CalculateRange() {
			//Skip the calculation if the range border is not ready or the range is disabled
			if(_partRangeBorder==null || !IsRangeEnabled)
				return;

			switch(RangeMode) {
				case UniformTextBoxRangeMode.Absolute:
					CalculateAbsoluteRange();
					break;
				case UniformTextBoxRangeMode.RelativeToCenter:
					CalculateRelativeToCenterRange();
					break;
				case UniformTextBoxRangeMode.RelativeToMinimum:
					CalculateRelativeToMinimumRange();
					break;
				default:
					// Reached only when RangeMode holds a value outside the three named modes,
					// such as one produced by a cast from an integer.
					throw new ArgumentOutOfRangeException();
			}
		}

		private void OnRangePropertyChanged(DependencyPropertyChangedEventArgs e) {
			CalculateRange();
		}

		private static void OnRangePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			(d as UniformTextBox)?.OnRangePropertyChanged(e);
		}

		/// <summary>
		/// The mask margins depend on the border's ActualWidth, so they must be recomputed whenever
		/// the border is resized.
		/// </summary>
		private void _partRangeBorder_SizeChanged(Object sender, SizeChangedEventArgs e) {
			CalculateRange();
		}

		///<summary>
		/// Gets or sets whether the range border is enabled
		///</summary>
		public Boolean IsRangeEnabled {
			get { return (Boolean)GetValue(IsRangeEnabledProperty); }
			set { SetValue(IsRangeEnabledProperty, value); }
		}

		///<summary>
		/// Gets or sets whether the range border position is rounded
		///</summary>
		public Boolean IsRangeRounded {
			get { return (Boolean)GetValue(IsRangeRoundedProperty); }
			set { SetValue(IsRangeRoundedProperty, value); }
		}

		///<summary>
		/// Gets or sets the lowest bound of the range border
		///</summary>
		public Double MinimumRange {
			get { return (Double)GetValue(MinimumRangeProperty); }
			set { SetValue(MinimumRangeProperty, value); }
		}

		///<summary>
		/// Gets or sets the highest bound of the range border
		///</summary>
		public Double MaximumRange {
			get { return (Double)GetValue(MaximumRangeProperty); }
			set { SetValue(MaximumRangeProperty, value); }
		}

		///<summary>
		/// Gets or sets the value representing the range border
		///</summary>
		public Double RangeValue {
			get { return (Double)GetValue(RangeValueProperty); }
			set { SetValue(RangeValueProperty, value); }
		}

		///<summary>
		/// Gets or sets the range mode which affects the way the range border is interpretted
		///</summary>
		public UniformTextBoxRangeMode RangeMode {
			get { return (UniformTextBoxRangeMode)GetValue(RangeModeProperty); }
			set { SetValue(RangeModeProperty, value); }
		}
		#endregion

		#region Status Icon
		///<summary>
		/// Identifies the <see cref="StatusIconDataContext"/> dependency property.
		///</summary>
		public static readonly DependencyProperty StatusIconDataContextProperty =
			DependencyProperty.Register(nameof(StatusIconDataContext), typeof(BindImagePseudoContext), typeof(UniformTextBox),
				new PropertyMetadata(null, OnStatusIconDataContextPropertyChanged));

		internal static readonly DependencyPropertyKey HasStatusIconPropertyKey =
			DependencyProperty.RegisterReadOnly(nameof(HasStatusIcon), typeof(Boolean), typeof(UniformTextBox),
				new FrameworkPropertyMetadata());

		/// <summary>
		/// HasStatusIcon is kept equal to whether a status icon context is set. It is read-only
		/// from outside.
		/// </summary>
		private void OnStatusIconDataContextPropertyChanged(DependencyPropertyChangedEventArgs e) {
			//Update the has status icon property
			SetValue(HasStatusIconPropertyKey, e.NewValue!=null);
		}

		private static void OnStatusIconDataContextPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			((UniformTextBox)d).OnStatusIconDataContextPropertyChanged(e);
		}

		///<summary>
		/// Gets or sets the status icon data context. null for not showing the icon
		///</summary>
		public BindImagePseudoContext StatusIconDataContext {
			get { return (BindImagePseudoContext)GetValue(StatusIconDataContextProperty); }
			set { SetValue(StatusIconDataContextProperty, value); }
		}

		///<summary>
		/// Gets whether the status icon is present
		///</summary>
		public Boolean HasStatusIcon {
			get { return (Boolean)GetValue(HasStatusIconPropertyKey.DependencyProperty); }
		}
		#endregion

		#region HintText
		///<summary>
		/// Identifies the <see cref="HintText"/> dependency property.
		///</summary>
		public static readonly DependencyProperty HintTextProperty =
			DependencyProperty.Register("HintText", typeof(String), typeof(UniformTextBox),
				new PropertyMetadata(null));

		///<summary>
		/// Gets or sets the hint text to be shown in the control
		///</summary>
		public String HintText {
			get { return (String)GetValue(HintTextProperty); }
			set { SetValue(HintTextProperty, value); }
		}
		#endregion

		#region Custom Button
		///<summary>
		/// Identifies the <see cref="CustomButtonCommand"/> dependency property.
		///</summary>
		public static readonly DependencyProperty CustomButtonCommandProperty =
			DependencyProperty.Register("CustomButtonCommand", typeof(ICommand), typeof(UniformTextBox),
				new PropertyMetadata(null, OnCustomButtonCommandPropertyChanged));

		///<summary>
		/// Identifies the <see cref="CustomButtonIcon"/> dependency property.
		///</summary>
		public static readonly DependencyProperty CustomButtonIconProperty =
			DependencyProperty.Register("CustomButtonIcon", typeof(ImageSource), typeof(UniformTextBox),
				new PropertyMetadata(null));

		///<summary>
		/// Identifies the <see cref="CustomButtonHoverIcon"/> dependency property.
		///</summary>
		public static readonly DependencyProperty CustomButtonHoverIconProperty =
			DependencyProperty.Register("CustomButtonHoverIcon", typeof(ImageSource), typeof(UniformTextBox),
				new PropertyMetadata(null));

		///<summary>
		/// Identifies the <see cref="CustomButtonStyle"/> dependency property.
		///</summary>
		public static readonly DependencyProperty CustomButtonStyleProperty =
			DependencyProperty.Register("CustomButtonStyle", typeof(UniformRibbonIconButtonStyle), typeof(UniformTextBox),
				new PropertyMetadata(UniformRibbonIconButtonStyle.Normal));

		///<summary>
		/// Identifies the <see cref="CustomButtonToolTip"/> dependency property.
		///</summary>
		public static readonly DependencyProperty CustomButtonToolTipProperty =
			DependencyProperty.Register("CustomButtonToolTip", typeof(Object), typeof(UniformTextBox),
				new PropertyMetadata(null));

		///<summary>
		/// Gets or sets the command of the custom button.
		/// If the command is not null, the button will be shown.
		///</summary>
		public ICommand CustomButtonCommand {
			get { return (ICommand)GetValue(CustomButtonCommandProperty); }
			set { SetValue(CustomButtonCommandProperty, value); }
		}

		///<summary>
		/// Gets or sets the custom button icon image.
		///</summary>
		public ImageSource CustomButtonIcon {
			get { return (ImageSource)GetValue(CustomButtonIconProperty); }
			set { SetValue(CustomButtonIconProperty, value); }
		}

		///<summary>
		/// Gets or sets the custom button on hover icon image.
		///</summary>
		public ImageSource CustomButtonHoverIcon {
			get { return (ImageSource)GetValue(CustomButtonHoverIconProperty); }
			set { SetValue(CustomButtonHoverIconProperty, value); }
		}

		///<summary>
		/// Gets or sets the custom button style.
		///</summary>
		public UniformRibbonIconButtonStyle CustomButtonStyle {
			get { return (UniformRibbonIconButtonStyle)GetValue(CustomButtonStyleProperty); }
			set { SetValue(CustomButtonStyleProperty, value); }
		}

		///<summary>
		/// Gets or sets the custom button tool tip.
		///</summary>
		public Object CustomButtonToolTip {
			get { return GetValue(CustomButtonToolTipProperty); }
			set { SetValue(CustomButtonToolTipProperty, value); }
		}

		///<summary>
		/// Gets whether the has custom button. Read-only property.
		///</summary>
		public Boolean HasCustomButton {
			get { return (Boolean)GetValue(HasCustomButtonPropertyKey.DependencyProperty); }
		}

		internal static readonly DependencyPropertyKey HasCustomButtonPropertyKey=
			DependencyProperty.RegisterReadOnly("HasCustomButton", typeof(Boolean), typeof(UniformTextBox),
				new FrameworkPropertyMetadata());

		/// <summary>
		/// HasCustomButton is kept equal to whether a command is set. The template can use it to
		/// show or hide the button.
		/// </summary>
		private void OnCustomButtonCommandPropertyChanged(DependencyPropertyChangedEventArgs e) {

			//Update property key whether the control has custom button or not
			SetValue(HasCustomButtonPropertyKey, e.NewValue!=null);
		}

		private static void OnCustomButtonCommandPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			((UniformTextBox)d).OnCustomButtonCommandPropertyChanged(e);
		}
		#endregion

		#region Constructor
		///<summary>
		/// Initialize an instance of <see cref="UniformTextBox"/> with appropriate resource style key.
		///</summary>
		static UniformTextBox() {
			// Points the default style at this type, so the template comes from the theme style
			// keyed by UniformTextBox. That template is expected to provide the PART_ elements
			// listed on the class.
			DefaultStyleKeyProperty.OverrideMetadata(
				typeof(UniformTextBox),
				new FrameworkPropertyMetadata(typeof(UniformTextBox)));
		}

		///<summary>
		/// Creates a new instance of this object.
		///</summary>
		public UniformTextBox() {
			// The control subscribes to its own focus events for the lifetime of the instance, so
			// the popup closes when focus leaves the text box.
			LostFocus+=UniformTextBox_LostFocus;
			LostKeyboardFocus+=UniformTextBox_LostKeyboardFocus;
		}
		#endregion

		#region Event Handlers
		/// <summary>
		/// Toggles the popup directly, then mirrors the state into IsPopupOpen so that two-way
		/// bindings see it. The resulting property callback sets the same IsOpen value and focuses
		/// the content when opening.
		/// </summary>
		private void _partPopupButton_Click(Object sender, RoutedEventArgs e) {
			if(_popup==null)
				return;

			//If the content in the popup control does not have any data context or the data context provided by the popup control does not reference to 
			//the main UI data context, set the popup control's data context to be the UI control's data context
			if(_control.DataContext==null || !_control.DataContext.References(DataContext))
				_control.DataContext=DataContext;

			//This is actually a hack to prevent the border setting a null brush
			if(_border.Background==null)
				_border.Background=PopupBackground;

			_popup.IsOpen=!_popup.IsOpen;
			IsPopupOpen=_popup.IsOpen;
		}
		#endregion

		#region Overrides
		///<summary>
		/// Occurs when the control has applied its template.
		///</summary>
		public override void OnApplyTemplate() {
			// Handlers are removed from the previous template's parts before new ones are looked
			// up. Otherwise a reapplied template would leave the old parts still raising events
			// into this instance.
			if(_partPopupButton!=null)
				_partPopupButton.Click-=_partPopupButton_Click;
			if(_partRangeBorder!=null)
				_partRangeBorder.SizeChanged-=_partRangeBorder_SizeChanged;

			base.OnApplyTemplate();
			// Every part is optional: a missing part, or one of the wrong type, gives null here.
			// The range bar is drawn once the new border raises SizeChanged.
			_partPopupButton=GetTemplateChild("PART_PopupButton") as Button;
			_partRangeBorder=GetTemplateChild("PART_RangeBorder") as Border;
			_partRangeMaskBorder=GetTemplateChild("PART_RangeMaskBorder") as Border;
			_partRangeMaskBorder2=GetTemplateChild("PART_RangeMaskBorder2") as Border;
			if(_partPopupButton!=null)
				_partPopupButton.Click+=_partPopupButton_Click;
			if(_partRangeBorder!=null)
				_partRangeBorder.SizeChanged+=_partRangeBorder_SizeChanged;
		}

		/// <summary>
		/// The interface's Unloaded event is forwarded to FrameworkElement.Unloaded, so handlers
		/// added through the interface are raised by the normal unload.
		/// </summary>
		event RoutedEventHandler ITextValidTextBox.Unloaded {
			add { Unloaded+=value; }
			remove { Unloaded-=value; }
		}
		#endregion
	}
}
