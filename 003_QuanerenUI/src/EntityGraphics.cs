			/*
			 * Turns drawing entities into WPF shapes and manages how they look as zoom and drawer
			 * options change. Entities pass through GetFigures into Path geometry, are coloured by
			 * plot type through ShapeAttributes, and can gain handle shapes when selected. Stroke
			 * widths are not fixed: every entity path and handle binds to one shared
			 * ThicknessManager, which UpdateThickness recalculates whenever ZoomFactor or the
			 * DrawerOptions change. Copies become rotated, translated canvases whose perimeter
			 * outline SetSelection restyles later through the canvas Tag. Static helpers fit a
			 * view matrix to a region, pan and zoom it, and map WinForms cursors to WPF cursors
			 * through a lazily built cache.
			 */
			using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Quaneren.Core;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Shapes;
using System.Windows.Controls;
using System.Windows;
using Quaneren.Mathematics;
using System.Windows.Data;
using System.Xaml;

namespace Quaneren.UI
{
	public class EntityGraphics
	{


		private Effect _effect;
		private DrawerOptions _drawerOptions;
		private bool _showHandles;
		/// <summary>
		/// Scale from model coordinates to WPF units: ToPoint, transforms and thicknesses multiply
		/// by it, so a model point (1, 2) lands at (96, 192).
		/// </summary>
		public static readonly double DPI = 96.0;
		private static Dictionary<System.Windows.Forms.Cursor, System.Windows.Input.Cursor> _cursorMap = null;

		/// <summary>
		/// Holds the exact delegate subscribed to DrawerOptions, so that ClearDrawerOptionsHandler
		/// can remove that same instance.
		/// </summary>
		EventHandler DrawerOptionChanged = null;

		public EntityGraphics(DrawerOptions options, bool showHandles)
		{
			// Options must be stored first, because both the subscription and UpdateThickness read
			// them.
			this.DrawerOptions = options;
			AssignDrawerOptionsHandler();
			ShowHandles = showHandles;
			UpdateThickness();
		}
		void AssignDrawerOptionsHandler()
		{
			// The delegate captures only a WeakReference, so the DrawerOptions event does not keep
			// this instance alive; once it is collected, the handler does nothing.
			var weakThis = new WeakReference(this);
			DrawerOptionChanged = (s, e) =>
				{
					if (weakThis.IsAlive)
						(weakThis.Target as EntityGraphics).OnDrawerOptionChanged(s, e);
				};
			this.DrawerOptions.DrawerOptionChanged += DrawerOptionChanged; ;
		}
		void ClearDrawerOptionsHandler()
		{
			if (DrawerOptionChanged != null)
				this.DrawerOptions.DrawerOptionChanged -= DrawerOptionChanged;

			DrawerOptionChanged = null;
		}

		public DrawerOptions DrawerOptions
		{
			get
			{
				return _drawerOptions;
			}
			private set
			{
				_drawerOptions = value;
			}
		}
		public bool ShowHandles
		{
			get
			{
				return _showHandles;
			}
			private set
			{
				_showHandles = value;
			}
		}

		void OnDrawerOptionChanged(object sender, EventArgs e)
		{
			// Dropping the cached effect makes SelectionEffect rebuild it with the new PenWidth on
			// its next read.
			_effect = null;
			UpdateThickness();
		}

		#region Graphics

		/// <summary>
		/// Bindable source for the copy perimeter outline; each setter raises PropertyChanged even
		/// when the value is unchanged.
		/// </summary>
		protected class SelectionInfoSource : INotifyPropertyChanged
		{
			private double _strokeThickness = 1.0;
			private DoubleCollection _strokeDashArray = new DoubleCollection(new double[] { 4, 2 });

			public double StrokeThickness { get { return _strokeThickness; } set { _strokeThickness = value; NotifyPropertyChanged("StrokeThickness"); } }
			public DoubleCollection StrokeDashArray { get { return _strokeDashArray; } set { _strokeDashArray = value; NotifyPropertyChanged("StrokeDashArray"); } }


			public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

