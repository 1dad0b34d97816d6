using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Shapes;
using Quaneren.Core;
using Quaneren.Core.Mathematics;

namespace Quaneren.Presentation.Core.ColorPicking
{
    /// <summary>
    /// A color picker using the wheel as an interface. This control can pick colors
    /// using only one color component each time (this component can be the Hue, the
    /// Saturation, the Lightness or the Alpha (transparency) component). The other
    /// components must be set at the moment the user enter the control.
    /// Except when multiple colors are provided throught the ItemsSource property,
    /// slices in the wheel represent the color components uniformly from 0 to 1.
    /// Previewing a color is done by the mouse cursor moving on a wheel slice.
    /// Selecting a color is done by clicking on a shape (default behavior). Slices
    /// can also be selected in code : just set the appropriate properties.
    /// The control can animate the pointed slice for more visual effect (enabled by
    /// default). Also, slices' strokes can be customized.
    /// </summary>

    [TemplatePart(Name = "PART_Wheel", Type = typeof(Grid))]
    [System.Reflection.Obfuscation(Exclude = true)]
    public class ColorWheelPicker : Control
    {
        private Grid partWheel;
        /// <summary>
        /// Holds the only slice currently pushed out, or null. It is cleared by
        /// RestoreLastAnimatedPath.
        /// </summary>
        private Path lastAnimatedPath;
        /// <summary>
        /// Maps each drawn slice to its angles, component value and transform. It is rebuilt
        /// together with the panel's children in BuildWheel.
        /// </summary>
        private Dictionary<Path, ColorWheelPickerSliceLocation> pathLocations = new Dictionary<Path, ColorWheelPickerSliceLocation>();
        /// <summary>
        /// True while SelectSlice assigns SelectedColor, so the change handler does not run.
        /// </summary>
        private bool isSelectingSlice;

        /// <summary>
        /// Initializes static members of the <see cref="ColorWheelPicker"/> class.
        /// </summary>
        static ColorWheelPicker()
        {
            PickerTypeProperty =
                DependencyProperty.Register("PickerType", typeof(ColorWheelPickerType), typeof(ColorWheelPicker),
                                            new UIPropertyMetadata(ColorWheelPickerType.Hue, OnPickerTypeChanged));

            ItemsSourceProperty =
                DependencyProperty.Register("ItemsSource", typeof(IEnumerable<double>), typeof(ColorWheelPicker),
                                            new UIPropertyMetadata(null, OnItemsSourceChanged));

            AutoGeneratingCountProperty =
                DependencyProperty.Register("AutoGeneratingCount", typeof(int), typeof(ColorWheelPicker),
                                            new FrameworkPropertyMetadata(17, FrameworkPropertyMetadataOptions.AffectsRender,
                                            OnAutoGeneratingCountPropertyChanged, OnCoerceAutoGeneratingCountProperty),
                                            OnValidateAutoGeneratingCountProperty);

            HueProperty =
                DependencyProperty.Register("Hue", typeof(double), typeof(ColorWheelPicker),
                                            new FrameworkPropertyMetadata(0.0, OnHuePropertyChanged, OnCoerceHueProperty),
                                            OnValidateHueProperty);

            SaturationProperty =
                DependencyProperty.Register("Saturation", typeof(double), typeof(ColorWheelPicker),
                                            new FrameworkPropertyMetadata(1.0, OnSaturationPropertyChanged, OnCoerceSaturationProperty),
                                            OnValidateSaturationProperty);

            LightnessProperty =
                DependencyProperty.Register("Lightness", typeof(double), typeof(ColorWheelPicker),
                                            new FrameworkPropertyMetadata(0.5, OnLightnessPropertyChanged, OnCoerceLightnessProperty),
                                            OnValidateLightnessProperty);

            AlphaProperty =
                DependencyProperty.Register("Alpha", typeof(double), typeof(ColorWheelPicker),
                                            new FrameworkPropertyMetadata(1.0, OnAlphaPropertyChanged, OnCoerceAlphaProperty),
                                            OnValidateAlphaProperty);

            SliceStrokeBrushProperty =
                DependencyProperty.Register("SliceStrokeBrush", typeof(Brush), typeof(ColorWheelPicker),
                                            new UIPropertyMetadata(new SolidColorBrush(Color.FromArgb(255, 128, 128, 128))));

            SliceStrokeThicknessProperty =
                DependencyProperty.Register("SliceStrokeThickness", typeof(double), typeof(ColorWheelPicker),
                                            new UIPropertyMetadata(1.0));

            // This single effect instance is the default for every control. AnimatePath clones it
            // before animating so that instances are never shared in animation.
            SliceEffectProperty =
                DependencyProperty.Register("SliceEffect", typeof(Effect), typeof(ColorWheelPicker),
                                            new UIPropertyMetadata(new DropShadowEffect()
                                            {
                                                BlurRadius = 3,
                                                ShadowDepth = 3,
                                                Color = Color.FromArgb(255, 0, 0, 0),
                                                Opacity = 0.3,
                                                RenderingBias = RenderingBias.Performance
                                            }));

            IsAnimatedProperty =
                DependencyProperty.Register("IsAnimated", typeof(bool), typeof(ColorWheelPicker), new UIPropertyMetadata(true));

            AnimationDurationProperty =
                DependencyProperty.Register("AnimationDuration", typeof(Duration), typeof(ColorWheelPicker),
                                            new UIPropertyMetadata(new Duration(TimeSpan.FromMilliseconds(200))));

            SliceAnimationXOffsetProperty =
                DependencyProperty.Register("SliceAnimationXOffset", typeof(double), typeof(ColorWheelPicker),
                                            new UIPropertyMetadata(0.04));

            SliceAnimationYOffsetProperty =
                DependencyProperty.Register("SliceAnimationYOffset", typeof(double), typeof(ColorWheelPicker),
                                            new UIPropertyMetadata(0.04));

            CenterXOffsetProperty =
                DependencyProperty.Register("CenterXOffset", typeof(double), typeof(ColorWheelPicker),
                                            new UIPropertyMetadata(0.01));

            CenterYOffsetProperty =
                DependencyProperty.Register("CenterYOffset", typeof(double), typeof(ColorWheelPicker),
                                            new UIPropertyMetadata(0.01));

            IsShadowDirectionFixedProperty =
                DependencyProperty.Register("IsShadowDirectionFixed", typeof(bool), typeof(ColorWheelPicker),
                                            new UIPropertyMetadata(true));

            IsTogglableProperty =
                DependencyProperty.Register("IsTogglable", typeof(bool), typeof(ColorWheelPicker),
                                            new UIPropertyMetadata(false));

            IsFillBrushOnStrokesProperty =
                DependencyProperty.Register("IsFillBrushOnStrokes", typeof(bool), typeof(ColorWheelPicker),
                                            new UIPropertyMetadata(false));

            IsSmoothingProperty =
                DependencyProperty.Register("IsSmoothing", typeof(bool), typeof(ColorWheelPicker),
                                            new UIPropertyMetadata(true));

            SmoothingColorProperty =
                DependencyProperty.Register("SmoothingColor", typeof(Color), typeof(ColorWheelPicker),
                                            new UIPropertyMetadata(Color.FromArgb(255, 230, 230, 230)));

            IsSelectionStrokeBrushEnabledProperty =
                DependencyProperty.Register("IsSelectionStrokeBrushEnabled", typeof(bool), typeof(ColorWheelPicker),
                                            new UIPropertyMetadata(true));

            SelectionStrokeBrushProperty =
                DependencyProperty.Register("SelectionStrokeBrush", typeof(Brush), typeof(ColorWheelPicker),
                                            new UIPropertyMetadata(new SolidColorBrush(Color.FromArgb(255, 64, 64, 64))));

            SelectionStrokeThicknessProperty =
                DependencyProperty.Register("SelectionStrokeThickness", typeof(double), typeof(ColorWheelPicker),
                                            new UIPropertyMetadata(2.0));

            // -1 means no selection. The index refers to child order in PART_Wheel and is not
            // validated on set.
            SelectedIndexProperty =
                DependencyProperty.Register("SelectedIndex", typeof(int), typeof(ColorWheelPicker), new UIPropertyMetadata(-1));

            SelectedColorProperty =
                DependencyProperty.Register("SelectedColor", typeof(HSLColor), typeof(ColorWheelPicker),
                                            new UIPropertyMetadata(null, OnSelectedColorChanged));

            AutoPaddingProperty =
                DependencyProperty.Register("AutoPadding", typeof(bool), typeof(ColorWheelPicker), new UIPropertyMetadata(false));

            // The default style is looked up by this type's key, so the theme must define a
            // template that provides PART_Wheel.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ColorWheelPicker),
                                                     new FrameworkPropertyMetadata(typeof(ColorWheelPicker)));
        }

