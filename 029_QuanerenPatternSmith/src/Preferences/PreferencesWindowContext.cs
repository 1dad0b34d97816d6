/*
 * View model of the preferences window: holds a fixed read-only list of options, tracks the
 * selected page and calls Deactivate and Activate on pages as the selection moves. On acceptance
 * the dialog calls SaveOptionContent, which saves only pages that opt in; Cleanup deactivates the
 * page still selected.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Quaneren.Core;
using Quaneren.Presentation.Core.Actions;
using Quaneren.Presentation.Core.Behaviors;
using Quaneren.Presentation.Pattern.Tools;
using GalaSoft.MvvmLight.CommandWpf;


namespace Quaneren.PatternSmith.Preferences
{
	public class PreferencesWindowContext : ObservableObject
	{
		OptionItemContext _selectedOption;

		public PreferencesWindowContext(RequestWindowReferenceProxy requestWindowReferenceProxy, IEnumerable<OptionItemContext> options, Type selectedOptionType = null)
		{
			RequestWindowReferenceProxy = requestWindowReferenceProxy;
			Options = options.ToList().AsReadOnly();

			if (selectedOptionType != null)
			{
				// Exact runtime type match; when nothing matches, the getter's default applies.
				OptionItemContext option = Options.FirstOrDefault(o => o.GetType() == selectedOptionType);
				if (option != null)
				{
					SelectedOption = option;
				}
			}
		}

		public override void Cleanup()
		{
			_selectedOption?.Deactivate();
			base.Cleanup();
		}

		public RequestWindowReferenceProxy RequestWindowReferenceProxy { get; }

		public ReadOnlyCollection<OptionItemContext> Options { get; }

		public OptionItemContext SelectedOption
		{
			// Falls back to the first non-header option; stays null if the list is empty or holds
			// only headers.
			get => _selectedOption ?? (_selectedOption = Options.FirstOrDefault(o => !o.IsHeaderOnly));
			set
			{
				// Selecting the same page again still runs Deactivate and Activate, because only
				// the Set call checks for equality; validation registrations for both keys are
				// dropped before the new page activates.
				_selectedOption?.Deactivate();
				DisableOnInvalidText.UnregisterTextboxes(PreferencesDialog.PreferencesValidationKey);
				DisableOnInvalidText.UnregisterTextboxes(EditingToolSettings.EditorToolValidationKey);
				Set(() => SelectedOption, ref _selectedOption, value);
				_selectedOption?.Activate();
			}
		}

		public void SaveOptionContent()
		{
			foreach (OptionItemContext option in Options)
			{
				if (option.CallSaveOptionContent)
				{
					option.SaveOptionContent();
				}
			}
		}

		public RelayCommand ResetAllCommand { get; set; }

		public RelayCommand ImportSettingsCommand { get; set; }

		public RelayCommand ExportSettingsCommand { get; set; }
	}
}