			private void NotifyPropertyChanged(string propertyName)
			{
				if (PropertyChanged != null)
					PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		SelectionInfoSource _selectionInfo = new SelectionInfoSource();

		protected SelectionInfoSource SelectionInfo { get { return _selectionInfo; } }

		/// <summary>
		/// Supplies the one stroke thickness that entity paths and handles bind to, reporting the
		/// larger of the requested thickness and a minimum.
		/// </summary>
		class ThicknessManager : INotifyPropertyChanged
		{
			double _thickness = 0.0;
			double _minimumThickness = 0.0;

			public ThicknessManager()
			{
			}

			public double Thickness
			{
				get
				{
					return Math.Max(_thickness, _minimumThickness);
				}
				set
				{
					// Only the requested value is compared, so the event can fire while the
					// clamped result stays the same, e.g. 0.5 to 0.6 under a minimum of 1.0.
					if (_thickness != value)
					{
						_thickness = value;
						OnPropertyChanged(new PropertyChangedEventArgs("Thickness"));
					}
				}
			}

			public double MinimumThickness
			{
				get
				{
					return _minimumThickness;
				}
				set
				{
					if (_minimumThickness != value)
					{
						var old = Thickness;
						_minimumThickness = value;
						// A change is raised only when the reported value changes.
						if (Thickness != old)
							OnPropertyChanged(new PropertyChangedEventArgs("Thickness"));
					}
				}
			}

			public Binding Binding
			{
				get
				{
					// Each read makes a new one-way Binding; every bound shape re-reads Thickness
					// when this manager raises its event.
					return new Binding("Thickness") { Source = this, Mode = System.Windows.Data.BindingMode.OneWay };
				}
			}

			public Binding ScaledBinding(double scale)
			{
				return new Binding("Thickness") { Source = new ScaledThicknessManager(this, scale), Mode = System.Windows.Data.BindingMode.OneWay };
			}
			public Binding MarginBinding(double left, double top, double right, double bottom)
			{
				return new Binding("Thickness") { Source = new ScaledMarginManager(this, left, top, right, bottom), Mode = System.Windows.Data.BindingMode.OneWay };
			}

			public event PropertyChangedEventHandler PropertyChanged;
			void OnPropertyChanged(PropertyChangedEventArgs e)
			{
				var l = PropertyChanged;
				if (l != null)
					l(this, e);
			}

			/// <summary>
			/// Wraps a manager and reports its Thickness times a fixed scale, forwarding the
			/// manager's change events so bindings to the wrapper refresh as well.
			/// </summary>
			class ScaledThicknessManager : INotifyPropertyChanged
			{

				ThicknessManager _manager;
				double _scale;

				public ScaledThicknessManager(ThicknessManager manager, double scale)
				{
					_manager = manager;
					_scale = scale;
					// The forwarded args still name "Thickness", which matches this wrapper's own
					// property, so the binding picks the change up.
					_manager.PropertyChanged += new PropertyChangedEventHandler((s, e) => OnPropertyChanged(e));
				}

				public double Thickness
				{
					get
					{
						return _manager.Thickness * _scale;
					}
				}

				public event PropertyChangedEventHandler PropertyChanged;

				void OnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs e)
				{
					var l = PropertyChanged;
					if (l != null)
						l(this, e);
				}
			}

			/// <summary>
			/// Reports a Margin whose four sides are the given factors times the manager's current
			/// thickness.
			/// </summary>
			class ScaledMarginManager : INotifyPropertyChanged
			{

				ThicknessManager _manager;
				System.Windows.Thickness _t;

				public ScaledMarginManager(ThicknessManager manager, double left, double top, double right, double bottom)
				{
					_manager = manager;
					_t = new Thickness(left, top, right, bottom);
					_manager.PropertyChanged += new PropertyChangedEventHandler((s, e) => OnPropertyChanged(e));
				}

				public System.Windows.Thickness Thickness
				{
					get
					{
						var th = _manager.Thickness;
						// With factors (-3.5, -3.5, 0, 0) and thickness 2, this returns
						// Thickness(-7, -7, 0, 0).
						return new System.Windows.Thickness(_t.Left * th, _t.Top * th, _t.Right * th, _t.Bottom * th);
					}
				}

				public event PropertyChangedEventHandler PropertyChanged;

				void OnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs e)
				{
					var l = PropertyChanged;
					if (l != null)
						l(this, e);
				}
			}
		}

		ThicknessManager _thickness = null;