        /// <summary>
        /// Returns the template part specified with the given name. If not found,
        /// or if found template part is not of the expected type, an exception is
        /// thrown.
        /// </summary>
        /// <typeparam name="T">The type of the expected element</typeparam>
        /// <param name="partName">The name of the element to find</param>
        /// <returns>The found template part</returns>
        /// <exception cref="NotImplementedException">
        /// Required template part not implemented.
        /// </exception>
        private T GetTemplatePart<T>(string partName) where T : class
        {
            // GetTemplateChild returns null when the template has no part of that name, and the
            // "as" cast also yields null when the part has the wrong type, so both cases reach the
            // exception below.
            T templatePart = this.GetTemplateChild(partName) as T;

            if (templatePart == null)
            {
                throw new NotImplementedException("Required template part not implemented.");
            }

            return templatePart;
        }

        /// <summary>
        /// Returns an enumeration of uniformly distributed double values
        /// come from the AutoGeneratingCount property.
        /// </summary>
        /// <returns>
        /// A generated enumeration of double values from 0 to 1.
        /// </returns>
        private IEnumerable<double> GetGeneratedComponentValues()
        {
            // Values run from 0 up to but never reaching 1. With a count of 4 they are 0, 0.25,
            // 0.5 and 0.75, so the first and last slices of a hue wheel do not both show red.
            double componentStep = 1.0 / AutoGeneratingCount;
            double componentValue = 0.0;

            for (int i = 0; i < AutoGeneratingCount; i++)
            {
                yield return componentValue;
                // The step is added repeatedly, so later values carry accumulated floating-point
                // error. They may differ slightly from i / count.
                componentValue += componentStep;
            }
        }

        /// <summary>
        /// Returns an enumeration of double values to be shown in the color wheel,
        /// respecting the order of the values collection in the ItemsSource property.
        /// If the ItemsSource property is not set, automatically generated ones are
        /// retrieved.
        /// </summary>
        /// <returns>
        /// An enumeration of double values coming from the ItemsSource property, or
        /// generated if this property is null.
        /// </returns>
        private IEnumerable<double> GetComponentValues()
        {
            // The custom values are used in their given order and are not clamped or sorted. Slice
            // i is always drawn at the i-th angle step.
            if (ItemsSource != null)
            {
                return ItemsSource;
            }

            return GetGeneratedComponentValues();
        }

        /// <summary>
        /// Returns an enumeration of ColorWheelPickerSliceLocation objects.
        /// </summary>
        /// <returns>
        /// An enumeration of ColorWheelPickerSliceLocation objects.
        /// </returns>
        private IEnumerable<ColorWheelPickerSliceLocation> GetSliceLocations()
        {
            // The values are materialised once because the count is needed for the angle step
            // before the loop starts. This also keeps a lazy ItemsSource from being enumerated
            // twice here.
            List<double> componentValues = GetComponentValues().ToList();
            // Every slice gets an equal angle regardless of its value. For 17 slices the step is
            // 2π/17, about 0.3696 rad or 21.18°. An empty source gives no iterations, so no slices
            // are built.
            double angleStep = (Math.PI * 2) / componentValues.Count;

            for (int i = 0; i < componentValues.Count; i++)
            {
                double componentValue = componentValues[i];
                // Angles start at 0, which is the positive X axis. Because screen Y points down,
                // increasing angles move clockwise on screen.
                double angle1 = i * angleStep;
                double angle2 = (i + 1) * angleStep;

                yield return new ColorWheelPickerSliceLocation(angle1, angle2, componentValue);
            }
        }

