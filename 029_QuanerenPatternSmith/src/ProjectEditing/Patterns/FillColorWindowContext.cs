/*
 * Drives the fill color dialog. It owns three option sets, lets one be selected, and keeps a list
 * of color presets that can be applied to the selected set, added from its color, or removed.
 * Presets come from the comma-separated hex string passed in, or from the pastel defaults when
 * that string is blank. Callers read results per option type through GetFillStyle, GetFillColor
 * and GetIsStriped, which return null for a set with no changes. Cleanup unhooks the three
 * SelectedColorChanged handlers that the constructor adds.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Quaneren.Core;
using Quaneren.Presentation.Core;
using GalaSoft.MvvmLight.CommandWpf;
using JetBrains.Annotations;

namespace Quaneren.PatternSmith.ProjectEditing.Patterns
{
	public class FillColorWindowContext : ObservableObject
	{
		/// <summary>
		/// AddColorPreset drops the first entry before adding once this count is reached.
		/// </summary>
		private const int MaximumColorPresets = 36;

		private readonly FillColorPatternOptions _patternOptions;
		private readonly FillColorPatternQuotaOptions _patternQuotaOptions;
		private readonly FillColorCopyOptions _copyOptions;

		public FillColorWindowContext(ProjectDocument document, string colorPresets)
		{
			Document = document;
			_patternOptions = new FillColorPatternOptions(this);
			_patternOptions.SelectedColorChanged += Options_SelectedColorChanged;
			_patternQuotaOptions = new FillColorPatternQuotaOptions(this);
			_patternQuotaOptions.SelectedColorChanged += Options_SelectedColorChanged;
			_copyOptions = new FillColorCopyOptions(this);
			_copyOptions.SelectedColorChanged += Options_SelectedColorChanged;
			// Null or whitespace input falls back to the pastel defaults. Otherwise the string
			// must be comma-separated hex codes without '#', since each piece gets a '#' prefix
			// and is parsed by ColorConverter, which throws on a bad code.
			var presets = string.IsNullOrWhiteSpace(colorPresets)
				? BuildColorPresets(PastelColors.AllColorCodes)
				: BuildColorPresets(colorPresets);
			_colorPresets = new ObservableCollection<FillColorPreset>(presets);
		}

		public override void Cleanup()
		{
			_patternOptions.SelectedColorChanged -= Options_SelectedColorChanged;
			_patternQuotaOptions.SelectedColorChanged -= Options_SelectedColorChanged;
			_copyOptions.SelectedColorChanged -= Options_SelectedColorChanged;
		}

		/// <summary>
		/// A color change in any option set re-checks whether the current color can be added as a
		/// preset.
		/// </summary>
		private void Options_SelectedColorChanged(object sender, EventArgs e)
		{
			AddColorPresetCommand.RaiseCanExecuteChanged();
		}

		public ProjectDocument Document { get; }

		/// <summary>
		/// Each Get* method finds its set here by exact runtime type, so a new option set must be
		/// yielded here or those methods throw NotSupportedException.
		/// </summary>
		public IEnumerable<FillColorOptions> Options
		{
			get
			{
				yield return _patternOptions;
				yield return _patternQuotaOptions;
				yield return _copyOptions;
			}
		}

		private FillColorOptions _selectedOptions;

		public FillColorOptions SelectedOptions
		{
			get { return _selectedOptions; }
			set { Set(() => SelectedOptions, ref _selectedOptions, value); }
		}

		private FillColorPreset MakeColorPreset(string hexcode)
		{
			return new FillColorPreset(this, (Color)ColorConverter.ConvertFromString("#" + hexcode));
		}

		private IEnumerable<FillColorPreset> BuildColorPresets(string colorCodes)
		{
			return colorCodes.Split(',').Select(MakeColorPreset);
		}

		private ObservableCollection<FillColorPreset> _colorPresets;

		/// <summary>
		/// The field is null only after ResetColorPresets clears it. The next read then rebuilds
		/// the pastel defaults, which replaces any custom list given to the constructor.
		/// </summary>
		public ObservableCollection<FillColorPreset> ColorPresets
		{
			get
			{
				return _colorPresets ??
					(_colorPresets = new ObservableCollection<FillColorPreset>(BuildColorPresets(PastelColors.AllColorCodes)));
			}
		}

		/// <summary>
		/// Requires SelectedOptions to be set; the preset's color is written straight into it.
		/// </summary>
		private void ApplyColorPreset(FillColorPreset preset)
		{
			SelectedOptions.SelectedColor = preset.Color;
		}

		private RelayCommand<FillColorPreset> _applyColorPresetCommand;

		public RelayCommand<FillColorPreset> ApplyColorPresetCommand
		{
			get
			{
				return _applyColorPresetCommand ??
					(_applyColorPresetCommand = new RelayCommand<FillColorPreset>(ApplyColorPreset));
			}
		}

		private bool HasColorPreset(Color color)
		{
			return ColorPresets.Any(p => p.Color.Equals(color));
		}

		private void AddColorPreset()
		{
			// At the limit the first entry is removed; for example, 36 presets plus one new color
			// leaves 36, with the former first entry gone.
			if (ColorPresets.Count >= MaximumColorPresets)
				ColorPresets.RemoveAt(0);
			ColorPresets.Add(new FillColorPreset(this, _selectedOptions.SelectedColor));
		}

		private bool CanAddColorPreset()
		{
			// Fully transparent colors (alpha 0) can't be added, and neither can colors already in
			// the list. Matching is exact, alpha included.
			return _selectedOptions.SelectedColor.A > 0 && !HasColorPreset(_selectedOptions.SelectedColor);
		}

		private RelayCommand _addColorPresetCommand;

		public RelayCommand AddColorPresetCommand
		{
			get
			{
				return _addColorPresetCommand ??
					(_addColorPresetCommand = new RelayCommand(AddColorPreset, CanAddColorPreset));
			}
		}

		private void ResetColorPresets()
		{
			// Any result other than No goes on to the reset.
			if (UniformMessageBox.ShowConfirmation(PatternSmith.Properties.Resources.ResetDefaultColorPresetsConfirmation, MessageBoxButton.YesNo) ==
				MessageBoxResult.No)
				return;

			Set(() => ColorPresets, ref _colorPresets, null);
		}

		private RelayCommand _resetColorPresetsCommand;

		public RelayCommand ResetColorPresetsCommand
		{
			get
			{
				return _resetColorPresetsCommand ??
					(_resetColorPresetsCommand = new RelayCommand(ResetColorPresets));
			}
		}

		private void RemoveColorPreset(FillColorPreset preset)
		{
			ColorPresets.Remove(preset);
		}

		private RelayCommand<FillColorPreset> _removeColorPresetCommand;

		public RelayCommand<FillColorPreset> RemoveColorPresetCommand
		{
			get
			{
				return _removeColorPresetCommand ??
					(_removeColorPresetCommand = new RelayCommand<FillColorPreset>(RemoveColorPreset));
			}
		}

		private void RemoveAllColorPresets()
		{
			ColorPresets.Clear();
		}

		private RelayCommand _removeAllColorPresetsCommand;

		public RelayCommand RemoveAllColorPresetsCommand
		{
			get
			{
				return _removeAllColorPresetsCommand ??
					(_removeAllColorPresetsCommand = new RelayCommand(RemoveAllColorPresets));
			}
		}

		/// <summary>
		/// Returns null when the set has no changes or uses Mixed. Every other use option maps to
		/// one PatternFillColorStyle; for example, CurrentMaterial gives Material.
		/// </summary>
		public PatternFillColorStyle? GetFillStyle<T>()
		{
			var type = typeof(T);
			// Matching is by exact runtime type, so a subclass of a listed type isn't found and
			// the method throws.
			var options = Options.FirstOrDefault(o => o.GetType() == type);
			if (options == null)
				throw new NotSupportedException("Options type not supported. Add to Options property.");

			if (!options.HasChanges())
				return null;

			switch (options.SelectedUseOption)
			{
				case FillColorUseOption.None:
					return PatternFillColorStyle.None;
				case FillColorUseOption.Mixed:
					return null;
				case FillColorUseOption.Custom:
					return PatternFillColorStyle.Custom;
				case FillColorUseOption.CurrentMaterial:
					return PatternFillColorStyle.Material;
				case FillColorUseOption.Grade:
					return PatternFillColorStyle.Grade;
				case FillColorUseOption.Group:
					return PatternFillColorStyle.Group;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// Uses the same lookup and no-change rule as GetFillStyle and returns the set's FillColor.
		/// </summary>
		public HSLColor GetFillColor<T>()
		{
			var type = typeof(T);
			var options = Options.FirstOrDefault(o => o.GetType() == type);
			if (options == null)
				throw new NotSupportedException("Options type not supported. Add to Options property.");

			if (!options.HasChanges())
				return null;

			return options.FillColor;
		}

		/// <summary>
		/// Uses the same lookup and no-change rule, returning IsStriped.
		/// </summary>
		public bool? GetIsStriped<T>()
		{
			var type = typeof(T);
			var options = Options.FirstOrDefault(o => o.GetType() == type);
			if (options == null)
				throw new NotSupportedException("Options type not supported. Add to Options property.");

			if (!options.HasChanges())
				return null;

			return options.IsStriped;
		}

		/// <summary>
		/// Pushes one color, stripe flag and use option into all three sets. A set whose UseOptions
		/// lacks the option keeps its previous use option, while its color and stripe flag are
		/// overwritten.
		/// </summary>
		[UsedImplicitly]
		internal void SetOptionForAll(FillColorUseOption option, Color color, bool isStriped)
		{
			var selectedUseOption = _patternOptions.SelectedUseOption;
			_patternOptions.SelectedColor = color;
			_patternOptions.SelectedUseOption = _patternOptions.UseOptions.Contains(option) ? option : selectedUseOption;
			_patternOptions.IsStriped = isStriped;

			selectedUseOption = _patternQuotaOptions.SelectedUseOption;
			_patternQuotaOptions.SelectedColor = color;
			_patternQuotaOptions.SelectedUseOption = _patternQuotaOptions.UseOptions.Contains(option) ? option : selectedUseOption;
			_patternQuotaOptions.IsStriped = isStriped;

			selectedUseOption = _copyOptions.SelectedUseOption;
			_copyOptions.SelectedColor = color;
			_copyOptions.SelectedUseOption = _copyOptions.UseOptions.Contains(option) ? option : selectedUseOption;
			_copyOptions.IsStriped = isStriped;
		}

		private RelayCommand _resetOptionsCommand;

		public RelayCommand ResetOptionsCommand
		{
			get { return _resetOptionsCommand ?? (_resetOptionsCommand = new RelayCommand(ResetOptions)); }
		}

		/// <summary>
		/// Resets the three option sets in turn; the presets and the selected set are left as they
		/// are.
		/// </summary>
		private void ResetOptions()
		{
			_patternOptions.ResetOptions();
			_patternQuotaOptions.ResetOptions();
			_copyOptions.ResetOptions();
		}
	}
}