		/// <summary>
		/// Created on first use and then shared by every ShapeAttributes this instance hands out,
		/// so one update restyles all bound shapes.
		/// </summary>
		ThicknessManager StrokeThicknessManager
		{
			get
			{
				if (_thickness == null) _thickness = new ThicknessManager();
				return _thickness;
			}
		}

		double _factor = 1.0;

		/// <summary>
		/// Requested width is PenWidth * DPI * 0.01 (PenWidth 2 gives 1.92); the floor is DPI /
		/// ZoomFactor (zoom 100 gives 0.96, zoom 10 gives 9.6), so the floor wins at low zoom.
		/// </summary>
		void UpdateThickness()
		{
			StrokeThicknessManager.Thickness = DrawerOptions.PenWidth * DPI * 0.01;
			StrokeThicknessManager.MinimumThickness = PixelWidth * DPI;
		}

		/// <summary>
		/// A changed zoom sets the perimeter outline to 4 * DPI / zoom (384 at zoom 1) and
		/// recalculates the entity thickness floor.
		/// </summary>
		public double ZoomFactor { get { return _factor; } set { if (_factor != value) { _factor = value; _selectionInfo.StrokeThickness = 4 * DPI / value; UpdateThickness(); } } }

		public double PixelWidth
		{
			get
			{
				return 1.0 / ZoomFactor;
			}
		}

		/// <summary>
		/// Per-entity styling: its own stroke brush, a shared handle brush and the shared thickness
		/// manager.
		/// </summary>
		class ShapeAttributes
		{
			public ShapeAttributes(System.Windows.Media.Brush stroke, System.Windows.Media.Brush handle, ThicknessManager thickness)
			{
				Stroke = stroke;
				Thickness = thickness;
				HandleBrush = handle;
			}

			public ShapeAttributes(System.Windows.Media.Brush stroke, System.Windows.Media.Brush handle, ThicknessManager thickness, System.Windows.Media.Brush fill)
				: this(stroke, handle, thickness)
			{
				Fill = fill;
			}

			/// <summary>
			/// Handle edge length, counted in multiples of the current stroke thickness.
			/// </summary>
			const double handleRadius = 7.0;

			Binding _widthBinding;
			Binding _marginBinding;

			public System.Windows.Media.Brush HandleBrush { get; private set; }
			public Brush Stroke { get; private set; }
			public Brush Fill { get; private set; }
			public ThicknessManager Thickness { get; private set; }

			Binding WidthBinding
			{
				get
				{
					// Created lazily and reused for both width and height of every handle built
					// from this instance.
					if (_widthBinding == null)
						_widthBinding = Thickness.ScaledBinding(handleRadius);
					return _widthBinding;
				}
			}
			Binding MarginBinding
			{
				get
				{
					if (_marginBinding == null)
						_marginBinding = Thickness.MarginBinding(-0.5 * handleRadius, -0.5 * handleRadius, 0, 0);
					return _marginBinding;
				}
			}

			public void Apply(Shape shape)
			{
				if (Stroke != null)
				{
					// Thickness and its binding are set only when a stroke exists; a null Stroke
					// leaves the shape's stroke untouched.
					shape.Stroke = Stroke;
					shape.StrokeThickness = Thickness.Thickness;
					// Binding keeps the width in step with later zoom or option changes.
					shape.SetBinding(Shape.StrokeThicknessProperty, Thickness.Binding);
				}

				if (Fill != null)
					shape.Fill = Fill;
			}

			public void ApplyHandle(Shape shape, bool fill)
			{
				// Filled handles take the brush as Fill; the others use it as an outline with no
				// fill set here.
				if (fill)
					shape.Fill = this.HandleBrush;
				else
					shape.Stroke = this.HandleBrush;

				shape.SetBinding(FrameworkElement.WidthProperty, this.WidthBinding);
				shape.SetBinding(FrameworkElement.HeightProperty, this.WidthBinding);
				shape.SetBinding(FrameworkElement.MarginProperty, this.MarginBinding);

				shape.SetBinding(Shape.StrokeThicknessProperty, this.Thickness.Binding);

				shape.SnapsToDevicePixels = true;
			}
		}
		#endregion

		#region Drawer

