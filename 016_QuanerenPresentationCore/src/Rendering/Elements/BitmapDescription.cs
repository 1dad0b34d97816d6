/*
 * Groups a set of render descriptions with the Direct2D bitmap they produce and the settings used
 * to draw it: transform, antialias and interpolation mode, opacity and visibility. An optional
 * odd-sized grid of rows and columns marks the description as building a BitmapGrid. Transform,
 * modes and opacity share one lock, while visibility uses an integer flag written through
 * Interlocked. Dispose releases the bitmap and the grid and marks the instance as disposed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Threading;
using SharpDX;
using AntialiasMode = SharpDX.Direct2D1.AntialiasMode;
using Bitmap = SharpDX.Direct2D1.Bitmap;
using BitmapInterpolationMode = SharpDX.Direct2D1.BitmapInterpolationMode;

// ReSharper disable RedundantDefaultMemberInitializer
namespace Quaneren.Presentation.Core.Rendering.Elements
{
	public class BitmapDescription : IDisposable
	{
		/// <summary>
		/// Stored as an int so Interlocked.Exchange can write it; 1 means visible and it starts
		/// visible.
		/// </summary>
		private int _isVisible = 1;

		private AntialiasMode _antialiasMode = AntialiasMode.Aliased;

		private BitmapInterpolationMode _interpolationMode;

		private float _opacity;

		private readonly object _lock = new object();

		private Matrix3x2 _transform = Matrix3x2.Identity;

		public BitmapDescription(IEnumerable<RenderDescription> renderDescriptions, float opacity = 1f)
		{
			Id = Guid.NewGuid();
			RenderDescriptions = renderDescriptions.ToList().AsReadOnly();
			_opacity = opacity;
		}

		public BitmapDescription(IEnumerable<RenderDescription> renderDescriptions, int rows, int columns, float opacity = 1f)
		{
			// Accepts 1, 3, 5 and so on; zero, negatives and even counts throw.
			if (rows < 1 || rows%2 == 0)
			{
				throw new ArgumentException("Rows must be greater then 1 and an odd number.");
			}
			if (columns < 1 || columns%2 == 0)
			{
				throw new ArgumentException("Columns must be greater then 1 and an odd number.");
			}
			// The first constructor leaves both grid counts at 0, so only this constructor can
			// make IsBuildingBitmapGrid true.
			Id = Guid.NewGuid();
			RenderDescriptions = renderDescriptions.ToList().AsReadOnly();
			BitmapGridRows = rows;
			BitmapGridColumns = columns;
			_opacity = opacity;
		}

		public Guid Id { get; }

		public ReadOnlyCollection<RenderDescription> RenderDescriptions { get; }

		public Bitmap Bitmap { get; set; }

		public Matrix3x2 Transform
		{
			get
			{
				lock (_lock)
				{
					return _transform;
				}
			}
			set
			{
				lock (_lock)
				{
					_transform = value;
				}
			}
		}

		public bool IsVisible
		{
			get { return _isVisible == 1; }
			// A true value stores 1 and a false value stores 0; the getter compares against 1.
			set { Interlocked.Exchange(ref _isVisible, value ? 1 : 0); }
		}

		public AntialiasMode AntialiasMode
		{
			get
			{
				lock (_lock)
				{
					return _antialiasMode;
				}
			}
			set
			{
				lock (_lock)
				{
					_antialiasMode = value;
				}
			}
		}

		public BitmapInterpolationMode InterpolationMode
		{
			get
			{
				lock (_lock)
				{
					return _interpolationMode;
				}
			}
			set
			{
				lock (_lock)
				{
					_interpolationMode = value;
				}
			}
		}

		public float Opacity
		{
			get
			{
				lock (_lock)
				{
					return _opacity;
				}
			}
			set
			{
				lock (_lock)
				{
					_opacity = value;
				}
			}
		}

		public int BitmapGridRows { get; }

		public int BitmapGridColumns { get; }

		public bool IsBuildingBitmapGrid
		{
			// Both counts must exceed 1: a 3 by 3 grid builds, but 3 rows by 1 column does not.
			get { return BitmapGridRows > 1 && BitmapGridColumns > 1; }
		}

		public BitmapGrid BitmapGrid { get; set; }

		public bool IsDisposed { get; private set; }

		public void Dispose()
		{
			// Both references are nulled after disposal, so a second Dispose finds null and skips
			// them.
			IsDisposed = true;
			Bitmap?.Dispose();
			Bitmap = null;
			BitmapGrid?.Dispose();
			BitmapGrid = null;
		}

		public string DebugInformation
		{
			get
			{
				// Each property read takes the lock separately, so the text is not one consistent
				// snapshot if another thread writes meanwhile. The text ends with each render
				// description's own DebugInformation.
				StringBuilder sb = new StringBuilder();
				sb.AppendLine($"{nameof(IsVisible)}: {IsVisible}");
				sb.AppendLine($"{nameof(AntialiasMode)}: {AntialiasMode}");
				sb.AppendLine($"{nameof(InterpolationMode)}: {InterpolationMode}");
				sb.AppendLine($"{nameof(Opacity)}: {Opacity}");
				sb.AppendLine($"{nameof(BitmapGridRows)}: {BitmapGridRows}");
				sb.AppendLine($"{nameof(BitmapGridColumns)}: {BitmapGridColumns}");
				sb.AppendLine($"{nameof(IsBuildingBitmapGrid)}: {IsBuildingBitmapGrid}");
				sb.AppendLine($"{nameof(IsDisposed)}: {IsDisposed}");

				sb.AppendLine($"{nameof(RenderDescriptions)} ({RenderDescriptions.Count}):");
				foreach (RenderDescription description in RenderDescriptions)
				{
					sb.AppendLine(description.DebugInformation);
				}

				return sb.ToString();
			}
		}
	}
}
