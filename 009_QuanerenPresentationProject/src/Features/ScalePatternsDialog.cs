/*
 * View model for the modal scale-patterns dialog. Show builds it, binds it to a
 * ScalePatternsWindow owned by the main window and blocks until the window closes. It then returns
 * Result, which only Apply sets, so Result stays null if the window closes without applying. The
 * values start from the project's saved ScalePatternsSettings, Apply writes them back and saves,
 * and ScalePatternsResult carries the three chosen values out.
 */
using System;
using Quaneren.Core;
using GalaSoft.MvvmLight.Command;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Input;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Validation;

namespace Quaneren.Presentation.Project.Features
{
	public class ScalePatternsDialog : ObservableObject
	{
		private readonly IEditor _editor;
		private double _factor;
		private bool _scaleDynamicEntities;
		private bool _scalePatternLocations;
		private RelayCommand _applyCommand;
		private RelayCommand<KeyEventArgs> _keyDownCommand;

		public ScalePatternsDialog( IEditor editor )
		{
			_editor = editor ?? throw new ArgumentNullException( nameof( editor ) );

			var solidScalingSettings = _editor.PresentationSettingsSource
				.ProjectSettings
				.GetChildSettings<ScalePatternsSettings>();

			// Without saved settings the fields keep their type defaults, so Factor is 0 and
			// CanApply stays false until a positive factor is entered.
			if( solidScalingSettings is null )
				return;

			_factor = solidScalingSettings.Factor;
			_scaleDynamicEntities = solidScalingSettings.ScaleDynamicEntities;
			_scalePatternLocations = solidScalingSettings.ScalePatternLocations;
		}

		public static ScalePatternsResult Show( IEditor editor )
		{
			var dialogViewModel = new ScalePatternsDialog( editor );

			var window = new ScalePatternsWindow
			{
				DataContext = dialogViewModel,
				Owner = System.Windows.Application.Current.MainWindow
			};

			window.ShowDialog();
			return dialogViewModel.Result;
		}

		public double Factor
		{
			get => _factor;
			set => Set( () => Factor, ref _factor, value );
		}

		public bool ScaleDynamicEntities
		{
			get => _scaleDynamicEntities;
			set => Set( () => ScaleDynamicEntities, ref _scaleDynamicEntities, value );
		}

		public bool ScalePatternLocations
		{
			get => _scalePatternLocations;
			set => Set( () => ScalePatternLocations, ref _scalePatternLocations, value );
		}

		/// <summary>
		/// Guards both the command and the Enter key, so a factor of 0 or less, for example -1, can
		/// never produce a result.
		/// </summary>
		private bool CanApply() => Factor > 0;

		public RelayCommand ApplyCommand => _applyCommand ?? ( _applyCommand = new RelayCommand( Apply, CanApply ) );

		public ScalePatternsResult Result { get; private set; }

		/// <summary>
		/// Records the result from the current field values, then copies them into the project
		/// settings and saves, so the next dialog opens with them. If no settings object exists,
		/// the result is still set but nothing is saved.
		/// </summary>
		private void Apply()
		{
			if( !CanApply() )
				return;

			Result = new ScalePatternsResult( _factor, _scaleDynamicEntities, _scalePatternLocations );

			var settings = _editor.PresentationSettingsSource
				.ProjectSettings
				.GetChildSettings<ScalePatternsSettings>();

			if( settings != null )
			{
				settings.Factor = Factor;
				settings.ScaleDynamicEntities = ScaleDynamicEntities;
				settings.ScalePatternLocations = ScalePatternLocations;

				_editor.PresentationSettingsSource.Save();
			}
		}

		public RelayCommand<KeyEventArgs> KeyDownCommand => _keyDownCommand ?? ( _keyDownCommand = new RelayCommand<KeyEventArgs>( KeyDown, false ) );

		/// <summary>
		/// Enter applies, marks the key handled and asks the view to close through CloseRequested.
		/// Any other key, or Enter with a non-positive factor, is ignored.
		/// </summary>
		private void KeyDown( KeyEventArgs e )
		{
			if( e.Key != Key.Return || !CanApply() )
				return;

			Apply();
			e.Handled = true;
			CloseRequested?.Invoke( this, EventArgs.Empty );
		}

		public event EventHandler CloseRequested;

		public static readonly object ScalePatternsValidationKey = new object();
	}

	public class ScalePatternsResult
	{
		public ScalePatternsResult( double factor, bool scaleDynamicEntities, bool scalePatternLocations )
		{
			Factor = factor;
			ScaleDynamicEntities = scaleDynamicEntities;
			ScalePatternLocations = scalePatternLocations;
		}

		public double Factor { get; }
		public bool ScaleDynamicEntities { get; }
		public bool ScalePatternLocations { get; }
	}
}