		/// <summary>
		/// Yields two red diagonals across the box at a fixed DPI * 0.25 width, which is not bound
		/// to zoom.
		/// </summary>
		public IEnumerable<UIElement> CrossOut(MinMax mm)
		{
			foreach (var kv in this.BuildEntityPaths(Cross(mm).Select(l => (Entity)new LineEntity(l))))
			{
				var path = kv.Value;
				path.Stroke = System.Windows.Media.Brushes.Red;
				path.StrokeThickness = EntityGraphics.DPI * 0.25;
				yield return path;
			}
		}

		static IEnumerable<Line2d> Cross(MinMax mm)
		{
			yield return new Line2d(mm.Min, mm.Max);
			yield return new Line2d(new Point2d(mm.Min.X, mm.Max.Y), new Point2d(mm.Max.X, mm.Min.Y));
		}

		/// <summary>
		/// Lazy; BuildEntities uses it so each array starts with the entity path, followed by that
		/// entity's handles.
		/// </summary>
		static IEnumerable<T> Prepend<T>(IEnumerable<T> source, T item)
		{
			yield return item;
			foreach (var i in source)
				yield return i;
		}

		/// <summary>
		/// Lazy: a Path is built only when the caller advances the sequence, pairing each entity
		/// with it.
		/// </summary>
		IEnumerable<KeyValuePair<Entity, Path>> BuildEntityPaths(IEnumerable<Entity> entities)
		{
			foreach (var ent in entities)
			{
				var path = new Path();

				path.Data = new PathGeometry(GetFigures(ent));
				yield return new KeyValuePair<Entity, Path>(ent, path);
			}
		}
		IEnumerable<Path> BuildEntityPathsWithAttributes(IEnumerable<Entity> entities)
		{
			foreach (var kv in BuildEntityPaths(entities))
			{
				var shapeAtt = GetShapeAttributes(kv.Key);
				shapeAtt.Apply(kv.Value);
				yield return kv.Value;
			}
		}

		public void BuildEntitiesWithoutHandles(ICollection<UIElement> visuals, IEnumerable<Entity> entities)
		{
			foreach (var path in BuildEntityPathsWithAttributes(entities))
				visuals.Add(path);
		}



		public void BuildBackgroundEntities(ICollection<UIElement> visuals, IEnumerable<Entity> entities)
		{
			foreach (var path in BuildEntityPathsWithAttributes(entities))
			{
				// Entity colouring and the thickness binding are applied first; only the stroke
				// brush is then replaced.
				path.Stroke = BackgroundEntityBrush;
				visuals.Add(path);
			}
		}

		public void BuildEntities(ICollection<UIElement[]> visuals, IEnumerable<Entity> entities)
		{
			foreach (var kv in BuildEntityPaths(entities))
			{
				var shapeAtt = GetShapeAttributes(kv.Key);
				shapeAtt.Apply(kv.Value);
				SetSelection(kv.Key.IsSelected, kv.Value);
				// Selection opacity is applied only to the path, not to its handles.
				visuals.Add(Prepend(BuildHandles(kv.Key, shapeAtt), (UIElement)kv.Value).ToArray());
			}
		}

		IEnumerable<UIElement> BuildHandles(Entity ent, ShapeAttributes attributes)
		{
			// An unselected entity, or an instance made with showHandles false, yields an empty
			// sequence.
			if (ShowHandles && ent.IsSelected)
			{
				foreach (var handle in ent.Handles)
					yield return BuildHandle(handle, attributes);
			}
		}

		UIElement BuildHandle(Handle handle, ShapeAttributes attributes)
		{
			Shape shape;
			// Square and Rectangle become outlined rectangles, Circle becomes a filled ellipse,
			// and any other style an outlined ellipse.
			switch (handle.Style)
			{
				default:
					shape = new Ellipse();
					SetPosition(shape, handle.Location);
					attributes.ApplyHandle(shape, false);
					break;
				case HandleStyle.Square:
				case HandleStyle.Rectangle:
					shape = new Rectangle();
					SetPosition(shape, handle.Location);
					attributes.ApplyHandle(shape, false);
					break;
				case HandleStyle.Circle:
					shape = new Ellipse();
					SetPosition(shape, handle.Location);
					attributes.ApplyHandle(shape, true);
					break;
			}

			return shape;
		}

