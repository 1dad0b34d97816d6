/*
 * Control with no logic of its own that exposes the following as dependency properties for its
 * theme template: a bullet object and a content object, each with its own border brush, and a
 * content border thickness. Bullet and Content default to null, both brushes to light gray, and
 * the thickness to 1. The static constructor ties the default style lookup to this type.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Quaneren.Presentation.Core.Controls
{
	public class UniformBullet : Control
	{
		public static readonly DependencyProperty BulletProperty = DependencyProperty.Register("Bullet", typeof(object), typeof(UniformBullet), new PropertyMetadata(null));
		/// <summary>
		/// Brushes.LightGray is a frozen shared brush, so one instance can serve as the default for
		/// every bullet without being cloned.
		/// </summary>
		public static readonly DependencyProperty BulletBorderBrushProperty = DependencyProperty.Register("BulletBorderBrush", typeof(Brush), typeof(UniformBullet), new PropertyMetadata(Brushes.LightGray));
		/// <summary>
		/// Control has no Content property of its own, so this registers one on this type; it is
		/// typed object and accepts any value.
		/// </summary>
		public static readonly DependencyProperty ContentProperty = DependencyProperty.Register("Content", typeof(object), typeof(UniformBullet), new PropertyMetadata(null));
		public static readonly DependencyProperty ContentBorderBrushProperty = DependencyProperty.Register("ContentBorderBrush", typeof(Brush), typeof(UniformBullet), new PropertyMetadata(Brushes.LightGray));
		/// <summary>
		/// Thickness(1.0) gives a uniform one-unit border on all four sides.
		/// </summary>
		public static readonly DependencyProperty ContentBorderThicknessProperty = DependencyProperty.Register("ContentBorderThickness", typeof(Thickness), typeof(UniformBullet), new PropertyMetadata(new Thickness(1.0)));

		static UniformBullet()
		{
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(UniformBullet), new FrameworkPropertyMetadata(typeof(UniformBullet)));
		}

		public object Bullet
		{
			get { return GetValue(BulletProperty); }
			set { SetValue(BulletProperty, value); }
		}

		public Brush BulletBorderBrush
		{
			get { return (Brush)GetValue(BulletBorderBrushProperty); }
			set { SetValue(BulletBorderBrushProperty, value); }
		}

		public object Content
		{
			get { return GetValue(ContentProperty); }
			set { SetValue(ContentProperty, value); }
		}

		public Brush ContentBorderBrush
		{
			get { return (Brush)GetValue(ContentBorderBrushProperty); }
			set { SetValue(ContentBorderBrushProperty, value); }
		}

		public Thickness ContentBorderThickness
		{
			get { return (Thickness)GetValue(ContentBorderThicknessProperty); }
			set { SetValue(ContentBorderThicknessProperty, value); }
		}
	}
}