        /// <summary>
        /// Returns a color built from the mode of this color picker and the provided
        /// component value.
        /// </summary>
        /// <param name="componentValue">The component value</param>
        /// <returns>
        /// A color built from the mode of this color picker and the provided component
        /// value.
        /// </returns>
        private HSLColor GetColorFromComponent(double componentValue)
        {
            // Only the component that matches PickerType comes from the slice. The other three are
            // the control's current Hue, Saturation, Lightness and Alpha values.
            switch (PickerType)
            {
                case ColorWheelPickerType.Hue:
                    return new HSLColor(componentValue, Saturation, Lightness, Alpha);
                case ColorWheelPickerType.Saturation:
                    return new HSLColor(Hue, componentValue, Lightness, Alpha);
                case ColorWheelPickerType.Lightness:
                    return new HSLColor(Hue, Saturation, componentValue, Alpha);
                case ColorWheelPickerType.Alpha:
                    return new HSLColor(Hue, Saturation, Lightness, componentValue);
            }

            // This is reached only when PickerType holds a value outside the four handled members.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Returns the brush from the slice location component value and the smoothing
        /// properties of the control.
        /// </summary>
        /// <param name="location">The location of the slice</param>
        /// <returns>
        /// The brush of the slice at the appropriate location.
        /// </returns>
        private Brush GetSliceBrush(ColorWheelPickerSliceLocation location)
        {
            HSLColor color = GetColorFromComponent(location.ComponentValue);

            if (IsSmoothing)
            {
                // The gradient runs from SmoothingColor at relative point (1,0) to the slice
                // colour at (0,0). It is then rotated about the brush centre by the slice's mean
                // angle, so the two ends follow the slice's direction around the wheel.
                return new LinearGradientBrush()
                {
                    StartPoint = new Point(1.0, 0.0),
                    EndPoint = new Point(0.0, 0.0),
                    GradientStops =
                    {
                        new GradientStop(SmoothingColor, 0.0),
                        new GradientStop((Color)color, 1.0)
                    },
                    RelativeTransform = new RotateTransform(location.MeanAngle.ToDegrees(), 0.5, 0.5)
                };
            }
            
            return new SolidColorBrush((Color)color);
        }

        /// <summary>
        /// Creates a binding expression of a specified dependency property with the
        /// given property path.
        /// </summary>
        /// <param name="element">The framework element to bind from</param>
        /// <param name="property">The dependency property to bind</param>
        /// <param name="propertyName">The property name path to bind</param>
        private void MakeBinding(FrameworkElement element, DependencyProperty property, string propertyName)
        {
            // Source is the control itself, so later changes to the bound property restyle every
            // slice without rebuilding the wheel.
            element.SetBinding(property, new Binding(propertyName) { Source = this });
        }

        /// <summary>
        /// Makes and returns a double animation with the given "to" value and the
        /// given duration.
        /// </summary>
        /// <param name="to">The "to" value of the animation</param>
        /// <param name="duration">The duration of the animation</param>
        /// <returns>
        /// The made double animation.
        /// </returns>
        private static DoubleAnimation MakeAnimation(double to, Duration duration)
        {
            // No From is set, so each animation starts from the current animated value. A slice
            // that is left mid-animation therefore reverses smoothly instead of jumping. A
            // DecelerationRatio of 1.0 makes the whole movement ease out.
            return new DoubleAnimation()
            {
                To = to,
                Duration = duration,
                DecelerationRatio = 1.0
            };
        }

        /// <summary>
        /// Restores the last animated path if any is animated, doing a reverse animation
        /// of that path.
        /// </summary>
        private void RestoreLastAnimatedPath()
        {
            // The dictionary check matters because BuildWheel clears pathLocations. A path
            // remembered from a wheel that has since been rebuilt is then ignored.
            if (lastAnimatedPath == null || !pathLocations.ContainsKey(lastAnimatedPath))
            {
                return;
            }

            ColorWheelPickerSliceLocation location = pathLocations[lastAnimatedPath];

            location.Transform.BeginAnimation(TranslateTransform.XProperty, MakeAnimation(0, AnimationDuration));
            location.Transform.BeginAnimation(TranslateTransform.YProperty, MakeAnimation(0, AnimationDuration));

            DropShadowEffect effect = lastAnimatedPath.Effect as DropShadowEffect;

            if (effect == null)
            {
                lastAnimatedPath.Effect = null;
            }
            else
            {
                // The path is copied to a local so the Completed handler still refers to it.
                // lastAnimatedPath is set to null below before the animation finishes.
                Path path = lastAnimatedPath;
                DoubleAnimation animation = MakeAnimation(0, AnimationDuration);
                // The effect is removed only after the shadow has shrunk back to zero, so the
                // slice does not lose its shadow abruptly.
                animation.Completed += (s, e) => { path.Effect = null; };

                effect.BeginAnimation(DropShadowEffect.ShadowDepthProperty, animation);
            }

            lastAnimatedPath = null;
        }

        /// <summary>
        /// Animates the given path in the wheel control. For this, the path must
        /// exist in the control.
        /// </summary>
        /// <param name="path">The path to animate</param>
        private void AnimatePath(Path path)
        {
            // The size is read before the previous slice is restored. Only one slice is ever
            // pushed out at a time, because the restore always runs before a new animation starts.
            Size size = new Size(partWheel.ActualWidth, partWheel.ActualHeight);
            RestoreLastAnimatedPath();

            ColorWheelPickerSliceLocation location = pathLocations[path];

            // The slice moves outwards along its mean angle by a fraction of the panel size. For a
            // 200-wide panel, an offset of 0.04 and a mean angle of 0, X moves to 8 and Y to 0.
            Point transformedPosition = new Point(size.Width * SliceAnimationXOffset * Math.Cos(location.MeanAngle),
                                                  size.Height * SliceAnimationYOffset * Math.Sin(location.MeanAngle));

            location.Transform.BeginAnimation(TranslateTransform.XProperty, MakeAnimation(transformedPosition.X, AnimationDuration));
            location.Transform.BeginAnimation(TranslateTransform.YProperty, MakeAnimation(transformedPosition.Y, AnimationDuration));

            DropShadowEffect effect = SliceEffect as DropShadowEffect;

            if (effect == null)
            {
                path.Effect = SliceEffect;
            }
            else
            {
                // The effect is cloned per path so that animating it does not touch the
                // SliceEffect value. That value may be the single default instance from the
                // property metadata, shared by every control.
                DropShadowEffect animatableEffect = effect.CloneCurrentValue();

                if (!IsShadowDirectionFixed)
                {
                    // This converts the slice angle into the shadow's direction convention. For
                    // example, a mean angle of 0 gives -(0 - π/2), which is 90°.
                    animatableEffect.Direction = (-(location.MeanAngle - (Math.PI / 2))).ToDegrees();
                }

                // The shadow starts at zero depth and grows to the configured ShadowDepth,
                // mirroring the reverse animation in RestoreLastAnimatedPath.
                animatableEffect.ShadowDepth = 0.0;

                animatableEffect.BeginAnimation(DropShadowEffect.ShadowDepthProperty,
                                                MakeAnimation(effect.ShadowDepth, AnimationDuration));

                path.Effect = animatableEffect;
            }
            
            lastAnimatedPath = path;
        }

        /// <summary>
        /// When the mouse cursor enters in a slice, animate this slice (if the control
        /// is configured like so) and raise the PreviewSlice event.
        /// </summary>
        /// <param name="sender">The slice where the mouse cursor entered</param>
        /// <param name="e">Mouse event data</param>
        private void Path_MouseEnter(object sender, MouseEventArgs e)
        {
            Path path = (Path)sender;

            if (IsAnimated)
            {
                AnimatePath(path);
            }
            
            // The preview is raised even when animation is off.
            OnPreviewSlice(path);
        }

        /// <summary>
        /// Deselects the current slice and return an enumeration value indicating
        /// the behavior to adopt to select the next slice. This value will be
        /// <c>NotSelected</c> if no slice is currently selected. It will be
        /// <c>Toggled</c> if the IsTogglable property is activated and the currently
        /// selected slice is the new selected slice (so goal is to deselect the same
        /// slice). Otherwise the value will be <c>Deselected</c> (implying that the
        /// goal is to select another slice).
        /// </summary>
        /// <param name="newSelectedPath">The slice about to be selected</param>
        /// <returns>
        /// An enumeration value indicating the behavior to adopt to select the next
        /// slice.
        /// </returns>
        private ColorWheelPickerDeselectResult DeselectCurrentSlice(Path newSelectedPath)
        {
            // When SelectedIndex is -1 or points past the current children, there is nothing to
            // undo and no toggle can happen.
            if (SelectedIndex < 0 || SelectedIndex >= partWheel.Children.Count)
            {
                return ColorWheelPickerDeselectResult.NotSelected;
            }

            Path currentSelectedPath = (Path)partWheel.Children[SelectedIndex];

            // This restores the stroke style that BuildWheel gave the slice, undoing the selection
            // stroke bindings.
            if (IsFillBrushOnStrokes)
            {
                currentSelectedPath.Stroke = currentSelectedPath.Fill;
            }
            else
            {
                MakeBinding(currentSelectedPath, Path.StrokeProperty, "SliceStrokeBrush");
            }

            MakeBinding(currentSelectedPath, Path.StrokeThicknessProperty, "SliceStrokeThickness");
            // The slice's z-index is reset to its child index, its original stacking. SelectSlice
            // lifts the selected slice above all others by using Children.Count.
            Panel.SetZIndex(currentSelectedPath, SelectedIndex);

            if (IsTogglable && currentSelectedPath == newSelectedPath)
            {
                // In toggle mode, clicking the selected slice again leaves no selection.
                // SelectedColor is left unchanged.
                SelectedIndex = -1;
                return ColorWheelPickerDeselectResult.Toggled;
            }
            else
            {
                return ColorWheelPickerDeselectResult.Deselected;
            }
        }

        /// <summary>
        /// Selects the given slice and then, raise the SliceSelected event.
        /// </summary>
        /// <param name="path">The slice to select</param>
        private void SelectSlice(Path path)
        {
            // A toggle means the click only deselected the slice, so no new selection and no
            // SliceSelected event follow.
            if (DeselectCurrentSlice(path) == ColorWheelPickerDeselectResult.Toggled)
            {
                return;
            }

            ColorWheelPickerSliceLocation location = pathLocations[path];

            // Child order matches the order of GetSliceLocations, so this index also identifies
            // the component value's position in the source.
            SelectedIndex = partWheel.Children.IndexOf(path);
            // Setting SelectedColor would re-enter OnSelectedColorChanged, so that handler is
            // skipped while this assignment runs.
            isSelectingSlice = true;
            try
            {
                SelectedColor = GetColorFromComponent(location.ComponentValue);
            }
            finally
            {
                isSelectingSlice = false;
            }

            if (IsSelectionStrokeBrushEnabled)
            {
                MakeBinding(path, Path.StrokeProperty, "SelectionStrokeBrush");
                MakeBinding(path, Path.StrokeThicknessProperty, "SelectionStrokeThickness");
            }

            // Children.Count is higher than any index assigned in DeselectCurrentSlice, so the
            // selected slice and its thicker stroke draw on top of its neighbours.
            Panel.SetZIndex(path, partWheel.Children.Count);
            OnSliceSelected();
        }

        /// <summary>
        /// When the left mouse button is down while over a slice, select this slice
        /// and raise the SliceSelected event.
        /// </summary>
        /// <param name="sender">The slice where the mouse button was pressed</param>
        /// <param name="e">Mouse event data</param>
        private void Path_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only the left button selects. Other buttons are ignored and leave the event
            // unhandled.
            if (e.ChangedButton == MouseButton.Left)
            {
                SelectSlice((Path)sender);
            }
        }