		/// <summary>
		/// Sets Canvas Left/Top from the DPI-scaled point; ApplyHandle's negative margin then
		/// centres the shape on it.
		/// </summary>
		static void SetPosition(UIElement ele, Point2d position)
		{
			var p = ToPoint(position);
			Canvas.SetLeft(ele, p.X);
			Canvas.SetTop(ele, p.Y);
		}

		public Path BuildPerimeter(IEnumerable<Point2d> perimeter)
		{
			var path2 = new Path();
			path2.Data = new PathGeometry(FigureFromPoly(perimeter));
			// Translucent white fill with alpha 50 and no stroke; SetSelection supplies the stroke
			// later through the canvas Tag.
			path2.Fill = new SolidColorBrush(Color.FromArgb(50, 255, 255, 255));

			return path2;
		}

		ShapeAttributes GetShapeAttributes(Entity entity)
		{
			System.Windows.Media.Color color;
			// Cut, Cut2 and Plot have their own colours; every other PlotType uses the reference
			// colour.
			switch (entity.PlotType)
			{
				case PlotType.Cut:
					color = ToColor(DrawerOptions.CutColor);
					break;
				case PlotType.Cut2:
					color = ToColor(DrawerOptions.Cut2Color);
					break;
				case PlotType.Plot:
					color = ToColor(DrawerOptions.PlotColor);
					break;
				default:
					color = ToColor(DrawerOptions.ReferenceColor);
					break;
			}

			// A new brush is made for every entity, while the thickness manager is shared by all
			// of them.
			var stroke = new SolidColorBrush(color);
			return new ShapeAttributes(stroke, HandleBrush, StrokeThicknessManager);
		}

		Brush _handleBrush = null;

		Brush HandleBrush
		{
			get
			{
				if (_handleBrush == null)
				{
					_handleBrush = new SolidColorBrush(Color.FromArgb(170, 255, 255, 255));
				}
				return _handleBrush;
			}
		}

		Brush _backgroundEntityBrush = null;

		Brush BackgroundEntityBrush
		{
			get
			{
				if (_backgroundEntityBrush == null)
				{
					_backgroundEntityBrush = new SolidColorBrush(ToColor(DrawerOptions.BackgroundEntityColor));
				}
				return _backgroundEntityBrush;
			}
		}


		/// <summary>
		/// Channels are copied one to one, alpha included.
		/// </summary>
		public static System.Windows.Media.Color ToColor(CallabexColor color)
		{
			return System.Windows.Media.Color.FromArgb(color.A, color.R, color.G, color.B);
		}

		public static System.Windows.Media.Color ToColor(System.Drawing.Color color)
		{
			return System.Windows.Media.Color.FromArgb(color.A, color.R, color.G, color.B);
		}

		private static IEnumerable<Point> ToPoint(IEnumerable<Point2d> points)
		{
			return points.Select(p => ToPoint(p));
		}
		private static Point ToPoint(Point2d point)
		{
			return new Point(point.X * EntityGraphics.DPI, point.Y * EntityGraphics.DPI);
		}
		public static Transform ToLocationTransform(Point2d center, double angle)
		{
			// Children apply in order: rotate about the origin (radians converted to degrees),
			// then move to the DPI-scaled centre.
			return new TransformGroup()
			{
				Children = 
				{
					new RotateTransform(angle * 180.0 / Math.PI),
					new TranslateTransform(center.X * DPI, center.Y * DPI)
				}
			};
		}

