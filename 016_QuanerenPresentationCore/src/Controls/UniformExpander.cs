/*
 * An Expander that uses its own default style and adds header appearance settings plus flags for
 * toggling, checking and a header focus visual. Each property is a plain dependency property with
 * a default and no change callback, so setting one runs no code in this class.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Quaneren.Presentation.Core.Controls
{
   public class UniformExpander : Expander
   {
      #region Static Constructor

      static UniformExpander()
      {
         DefaultStyleKeyProperty.OverrideMetadata(typeof(UniformExpander), new FrameworkPropertyMetadata(typeof(UniformExpander)));
      }

      #endregion Static Constructor

      #region Dependency Properties

      /// <summary>
      /// Null by default, like HeaderBorderBrush below, so no brush is set unless one is assigned.
      /// </summary>
      public static readonly DependencyProperty HeaderBackgroundProperty = DependencyProperty.Register("HeaderBackground", typeof(Brush), typeof(UniformExpander), new PropertyMetadata(null));

      public Brush HeaderBackground
      {
         get { return (Brush)GetValue(HeaderBackgroundProperty); }
         set { SetValue(HeaderBackgroundProperty, value); }
      }

      public static readonly DependencyProperty HeaderBorderBrushProperty = DependencyProperty.Register("HeaderBorderBrush", typeof(Brush), typeof(UniformExpander), new PropertyMetadata(null));

      public Brush HeaderBorderBrush
      {
         get { return (Brush)GetValue(HeaderBorderBrushProperty); }
         set { SetValue(HeaderBorderBrushProperty, value); }
      }

      /// <summary>
      /// new Thickness() is zero on all four sides; HeaderMargin below uses the same default.
      /// </summary>
      public static readonly DependencyProperty HeaderBorderThicknessProperty = DependencyProperty.Register("HeaderBorderThickness", typeof(Thickness), typeof(UniformExpander), new PropertyMetadata(new Thickness()));

      public Thickness HeaderBorderThickness
      {
         get { return (Thickness)GetValue(HeaderBorderThicknessProperty); }
         set { SetValue(HeaderBorderThicknessProperty, value); }
      }

      public static readonly DependencyProperty HeaderMarginProperty = DependencyProperty.Register("HeaderMargin", typeof(Thickness), typeof(UniformExpander), new PropertyMetadata(new Thickness()));

      public Thickness HeaderMargin
      {
         get { return (Thickness)GetValue(HeaderMarginProperty); }
         set { SetValue(HeaderMarginProperty, value); }
      }

      /// <summary>
      /// Defaults to true, while IsCheckable defaults to false and ShowFocusVisualStyleOnHeader to
      /// true.
      /// </summary>
      public static readonly DependencyProperty IsTogglableProperty = DependencyProperty.Register("IsTogglable", typeof(bool), typeof(UniformExpander), new PropertyMetadata(true));

      public bool IsTogglable
      {
         get { return (bool)GetValue(IsTogglableProperty); }
         set { SetValue(IsTogglableProperty, value); }
      }

      public static readonly DependencyProperty IsCheckableProperty = DependencyProperty.Register("IsCheckable", typeof(bool), typeof(UniformExpander), new PropertyMetadata(false));

      public bool IsCheckable
      {
         get { return (bool)GetValue(IsCheckableProperty); }
         set { SetValue(IsCheckableProperty, value); }
      }

      public static readonly DependencyProperty ShowFocusVisualStyleOnHeaderProperty = DependencyProperty.Register("ShowFocusVisualStyleOnHeader", typeof(bool), typeof(UniformExpander), new PropertyMetadata(true));

      public bool ShowFocusVisualStyleOnHeader
      {
         get { return (bool)GetValue(ShowFocusVisualStyleOnHeaderProperty); }
         set { SetValue(ShowFocusVisualStyleOnHeaderProperty, value); }
      }

      #endregion Dependency Properties
   }
}
