/*
 * Shows a modal color picker whose current color is sent live to one or more projectors as a
 * filled display rectangle. Every color change is queued. A background task started by the
 * constructor drains the queue, keeps only the newest color and sends it to each projector. Show
 * refuses when a projector lacks the needed command and waits for the sender after the window
 * closes. It returns the color on OK; otherwise it blanks the projectors and returns null.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Quaneren.Common.UI.Properties;
using Quaneren.Core;
using Quaneren.Core.CallabexDiscovery;
using Quaneren.Presentation.Core;
using Rectangle = System.Drawing.Rectangle;

namespace Quaneren.Common.UI.CallabexDiscovery
{
	public class ChooseProjectorDisplayColorDialog : ObservableObject
	{
		#region Fields

		/// <summary>
		/// Maps each projector to its display rectangle; a null entry is queried from the projector
		/// on its first send and stored, so the query runs once per projector.
		/// </summary>
		private readonly Dictionary<ProjectorController, Rectangle?> _projectors;

		private Color _selectedColor;

		#endregion

		#region Constructor

		private ChooseProjectorDisplayColorDialog(Dictionary<ProjectorController, Rectangle?> projectors, Color? initialColor)
		{
			_projectors = projectors;
			_selectedColor = initialColor ?? System.Windows.Media.Colors.White;

			// The initial color is queued before the sender starts, so projectors show it as soon
			// as the task runs.
			_colorQueue.Add(_selectedColor);

			_senderTask = System.Threading.Tasks.Task.Factory.StartNew(SendDisplayRectangleRequest);
		}

		#endregion

		#region Properties

		public Color SelectedColor
		{
			get => _selectedColor;
			set
			{
				// Set returns false for an unchanged value, so setting the same color queues
				// nothing.
				if (Set(() => SelectedColor, ref _selectedColor, value))
				{
					_colorQueue.Add(_selectedColor);
					RaiseColorProperties();
				}
			}
		}

		public string HexCode
		{
			get => $"{_selectedColor.R:X2}{_selectedColor.G:X2}{_selectedColor.B:X2}";
			set
			{
				try
				{
					// value comes without the leading #; an eight-digit ARGB text such as FF00FF00
					// also parses, and FromRgb drops its alpha, giving pure green.
					var color = (Color)ColorConverter.ConvertFromString("#" + value);
					SelectedColor = Color.FromRgb(color.R, color.G, color.B);
				}
				catch
				{
					// Text that does not parse sets the color to red instead of keeping the old
					// one.
					SelectedColor = System.Windows.Media.Colors.Red;
				}
			}
		}

		public byte Red
		{
			get => SelectedColor.R;
			// Each channel setter builds from the backing field, so the other two channels keep
			// their current values.
			set => SelectedColor = Color.FromRgb(value, _selectedColor.G, _selectedColor.B);
		}

		public byte Green
		{
			get => SelectedColor.G;
			set => SelectedColor = Color.FromRgb(_selectedColor.R, value, _selectedColor.B);
		}

		public byte Blue
		{
			get => SelectedColor.B;
			set => SelectedColor = Color.FromRgb(_selectedColor.R, _selectedColor.G, value);
		}

		private void RaiseColorProperties()
		{
			RaisePropertyChanged(() => HexCode);
			RaisePropertyChanged(() => Red);
			RaisePropertyChanged(() => Green);
			RaisePropertyChanged(() => Blue);
		}

		#endregion

		#region Static methods

		public static Color? Show(ProjectorController projector, Window owner = null, Color? initialColor = null, Rectangle? imageSizeOverride = null)
			=> Show(new Dictionary<ProjectorController, Rectangle?> { { projector, imageSizeOverride } }, owner, initialColor);

		public static Color? Show(Dictionary<ProjectorController, Rectangle?> projectors, Window owner = null, Color? initialColor = null)
		{
			if (!projectors.Any())
			{
				return null;
			}

			var ownerWindow = owner ?? Application.Current.Windows.Cast<Window>().FirstOrDefault(w => w.IsActive);

			// If any projector lacks the command checked here, a message names the first
			// projector's category and no picker is shown.
			if (!projectors.All(p => p.Key.IsCommandSupported(11403530u)))
			{
				UniformMessageBox.ShowInformation(ownerWindow, string.Format(Resources.FillRectNotSupported, projectors.First().Key.DeviceCategoryName));
				return null;
			}


			var dialogData = new ChooseProjectorDisplayColorDialog(projectors, initialColor);


			var window = new ChooseProjectorDisplayColorWindow()
			{
				DataContext = dialogData,
				Owner = ownerWindow
			};

			var result = window.ShowDialog();

			// CompleteAdding lets the sender's blocking Take end once the queue is empty, so Wait
			// returns instead of blocking forever.
			dialogData._colorQueue.CompleteAdding();
			try
			{
				dialogData._senderTask.Wait();
			}
			catch (System.AggregateException)
			{
				// A failed send is left unobserved here, as before.
			}

			if (result == true)
			{
				return dialogData.SelectedColor;
			}

			// The picker was closed without OK, so each projector is set back to a black image.
			foreach (var projector in projectors.Keys)
			{
				projector.SetProjectorImageToBlack();
			}

			return null;
		}

		#endregion

		#region Projector communication

		private readonly BlockingCollection<Color> _colorQueue = new BlockingCollection<Color>();

		private readonly System.Threading.Tasks.Task _senderTask;

		private void SendDisplayRectangleRequest()
		{
			bool dequeued = false;
			Color toSend = _selectedColor;

			while (!_colorQueue.IsCompleted)
			{
				try
				{
					toSend = _colorQueue.Take();
					dequeued = true;

					// Drains colors that arrived meanwhile and keeps the last one: with red, green
					// and blue queued, only blue is sent.
					while (_colorQueue.Count > 0)
					{
						if (_colorQueue.TryTake(out var color))
						{
							toSend = color;
						}
					}
				}
				catch
				{
					// Take throws once adding is complete and the queue is empty; before any color
					// was taken this ends the loop, otherwise the IsCompleted checks end it.
					if (!dequeued)
					{
						break;
					}
				}

				// Once adding is complete nothing more is sent, not even the color just taken.
				if (!_colorQueue.IsCompleted)
				{
					// ToList copies the keys so the dictionary can be updated inside the loop.
					foreach (var projector in _projectors.Keys.ToList())
					{
						var rect = _projectors[projector];

						if (rect is null)
						{
							rect = projector.QueryDisplayRectangle();
							_projectors[projector] = rect;
						}

						projector.SendDisplayRectangleRequest(rect.Value, toSend);
					}
				}
			}

		}
		#endregion
	}
}