		/// <summary>
		/// Same fit as BuildTransform, but the y axis is not flipped.
		/// </summary>
		public static MinMax BuildTransformInverted(System.Windows.Media.MatrixTransform tm, Rect rc, Point2d ptMin, Point2d ptMax)
		{
			ptMin *= EntityGraphics.DPI;
			ptMax *= EntityGraphics.DPI;

			Point2d min = new Point2d(rc.Left, rc.Bottom);
			Point2d max = new Point2d(rc.Right, rc.Top);

			// A zero-sized box or target rect returns the DPI-scaled extents and leaves tm
			// unchanged.
			var size = ptMax - ptMin;
			if (size.X == 0.0 || size.Y == 0.0 || rc.Width == 0.0 || rc.Height == 0.0)
				return new MinMax(ptMin, ptMax);

			var horiz = rc.Width / rc.Height;
			var siz = size.X / size.Y;

			double zoom = 1.0;
			// The box is fitted on its limiting axis and padded on the other to match rc's aspect
			// ratio. Example: rc 400x200, box 100x100 gives zoom 2 and 50 units added to each side
			// horizontally, making the box 200 wide.
			if (horiz < siz)
			{
				zoom = rc.Width / (size.X);
				var vertical = (rc.Height / zoom - size.Y) / 2.0;
				ptMin -= new Point2d(0.0, vertical);
				ptMax += new Point2d(0.0, vertical);
			}
			else
			{
				zoom = rc.Height / size.Y;
				var horizontal = (rc.Width / zoom - size.X) / 2.0;
				ptMin -= new Point2d(horizontal, 0.0);
				ptMax += new Point2d(horizontal, 0.0);
			}


			// The negated Center of the padded corners becomes the first translation applied to
			// the matrix.
			var center = -ptMax.Center(ptMin);
			Matrix tt = new Matrix();

			// WPF Matrix Translate and Scale append, so the steps run in the order written:
			// recentre, scale, move to the rect's middle, offset by its origin.
			tt.Translate(center.X, center.Y);
			tt.Scale(zoom, zoom);
			tt.Translate(rc.Width / 2.0, rc.Height / 2.0);
			tt.Translate(rc.X, rc.Y);

			tm.Matrix = tt;

			return new MinMax(ptMin, ptMax);
		}

		/// <summary>
		/// Fits the DPI-scaled box ptMin..ptMax into rc, keeping its aspect ratio, writes the
		/// matrix into tm and returns the padded extents actually shown.
		/// </summary>
		public static MinMax BuildTransform(System.Windows.Media.MatrixTransform tm, Rect rc, Point2d ptMin, Point2d ptMax)
		{
			ptMin *= EntityGraphics.DPI;
			ptMax *= EntityGraphics.DPI;

			Point2d min = new Point2d(rc.Left, rc.Bottom);
			Point2d max = new Point2d(rc.Right, rc.Top);

			var size = ptMax - ptMin;
			if (size.X == 0.0 || size.Y == 0.0 || rc.Width == 0.0 || rc.Height == 0.0)
				return new MinMax(ptMin, ptMax);

			var horiz = rc.Width / rc.Height;
			var siz = size.X / size.Y;

			double zoom = 1.0;
			if (horiz < siz)
			{
				zoom = rc.Width / (size.X);
				var vertical = (rc.Height / zoom - size.Y) / 2.0;
				ptMin -= new Point2d(0.0, vertical);
				ptMax += new Point2d(0.0, vertical);
			}
			else
			{
				zoom = rc.Height / size.Y;
				var horizontal = (rc.Width / zoom - size.X) / 2.0;
				ptMin -= new Point2d(horizontal, 0.0);
				ptMax += new Point2d(horizontal, 0.0);
			}


			var center = -ptMax.Center(ptMin);
			Matrix tt = new Matrix();

			tt.Translate(center.X, center.Y);
			// The negative y scale turns the model's upward y axis into WPF's downward screen
			// axis.
			tt.Scale(zoom, -zoom);
			tt.Translate(rc.Width / 2.0, rc.Height / 2.0);
			tt.Translate(rc.X, rc.Y);

			tm.Matrix = tt;

			return new MinMax(ptMin, ptMax);
		}

		public static void Pan(System.Windows.Media.MatrixTransform transform, Vector v)
		{
			if (transform == null)
				throw new ArgumentNullException("transform", "transform argument cannot be null.");

			var tr = transform.Matrix;
			// The translation is appended, so v is in the space after the current transform, i.e.
			// screen units.
			tr.Translate(v.X, v.Y);
			transform.Matrix = tr;
		}

		public static void Zoom(System.Windows.Media.MatrixTransform transform, Point center, double factor)
		{
			if (transform == null)
				throw new ArgumentNullException("transform", "transform argument cannot be null.");

			var tr = transform.Matrix;
			// Scaling about center keeps that point fixed: factor 2 around (100, 50) leaves it in
			// place and sends (110, 50) to (120, 50).
			tr.Translate(-center.X, -center.Y);
			tr.Scale(factor, factor);
			tr.Translate(center.X, center.Y);

			transform.Matrix = tr;
		}

