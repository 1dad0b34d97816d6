/*
 * Wraps a Tool with enabled and checked flags for binding.
 */
using Quaneren.Core;
using Quaneren.Core.Plotting;
using GalaSoft.MvvmLight.CommandWpf;
using System;

namespace Quaneren.Presentation.Pattern.Elements.Shared
{
	public class ProcessToolItem : ObservableObject
	{
		/// <summary>
		/// The tool is required; the item starts disabled unless told otherwise.
		/// </summary>
		public ProcessToolItem(Tool tool, bool isEnabled = false)
		{
			Tool = tool ?? throw new ArgumentNullException(nameof(tool));
			_isEnabled = isEnabled;
		}

		public Tool Tool { get; }

		private bool _isEnabled;
		public bool IsEnabled
		{
			get => _isEnabled;
			set => Set(() => IsEnabled, ref _isEnabled, value);
		}

		private bool _isChecked;
		public bool IsChecked
		{
			// Reports unchecked while disabled but keeps the stored flag, so re-enabling restores
			// the earlier checked state.
			get => _isChecked && _isEnabled;
			set => Set(() => IsChecked, ref _isChecked, value);
		}

		/// <summary>
		/// Settable so the owner can assign the command that applies this item's tool.
		/// </summary>
		public RelayCommand<ProcessToolItem> ApplyCommand { get; set; }
	}
}
