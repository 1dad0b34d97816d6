/*
 * One preset swatch: an immutable color with its owning window context, plus display helpers and a
 * command that copies the hex code to the clipboard.
 */
using System.Windows;
using System.Windows.Media;
using Quaneren.Common.UI.Properties;
using Quaneren.Presentation.Core.Clipboard;
using Quaneren.Presentation.Core.ExtensionMethods;
using GalaSoft.MvvmLight.CommandWpf;

namespace Quaneren.PatternSmith.ProjectEditing.Patterns
{
	public class FillColorPreset
	{
		public FillColorPreset(FillColorWindowContext context, Color color)
		{
			Context = context;
			Color = color;
		}

		public FillColorWindowContext Context { get; }

		public Color Color { get; }

		/// <summary>
		/// A new brush is created on every read.
		/// </summary>
		public Brush Brush => new SolidColorBrush(Color);

		public string HexCode => Color.GetHexCode();

		/// <summary>
		/// Lists the hex code and then the four bytes; for example, opaque red gives Rgba: 255, 0,
		/// 0, 255.
		/// </summary>
		public string ColorCodeToolTip =>
			$"{Resources.Hex}: {Color.GetHexCode()}\nRgba: {Color.R}, {Color.G}, {Color.B}, {Color.A}";

		private void CopyHexCode()
		{
			ClipboardEx.SetText(Color.GetHexCode(), TextDataFormat.UnicodeText);
		}

		private RelayCommand _copyHexCodeCommand;

		public RelayCommand CopyHexCodeCommand => _copyHexCodeCommand ??
			(_copyHexCodeCommand = new RelayCommand(CopyHexCode));
	}
}