		Effect SelectionEffect
		{
			get
			{
				if (_effect == null)
				{
					var eff = new DropShadowEffect();
					// Blur grows with PenWidth; the cached effect is cleared when options change
					// so it is rebuilt.
					eff.BlurRadius = EntityGraphics.DPI * DrawerOptions.PenWidth * 2;
					eff.ShadowDepth = 0.0;
					eff.Opacity = 0.9;
					eff.Color = Color.FromArgb(255, 0, 255, 0);

					_effect = eff;
				}

				return _effect;
			}
		}

		public void SetSelection(Copy copy, UIElement ele)
		{
			SetSelection(copy.IsSelected, ele);
		}
		public void SetSelection(Pattern pattern, UIElement ele)
		{
			SetSelection(pattern.IsSelected, ele);
		}
		public void SetSelection(bool selected, UIElement ele)
		{
			Brush stroke = null;

			if (selected)
			{
				// Alpha settings are 0 to 255 and scaled to 0 to 1, so 255 is fully opaque and 128
				// is about 0.5.
				ele.Opacity = DrawerOptions.SelectedAlpha / 255.0;
				ele.SetValue(System.Windows.Controls.Primitives.Selector.IsSelectedProperty, true);
				stroke = new LinearGradientBrush()
				{
					StartPoint = new Point(0, 0),
					EndPoint = new Point(1, 1),
					GradientStops = 
					{
						new GradientStop(Color.FromArgb(200,48,212,48),0),
						new GradientStop(Color.FromArgb(200,96,255,96),0.5),
						new GradientStop(Color.FromArgb(200,48,212,48),1.0),

					}
				};
			}
			else
			{
				ele.Opacity = DrawerOptions.DeselectedAlpha / 255.0;
				ele.SetValue(System.Windows.Controls.Primitives.Selector.IsSelectedProperty, false);
			}

			// For a copy canvas, the perimeter path kept in Tag takes the green gradient when
			// selected; when deselected its stroke is reset to null, removing the outline.
			var c = ele as Canvas;
			if (c != null)
			{
				var p = c.Tag as Path;
				if (p != null)
				{
					p.Stroke = stroke;
				}
			}
		}

		public static System.Windows.Input.Cursor GetCursor(System.Windows.Forms.Cursor cursor)
		{
			if (_cursorMap==null)
			{
				// On first call, WPF and WinForms cursor properties are joined by name, so each
				// WinForms cursor instance maps to the WPF cursor of the same name.
				var prop = typeof(System.Windows.Input.Cursors).GetProperties(BindingFlags.Static | BindingFlags.Public);
				var field = typeof(System.Windows.Forms.Cursors).GetProperties(BindingFlags.Static | BindingFlags.Public);;

				var cursors = prop.Join(field,
					i => i.Name,
					f => f.Name,
					(i, f) => new { f = f.GetValue(null, null) as System.Windows.Forms.Cursor, i = i.GetValue(null, null) as System.Windows.Input.Cursor });

				_cursorMap = cursors.ToDictionary(p => p.f, p => p.i);
				// Default is mapped to Arrow explicitly, overriding any entry the name join
				// produced for it.
				_cursorMap[System.Windows.Forms.Cursors.Default] = System.Windows.Input.Cursors.Arrow;
			}

			// Checked only after the map is built, so a null cursor still fills the cache on a
			// first call.
			if (cursor == null)
				return System.Windows.Input.Cursors.Arrow;

			System.Windows.Input.Cursor ret;
			if (_cursorMap.TryGetValue(cursor, out ret))
				return ret;

			// Cursors not found in the map are looked up by name, loaded from the resource stream
			// and cached for later calls.
			var name = EditorCursors.FindCursorName(cursor);

			if (!string.IsNullOrEmpty(name))
			{
				using (var cur = EditorCursors.GetResource(name))
				{
					if (cur != null)
					{
						try
						{
							ret = new System.Windows.Input.Cursor(cur);
							_cursorMap.Add(cursor, ret);
							return ret;
						}
						catch (System.IO.IOException)
						{
						}
					}
				}
			}
			return System.Windows.Input.Cursors.Arrow;
		}