        /// <summary>
        /// Rebuilds the wheel when the size of the wheel panel has changed.
        /// </summary>
        /// <param name="sender">The wheel panel</param>
        /// <param name="e">Size changed event data</param>
        private void partWheel_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (AutoPadding)
            {
                // Each side gets half the slice's travel distance. For a 200-wide panel with an
                // offset of 0.04, the margin is 4 on the left and 4 on the right.
                double paddingX = (e.NewSize.Width * SliceAnimationXOffset) / 2.0;
                double paddingY = (e.NewSize.Height * SliceAnimationYOffset) / 2.0;

                partWheel.Margin = new Thickness(paddingX, paddingY, paddingX, paddingY);
                partWheel.InvalidateMeasure();
            }

            // All slices are rebuilt on every size change because their geometry is in absolute
            // pixels taken from ActualWidth and ActualHeight.
            BuildWheel();
        }

        /// <summary>
        /// Restores the last animated path when the mouse cursor has left the wheel
        /// area.
        /// </summary>
        /// <param name="sender">The wheel panel</param>
        /// <param name="e">Mouse event data</param>
        private void partWheel_MouseLeave(object sender, MouseEventArgs e)
        {
            // Leaving the whole wheel, not just a slice, is what pulls the last slice back. Moving
            // between slices is handled by AnimatePath.
            RestoreLastAnimatedPath();
        }

        /// <summary>
        /// When applying the template of the control, binds some template callbacks
        /// and find the wheel panel to assign.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // A missing or wrongly typed PART_Wheel throws here, so every template must supply a
            // Grid with that name.
            partWheel = GetTemplatePart<Grid>("PART_Wheel");
            partWheel.SizeChanged += partWheel_SizeChanged;
            partWheel.MouseLeave += partWheel_MouseLeave;
        }

        /// <summary>
        /// Returns the path matched with the given component value, matching its
        /// component value to the one in the path location list.
        /// </summary>
        /// <param name="componentValue">The component value</param>
        /// <returns>
        /// The matched path with the given component value.
        /// </returns>
        private Path GetPathFromComponent(double componentValue)
        {
            // This picks the slice whose value is nearest to the requested one, so any value in
            // range maps to some slice. With 4 generated slices, a value of 0.6 picks the 0.5
            // slice. An empty wheel yields null.
            var result =
                (from location in pathLocations
                 orderby Math.Abs(location.Value.ComponentValue - componentValue)
                 select new { Shape = location.Key, Delta = Math.Abs(location.Value.ComponentValue - componentValue) })
                 .FirstOrDefault();

            if (result == null)
            {
                return null;
            }

            return result.Shape;
        }

        /// <summary>
        /// Returns the path matched with the given color, matching its related
        /// component with the one in the path location list.
        /// </summary>
        /// <param name="color">The HSL color</param>
        /// <returns>
        /// The matched path with the given HSL color.
        /// </returns>
        private Path GetPathFromColor(HSLColor color)
        {
            // Only the component matching PickerType is compared. The color's other components are
            // ignored when locating the slice.
            switch (PickerType)
            {
                case ColorWheelPickerType.Hue:
                    return GetPathFromComponent(color.Hue);
                case ColorWheelPickerType.Saturation:
                    return GetPathFromComponent(color.Saturation);
                case ColorWheelPickerType.Lightness:
                    return GetPathFromComponent(color.Lightness);
                case ColorWheelPickerType.Alpha:
                    return GetPathFromComponent(color.Alpha);
            }

            return null;
        }

        /// <summary>
        /// Sets one of the current component of this color picker from the given
        /// color.
        /// </summary>
        /// <param name="color">The HSL color</param>
        public void SetColor(HSLColor color)
        {
            // Nothing happens when the wheel has no slices, for example before the template is
            // applied or while the panel has zero size.
            Path path = GetPathFromColor(color);

            if (path != null)
            {
                SelectSlice(path);
            }
        }

        /// <summary>
        /// Occurs when some slice was selected.
        /// </summary>
        public event ColorWheelPickerEventHandler SliceSelected;

        /// <summary>
        /// Occurs when the mouse cursor was over a slice.
        /// </summary>
        public event ColorWheelPickerEventHandler PreviewSlice;

        /// <summary>
        /// Raises the SliceSelected event with color arguments built from the
        /// SelectedColor property.
        /// </summary>
        private void OnSliceSelected()
        {
            // The handler is copied to a local so that unsubscribing between the null check and
            // the call cannot cause a null invocation.
            var handler = SliceSelected;

            if (handler != null)
            {
                handler(this, new ColorWheelPickerEventArgs(SelectedColor));
            }
        }

        /// <summary>
        /// Raises the PreviewSlice event with color arguments built from the
        /// slice's location and the color of this slice from the current properties
        /// of this control.
        /// </summary>
        /// <param name="path">The previewed slice</param>
        private void OnPreviewSlice(Path path)
        {
            var handler = PreviewSlice;

            if (handler != null)
            {
                // The previewed colour is recomputed from the current component properties rather
                // than read from the slice brush.
                var location = pathLocations[path];
                handler(this, new ColorWheelPickerEventArgs(GetColorFromComponent(location.ComponentValue)));
            }
        }

        /// <summary>
        /// Build the color wheel from the path location list created into this
        /// method.
        /// </summary>
        private void BuildWheel()
        {
            // The map is cleared even when there is no panel yet, so stale paths never remain in
            // it.
            pathLocations.Clear();

            if (partWheel == null)
                return;
            
            partWheel.Children.Clear();

            // With a zero size, the wheel stays empty until SizeChanged calls this method again.
            if (partWheel.ActualWidth <= 0.0 || partWheel.ActualHeight <= 0.0)
                return;

            Size size = new Size(partWheel.ActualWidth, partWheel.ActualHeight);
            double radiusX = size.Width / 2.0;
            double radiusY = size.Height / 2.0;

            foreach (ColorWheelPickerSliceLocation location in GetSliceLocations())
            {
                Point circleOuterPoint1 = new Point(radiusX + (radiusX * Math.Cos(location.Angle1)),
                                                    radiusY + (radiusY * Math.Sin(location.Angle1)));

                Point circleOuterPoint2 = new Point(radiusX + (radiusX * Math.Cos(location.Angle2)),
                                                    radiusY + (radiusY * Math.Sin(location.Angle2)));

                Brush sliceBrush = GetSliceBrush(location);

                // The slice's apex is pushed out from the wheel centre along its mean angle, which
                // leaves a small gap between slices. For a 200-wide panel with an offset of 0.01,
                // the shift is up to 2 pixels.
                Point circleCenter = new Point(radiusX + (size.Width * CenterXOffset * Math.Cos(location.MeanAngle)),
                                               radiusY + (size.Height * CenterYOffset * Math.Sin(location.MeanAngle)));

                Path path = new Path()
                {
                    Data = new PathGeometry(new PathFigure[]
                    {
                        new PathFigure(circleCenter, new PathSegment[]
                        {
                            new LineSegment(circleOuterPoint1, true),
                            new ArcSegment(circleOuterPoint2, new Size(radiusX, radiusY), 0,
                                           false, SweepDirection.Clockwise, false),
                            new LineSegment(circleOuterPoint2, true)
                        }, true)
                    }),
                    Fill = sliceBrush,
                    RenderTransform = location.Transform,
                    UseLayoutRounding = false,
                    SnapsToDevicePixels = true,
                    StrokeStartLineCap = PenLineCap.Round,
                    StrokeEndLineCap = PenLineCap.Round,
                    StrokeLineJoin = PenLineJoin.Round
                };

                if (IsFillBrushOnStrokes)
                {
                    path.Stroke = sliceBrush;
                }
                else
                {
                    MakeBinding(path, Path.StrokeProperty, "SliceStrokeBrush");
                }

                MakeBinding(path, Path.StrokeThicknessProperty, "SliceStrokeThickness");
                path.MouseEnter += Path_MouseEnter;
                path.MouseDown += Path_MouseDown;

                // Slices are added to the panel and to the map in the same order, keeping child
                // indices and slice locations aligned.
                partWheel.Children.Add(path);
                pathLocations.Add(path, location);
            }

            // After a rebuild, a surviving index is reselected, which reapplies the selection
            // stroke and raises SliceSelected again.
            if (SelectedIndex >= 0 && SelectedIndex < partWheel.Children.Count)
            {
                Path path = (Path)partWheel.Children[SelectedIndex];
                SelectSlice(path);
            }
            else
            {
                // When there is no colour yet, one is taken from the current component properties,
                // so the nearest slice gets selected.
                if (SelectedColor == null)
                {
                    SelectedColor = new HSLColor(Hue, Saturation, Lightness, Alpha);
                }
                else
                {
                    // This is called directly because assigning an equal or unchanged colour
                    // raises no property change, yet the new slices still need their selection
                    // restored.
                    OnSelectedColorChanged();
                }
            }
        }
        
        #region Properties wrappers

        /// <summary>
        /// Gets or sets the PickerType property. This property indicates the behavior
        /// of the color wheel picker and which component is updated when interaction
        /// with the control occurs.
        /// </summary>
        public ColorWheelPickerType PickerType
        {
            get { return (ColorWheelPickerType)GetValue(PickerTypeProperty); }
            set { SetValue(PickerTypeProperty, value); }
        }

        public static readonly DependencyProperty PickerTypeProperty;

        private static void OnPickerTypeChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ((ColorWheelPicker)sender).BuildWheel();
        }

        /// <summary>
        /// Gets or sets the ItemsSource property. This property can be used to assign
        /// custom slice values and override the automatic generation used by this
        /// control. If the property is set to null, the automatic generation of
        /// slices will be used according to the AutoGeneratingCount property.
        /// </summary>
        public IEnumerable<double> ItemsSource
        {
            get { return (IEnumerable<double>)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public static readonly DependencyProperty ItemsSourceProperty;

        private static void OnItemsSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ((ColorWheelPicker)sender).BuildWheel();
        }

        /// <summary>
        /// Gets or sets the AutoGeneratingCount property. This property tells to the
        /// control the number of slices to generate which represents the component's
        /// value. This property has no effect when the ItemsSource property has a
        /// non-null value.
        /// </summary>
        public int AutoGeneratingCount
        {
            get { return (int)GetValue(AutoGeneratingCountProperty); }
            set { SetValue(AutoGeneratingCountProperty, value); }
        }

        public static readonly DependencyProperty AutoGeneratingCountProperty;

        private static void OnAutoGeneratingCountPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ((ColorWheelPicker)sender).BuildWheel();
        }

        /// <summary>
        /// With a non-null ItemsSource, the count follows the number of items, outside the 2 to 360
        /// clamp below.
        /// </summary>
        private static object OnCoerceAutoGeneratingCountProperty(DependencyObject sender, object value)
        {
            ColorWheelPicker control = (ColorWheelPicker)sender;

            if (control.ItemsSource != null)
            {
                return control.ItemsSource.Count();
            }

            int count = (int)value;

            // Generated wheels are kept between 2 and 360 slices. For example, 1 becomes 2 and 500
            // becomes 360.
            if (count < 2)
            {
                return 2;
            }

            if (count > 360)
            {
                return 360;
            }

            return count;
        }

        private static bool OnValidateAutoGeneratingCountProperty(object value)
        {
            // Validation runs on the raw value before coercion, so a count set outside 2 to 360 is
            // rejected with an exception rather than clamped.
            int count = (int)value;
            return count >= 2 && count <= 360;
        }

        /// <summary>
        /// Gets or sets the Hue property. This property is used only when the current
        /// picker mode is set to the Saturation, Lightness or Alpha picker type.
        /// This property should be bindable (except if the other properties are bindable
        /// before the Hue color).
        /// </summary>
        public double Hue
        {
            get { return (double)GetValue(HueProperty); }
            set { SetValue(HueProperty, value); }
        }

        public static readonly DependencyProperty HueProperty;

        private static void OnHuePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ColorWheelPicker control = (ColorWheelPicker)sender;

            // When the wheel picks Hue, its own Hue value is not used for any slice colour, so no
            // rebuild is needed.
            if (control.PickerType != ColorWheelPickerType.Hue)
            {
                control.BuildWheel();
            }
        }

        private static object OnCoerceHueProperty(DependencyObject sender, object value)
        {
            double v = (double)value;

            if (v < 0.0)
            {
                return 0.0;
            }

            if (v > 1.0)
            {
                return 1.0;
            }

            return v;
        }

        private static bool OnValidateHueProperty(object value)
        {
            double v = (double)value;
            // Values outside 0 to 1, including NaN, fail here before coercion runs.
            return v >= 0.0 && v <= 1.0;
        }

        /// <summary>
        /// Gets or sets the Saturation property. This property is used only when the
        /// current picker mode is set to the Hue, Lightness or Alpha picker type.
        /// This property should be bindable (except if the other properties are
        /// bindable before the Saturation color).
        /// </summary>
        public double Saturation
        {
            get { return (double)GetValue(SaturationProperty); }
            set { SetValue(SaturationProperty, value); }
        }

        public static readonly DependencyProperty SaturationProperty;

        private static void OnSaturationPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ColorWheelPicker control = (ColorWheelPicker)sender;

            // When the wheel picks Saturation, its own Saturation value is not used for any slice
            // colour, so no rebuild is needed.
            if (control.PickerType != ColorWheelPickerType.Saturation)
            {
                control.BuildWheel();
            }
        }

        private static object OnCoerceSaturationProperty(DependencyObject sender, object value)
        {
            double v = (double)value;

            if (v < 0.0)
            {
                return 0.0;
            }

            if (v > 1.0)
            {
                return 1.0;
            }

            return v;
        }

        private static bool OnValidateSaturationProperty(object value)
        {
            double v = (double)value;
            return v >= 0.0 && v <= 1.0;
        }

        /// <summary>
        /// Gets or sets the Lightness property. This property is used only when the
        /// current picker mode is set to the Hue, Saturation or Alpha picker type.
        /// This property should be bindable (except if the other properties are
        /// bindable before the Lightness color).
        /// </summary>
        public double Lightness
        {
            get { return (double)GetValue(LightnessProperty); }
            set { SetValue(LightnessProperty, value); }
        }

        public static readonly DependencyProperty LightnessProperty;

        private static void OnLightnessPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ColorWheelPicker control = (ColorWheelPicker)sender;

            // When the wheel picks Lightness, its own Lightness value is not used for any slice
            // colour, so no rebuild is needed.
            if (control.PickerType != ColorWheelPickerType.Lightness)
            {
                control.BuildWheel();
            }
        }

        private static object OnCoerceLightnessProperty(DependencyObject sender, object value)
        {
            double v = (double)value;

            if (v < 0.0)
            {
                return 0.0;
            }

            if (v > 1.0)
            {
                return 1.0;
            }

            return v;
        }

        private static bool OnValidateLightnessProperty(object value)
        {
            double v = (double)value;
            return v >= 0.0 && v <= 1.0;
        }
        
        /// <summary>
        /// Gets or sets the Alpha property. This property is used only when the
        /// current picker mode is set to the Hue, Saturation or Lightness picker
        /// type. This property should be bindable (except if the other properties
        /// are bindable before the Alpha color).
        /// </summary>
        public double Alpha
        {
            get { return (double)GetValue(AlphaProperty); }
            set { SetValue(AlphaProperty, value); }
        }

        public static readonly DependencyProperty AlphaProperty;

        private static void OnAlphaPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ColorWheelPicker control = (ColorWheelPicker)sender;

            // When the wheel picks Alpha, its own Alpha value is not used for any slice colour, so
            // no rebuild is needed.
            if (control.PickerType != ColorWheelPickerType.Alpha)
            {
                control.BuildWheel();
            }
        }

        private static object OnCoerceAlphaProperty(DependencyObject sender, object value)
        {
            double v = (double)value;

            if (v < 0.0)
            {
                return 0.0;
            }

            if (v > 1.0)
            {
                return 1.0;
            }

            return v;
        }

        private static bool OnValidateAlphaProperty(object value)
        {
            double v = (double)value;
            return v >= 0.0 && v <= 1.0;
        }

        /// <summary>
        /// Gets or sets the SliceStrokeBrush property. This property will populate
        /// the stroke brush of each slice in the color wheel. The SliceStrokeThickness
        /// property indicates the stroke thickness of the brush.
        /// </summary>
        public Brush SliceStrokeBrush
        {
            get { return (Brush)GetValue(SliceStrokeBrushProperty); }
            set { SetValue(SliceStrokeBrushProperty, value); }
        }

        public static readonly DependencyProperty SliceStrokeBrushProperty;

        /// <summary>
        /// Gets or sets the SliceStrokeThickness property. This property will
        /// populate the stroke thickness of slices according to the provided
        /// double value. This property is commonly used alongside with the
        /// SliceStrokeBrush property.
        /// </summary>
        public double SliceStrokeThickness
        {
            get { return (double)GetValue(SliceStrokeThicknessProperty); }
            set { SetValue(SliceStrokeThicknessProperty, value); }
        }

        public static readonly DependencyProperty SliceStrokeThicknessProperty;

        /// <summary>
        /// Gets or sets the SliceEffect property. This effect is applied to the
        /// slice pointed by the mouse cursor.
        /// </summary>
        public Effect SliceEffect
        {
            get { return (Effect)GetValue(SliceEffectProperty); }
            set { SetValue(SliceEffectProperty, value); }
        }

        public static readonly DependencyProperty SliceEffectProperty;

        /// <summary>
        /// Gets or sets the IsAnimated property. This property activates or not
        /// the animations of the wheel control.
        /// </summary>
        public bool IsAnimated
        {
            get { return (bool)GetValue(IsAnimatedProperty); }
            set { SetValue(IsAnimatedProperty, value); }
        }

        public static readonly DependencyProperty IsAnimatedProperty;

        /// <summary>
        /// Gets or sets the AnimationDuration property. This property sets the
        /// duration of animations of the wheel control.
        /// </summary>
        public Duration AnimationDuration
        {
            get { return (Duration)GetValue(AnimationDurationProperty); }
            set { SetValue(AnimationDurationProperty, value); }
        }

        public static readonly DependencyProperty AnimationDurationProperty;

        /// <summary>
        /// Gets or sets the SliceAnimationXOffset property. This property sets the
        /// horizontal transform animation offset (translation), relative to the
        /// width of the wheel.
        /// </summary>
        public double SliceAnimationXOffset
        {
            get { return (double)GetValue(SliceAnimationXOffsetProperty); }
            set { SetValue(SliceAnimationXOffsetProperty, value); }
        }

        public static readonly DependencyProperty SliceAnimationXOffsetProperty;

        /// <summary>
        /// Gets or sets the SliceAnimationYOffset property. This property sets the
        /// vertical transform animation offset (translation), relative to the
        /// height of the wheel.
        /// </summary>
        public double SliceAnimationYOffset
        {
            get { return (double)GetValue(SliceAnimationYOffsetProperty); }
            set { SetValue(SliceAnimationYOffsetProperty, value); }
        }

        public static readonly DependencyProperty SliceAnimationYOffsetProperty;

        /// <summary>
        /// Gets or sets the CenterXOffset property. This property sets the horizontal
        /// length of the slice's center. When this value is greater than zero, the
        /// slice does not start from the center of the wheel: it is moved outwards
        /// by this fraction of the control's width.
        /// </summary>
        public double CenterXOffset
        {
            get { return (double)GetValue(CenterXOffsetProperty); }
            set { SetValue(CenterXOffsetProperty, value); }
        }

        public static readonly DependencyProperty CenterXOffsetProperty;

        /// <summary>
        /// Gets or sets the CenterYOffset property. This property sets the vertical
        /// length of the slice's center. When this value is greater than zero, the
        /// slice does not start from the center of the wheel: it is moved outwards
        /// by this fraction of the control's height.
        /// </summary>
        public double CenterYOffset
        {
            get { return (double)GetValue(CenterYOffsetProperty); }
            set { SetValue(CenterYOffsetProperty, value); }
        }

        public static readonly DependencyProperty CenterYOffsetProperty;

        /// <summary>
        /// Gets or sets the IsShadowDirectionFixed property. This property sets
        /// whenever the slice's shadow direction will be fixed or will follow the
        /// animation path.
        /// </summary>
        public bool IsShadowDirectionFixed
        {
            get { return (bool)GetValue(IsShadowDirectionFixedProperty); }
            set { SetValue(IsShadowDirectionFixedProperty, value); }
        }

        public static readonly DependencyProperty IsShadowDirectionFixedProperty;

        /// <summary>
        /// Gets or sets the IsTogglable property. This property activates or deactivates
        /// whether the selected slice is deselected when it is selected again.
        /// </summary>
        public bool IsTogglable
        {
            get { return (bool)GetValue(IsTogglableProperty); }
            set { SetValue(IsTogglableProperty, value); }
        }

        public static readonly DependencyProperty IsTogglableProperty;

        /// <summary>
        /// Gets or sets the IsFillBrushOnStrokes property. This property will populate
        /// the stroke brush with the fill color. When this property is set to true,
        /// the property SliceStrokeBrush will be not used.
        /// </summary>
        public bool IsFillBrushOnStrokes
        {
            get { return (bool)GetValue(IsFillBrushOnStrokesProperty); }
            set { SetValue(IsFillBrushOnStrokesProperty, value); }
        }

        public static readonly DependencyProperty IsFillBrushOnStrokesProperty;

        /// <summary>
        /// Gets or sets the IsSmoothing property. This property smoothes or not the
        /// brushes of slices in this color wheel picker, using a gradient towards
        /// the SmoothingColor property.
        /// </summary>
        public bool IsSmoothing
        {
            get { return (bool)GetValue(IsSmoothingProperty); }
            set { SetValue(IsSmoothingProperty, value); }
        }

        public static readonly DependencyProperty IsSmoothingProperty;

        /// <summary>
        /// Gets or sets the SmoothingColor property. This property can be used when
        /// the IsSmoothing property is set to true. This color will be used with
        /// gradients opposite stop to the current computed color (based on the
        /// component).
        /// </summary>
        public Color SmoothingColor
        {
            get { return (Color)GetValue(SmoothingColorProperty); }
            set { SetValue(SmoothingColorProperty, value); }
        }

        public static readonly DependencyProperty SmoothingColorProperty;

        /// <summary>
        /// Gets or sets the IsSelectionStrokeBrushEnabled property. This property will
        /// activate or deactivate pushing the SelectionStrokeBrush on the selected
        /// slice.
        /// </summary>
        public bool IsSelectionStrokeBrushEnabled
        {
            get { return (bool)GetValue(IsSelectionStrokeBrushEnabledProperty); }
            set { SetValue(IsSelectionStrokeBrushEnabledProperty, value); }
        }

        public static readonly DependencyProperty IsSelectionStrokeBrushEnabledProperty;

        /// <summary>
        /// Gets or sets the SelectionStrokeBrush property. The property can be used to apply
        /// visual effectiveness when some slice will be selected. SelectionStrokeThickness
        /// property might be set for a better effect.
        /// </summary>
        public Brush SelectionStrokeBrush
        {
            get { return (Brush)GetValue(SelectionStrokeBrushProperty); }
            set { SetValue(SelectionStrokeBrushProperty, value); }
        }

        public static readonly DependencyProperty SelectionStrokeBrushProperty;

        /// <summary>
        /// Gets or sets the SelectionStrokeThickness property. The property can be used
        /// to apply visual effectiveness when some slice will be selected. SelectionStrokeBrush
        /// property might be set for a better effect.
        /// </summary>
        public double SelectionStrokeThickness
        {
            get { return (double)GetValue(SelectionStrokeThicknessProperty); }
            set { SetValue(SelectionStrokeThicknessProperty, value); }
        }

        public static readonly DependencyProperty SelectionStrokeThicknessProperty;

        /// <summary>
        /// Gets or sets the SelectedIndex property. This property indicates the index
        /// of the currently selected slice in the color wheel, or -1 when no slice is
        /// selected.
        /// </summary>
        public int SelectedIndex
        {
            get { return (int)GetValue(SelectedIndexProperty); }
            set { SetValue(SelectedIndexProperty, value); }
        }

        public static readonly DependencyProperty SelectedIndexProperty;

        /// <summary>
        /// Gets or sets the SelectedColor property. This property indicates and selects
        /// the current color of this color picker.
        /// </summary>
        public HSLColor SelectedColor
        {
            get { return (HSLColor)GetValue(SelectedColorProperty); }
            set { SetValue(SelectedColorProperty, value); }
        }

        public static readonly DependencyProperty SelectedColorProperty;

        private static void OnSelectedColorChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            ColorWheelPicker control = (ColorWheelPicker)sender;

            if (!control.isSelectingSlice)
            {
                control.OnSelectedColorChanged();
            }
        }

        private void OnSelectedColorChanged()
        {
            // Clearing SelectedColor leaves the current slice selected. No deselection happens
            // here.
            if (SelectedColor == null)
            {
                return;
            }

            Path path = GetPathFromColor(SelectedColor);

            if (path == null)
            {
                return;
            }

            // This mirrors SelectSlice but does not assign SelectedColor, which would re-enter
            // this handler. As a result, the stored colour may differ from the slice's exact
            // component value.
            if (DeselectCurrentSlice(path) == ColorWheelPickerDeselectResult.Toggled)
            {
                return;
            }

            // Like SelectSlice, this raises SliceSelected even when the matched slice is already
            // the selected one.
            SelectedIndex = partWheel.Children.IndexOf(path);

            if (IsSelectionStrokeBrushEnabled)
            {
                MakeBinding(path, Path.StrokeProperty, "SelectionStrokeBrush");
                MakeBinding(path, Path.StrokeThicknessProperty, "SelectionStrokeThickness");
            }

            Panel.SetZIndex(path, partWheel.Children.Count);
            OnSliceSelected();
        }

        /// <summary>
        /// Gets or sets the AutoPadding property. This property will automatically
        /// adjust the margin of the wheel in order to make space available that
        /// is necessary to animate each slice. By doing so, the control will handle the
        /// wheel's margin according to the new size of the wheel and the
        /// SliceAnimationXOffset and SliceAnimationYOffset properties.
        /// </summary>
        public bool AutoPadding
        {
            get { return (bool)GetValue(AutoPaddingProperty); }
            set { SetValue(AutoPaddingProperty, value); }
        }

        public static readonly DependencyProperty AutoPaddingProperty;

        #endregion
    }
}