		public static System.Windows.Shapes.Path MakePath(IEnumerable<Point2d> points, System.Windows.Media.Brush stroke, System.Windows.Media.Brush fill, ITransform2d tm)
		{
			// Fewer than two points returns null. The sequence is enumerated several times, so it
			// must give the same points on each pass.
			if (points.Count() < 2) return null;
			var path = new Path();
			var d = new PathGeometry(FigureFromPoly(points.Select(p => tm.Transform(p))));

			path.Data = d;
			// Width is a fixed 2.0 with round joins and is not bound to zoom; stroke and fill are
			// set only when given.
			path.StrokeThickness = 2.0;
			path.StrokeLineJoin = PenLineJoin.Round;
			if (stroke != null) path.Stroke = stroke;
			if (fill != null) path.Fill = fill;

			return path;
		}

		private static IEnumerable<PathFigure> GetFigures(Entity entity)
		{
			if (entity is ContinuousEntity)
			{
				var pol = entity as ContinuousEntity;
				// Continuous entities are flattened by GetPoly with the argument 0.001.
				return FigureFromPoly(pol.GetPoly(0.001));
			}
			else if (entity is PointEntity)
				return FiguresFromPoint(entity as PointEntity);
			else if (entity is TextEntity)
				return FiguresFromText(entity as TextEntity);
			else
				return FigureFromPoly(MakePoly(entity.MinMax));
		}

		/// <summary>
		/// A point entity contributes the figures of its child entities, recursing through
		/// GetFigures.
		/// </summary>
		private static IEnumerable<PathFigure> FiguresFromPoint(PointEntity point)
		{
			foreach (var ent in point.Entities)
				foreach (var pf in GetFigures(ent))
					yield return pf;
		}


		private static IEnumerable<PathFigure> FiguresFromText(TextEntity text)
		{
			foreach (var ent in text.GetTransformedEntities())
				foreach (var pf in GetFigures(ent))
					yield return pf;
		}

		/// <summary>
		/// Five corners with Min repeated, so the open figure still draws a closed rectangle
		/// outline.
		/// </summary>
		private static IEnumerable<Point2d> MakePoly(MinMax mm)
		{
			yield return mm.Min;
			yield return new Point2d(mm.Max.X, mm.Min.Y);
			yield return mm.Max;
			yield return new Point2d(mm.Min.X, mm.Max.Y);
			yield return mm.Min;
		}

		public static IEnumerable<PathFigure> FigureFromPoly(IEnumerable<Point2d> points)
		{
			List<PathSegment> lines = new List<PathSegment>();
			// The sequence is read twice, once here and once for the start point; an empty
			// sequence makes First throw.
			lines.Add(new PolyLineSegment(ToPoint(points.Skip(1)), true));

			// One unclosed figure: a single point gives a start point and an empty segment.
			var res = new PathFigure(ToPoint(points.First()), lines, false);
			yield return res;
		}

		public UIElement BuildCopy(Copy copy)
		{
			var canvas = new Canvas();
			List<UIElement> visuals = new List<UIElement>();
			// The perimeter is added first so it sits beneath the entities, and only when the
			// owner has perimeter points.
			if (copy.Owner.Perimeter.Count() > 0)
			{
				var perimeter = BuildPerimeter(copy.Owner.Perimeter);
				visuals.Add(perimeter);
				// Perimeter width follows SelectionInfo, which ZoomFactor resets to 4 * DPI /
				// zoom.
				perimeter.SetBinding(Shape.StrokeThicknessProperty, new Binding("StrokeThickness") { Source = _selectionInfo, Mode = BindingMode.OneWay });
				perimeter.StrokeDashCap = PenLineCap.Round;
				perimeter.StrokeEndLineCap = PenLineCap.Round;
				perimeter.StrokeStartLineCap = PenLineCap.Round;
				perimeter.StrokeMiterLimit = 1.0;

				// Tag lets SetSelection find this path later to set or clear its stroke.
				canvas.Tag = perimeter;
			}

			BuildEntitiesWithoutHandles(visuals, copy.Owner.Entities);
			foreach (var visual in visuals)
				canvas.Children.Add(visual);

			// Children are in the owner's own coordinates; this places the whole canvas at the
			// copy's position and rotation.
			canvas.RenderTransform = EntityGraphics.ToLocationTransform(copy.Position,copy.ActualRotation);
			SetSelection(copy, canvas);
			canvas.ToolTip = copy.Owner.Name;

			return canvas;
		}

		#endregion


	}
}
