/*
 * Holds the shared state of one fill color section: the chosen use option, the color, the striping
 * and whether the section is selected. Subclasses supply the options on offer and the initial
 * values taken from the selected patterns. They seed the fields silently through
 * SetStyleAndColorOnly, and HasChanges and ResetOptions later work against those initial values.
 * Setting SelectedUseOption or IsStriped can in turn change the color and the option.
 * UseOptionForAllCommand passes the current option, color and striping to the context's
 * SetOptionForAll.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Windows.Media;
using Quaneren.Core;
using Quaneren.Presentation.Core.Data;
using GalaSoft.MvvmLight.CommandWpf;

namespace Quaneren.PatternSmith.ProjectEditing.Patterns
{
    public abstract class FillColorOptions : ColorOptions
    {    
        private FillColorUseOption _selectedUseOption;
        private bool _isSelected;
        private bool _isStriped;
        private RelayCommand _useOptionForAllCommand;

        /// <summary>
        /// Subclasses fill these in their constructors. Mixed is included only when the selection
        /// disagrees.
        /// </summary>
        public abstract IEnumerable<FillColorUseOption> UseOptions { get; }

        protected abstract FillColorUseOption InitialUseOption { get; }

        protected abstract HSLColor InitialColor { get; }

        protected abstract bool InitialIsStriped { get; }

        protected FillColorOptions(FillColorWindowContext context)
        {
            // A null context is rejected right away, because UseOptionForAll depends on it.
            Context = context ?? throw new ArgumentNullException(nameof(context));
        }

        public FillColorWindowContext Context { get; }

        /// <summary>
        /// Material maps to CurrentMaterial. Undefined enum values throw.
        /// </summary>
        protected FillColorUseOption GetUseOptionFromColorStyle(PatternFillColorStyle colorStyle)
        {
            switch (colorStyle)
            {
                case PatternFillColorStyle.None:
                    return FillColorUseOption.None;
                case PatternFillColorStyle.Material:
                    return FillColorUseOption.CurrentMaterial;
                case PatternFillColorStyle.Custom:
                    return FillColorUseOption.Custom;
                case PatternFillColorStyle.Grade:
                    return FillColorUseOption.Grade;
                case PatternFillColorStyle.Group:
                    return FillColorUseOption.Group;
                default:
                    throw new ArgumentOutOfRangeException(nameof(colorStyle), colorStyle, null);
            }
        }

        /// <summary>
        /// Copy styles have no Material value, so this overload never returns CurrentMaterial.
        /// </summary>
        protected FillColorUseOption GetUseOptionFromColorStyle(CopyFillColorStyle colorStyle)
        {
            switch (colorStyle)
            {
                case CopyFillColorStyle.None:
                    return FillColorUseOption.None;
                case CopyFillColorStyle.Custom:
                    return FillColorUseOption.Custom;
                case CopyFillColorStyle.Grade:
                    return FillColorUseOption.Grade;
                case CopyFillColorStyle.Group:
                    return FillColorUseOption.Group;
                default:
                    throw new ArgumentOutOfRangeException(nameof(colorStyle), colorStyle, null);
            }
        }
        /// <summary>
        /// A color change switches the option to Custom. It sets the field with a notification but
        /// skips the SelectedUseOption setter, so that setter's color reset does not run.
        /// </summary>
        protected override void OnSelectedColorChanged()
        {
            Set(() => SelectedUseOption, ref _selectedUseOption, FillColorUseOption.Custom);

        }
        public FillColorUseOption SelectedUseOption
        {
            get => _selectedUseOption;
            set
            {
                Set(() => SelectedUseOption, ref _selectedUseOption, value);
                // None clears the color to Transparent and turns striping off. Mixed clears only
                // the color. Custom, CurrentMaterial, Grade and Group keep the current color and
                // striping.
                switch (value)
                {
                    case FillColorUseOption.None:
                        Set(() => SelectedColor, ref _selectedColor, Colors.Transparent);
                        Set(() => IsStriped, ref _isStriped, false);
                        break;
                    case FillColorUseOption.Mixed:
                        Set(() => SelectedColor, ref _selectedColor, Colors.Transparent);
                        break;
                    case FillColorUseOption.Custom:
                    case FillColorUseOption.CurrentMaterial:
                    case FillColorUseOption.Grade:
                    case FillColorUseOption.Group:
                        break;
                    default:
                        // The option has already been stored when an unlisted value reaches this
                        // line.
                        throw new ArgumentOutOfRangeException(nameof(value), value, null);
                }
                // Both notifications are raised on every assignment, because the switch may have
                // changed the color directly through its field.
                RaiseColorProperties();
                RaisePropertyChanged(() => IsCustomColorUseOptionSelected);
            }
        }

        public bool IsCustomColorUseOptionSelected
        {
            // This is true only for Custom, so it can drive custom-color controls in the view.
            get { return _selectedUseOption == FillColorUseOption.Custom; }
        }

        public bool IsSelected
        {
            get => _isSelected;
            set => Set(() => IsSelected, ref _isSelected, value);
        }

        public bool IsStriped
        {
            get => _isStriped;
            set
            {
                Set(() => IsStriped, ref _isStriped, value);

                // Setting striped with none selected makes material color custom
                if (SelectedUseOption != FillColorUseOption.None)
                {
                    return;
                }
                // This goes through the property setter so its notifications run. The color then
                // becomes opaque gray, with A 0xFF and R, G and B each 0x80.
                SelectedUseOption = FillColorUseOption.Custom;
                SelectedColor = System.Windows.Media.Color.FromArgb(0xFF, 0x80, 0x80, 0x80);
            }
        }

        /// <summary>
        /// This writes the three backing fields with no change notifications. Subclass constructors
        /// and ResetOptions use it.
        /// </summary>
        protected void SetStyleAndColorOnly(FillColorUseOption useOption, Color color, bool isStriped)
        {
            _selectedUseOption = useOption;
            _selectedColor = color;
            _isStriped = isStriped;
        }

        /// <summary>
        /// Returns true at the first difference it finds in option, color or striping. The initial
        /// HSLColor is compared through its Color.
        /// </summary>
        public virtual bool HasChanges()
        {
            if (InitialUseOption != SelectedUseOption) return true;
            if (!InitialColor.Color.Equals(SelectedColor)) return true;
            if (InitialIsStriped != IsStriped) return true;
            return false;
        }

        public void ResetOptions()
        {
            // The initial values are restored silently here, so the single notification below
            // tells bindings to refresh.
            SetStyleAndColorOnly(InitialUseOption, InitialColor, InitialIsStriped);
            RaisePropertyChanged();
        }

        public RelayCommand UseOptionForAllCommand
        {
            // The command is created on first access and then reused.
            get { return _useOptionForAllCommand ?? (_useOptionForAllCommand = new RelayCommand(UseOptionForAll)); }
        }

        private void UseOptionForAll()
        {
            Context.SetOptionForAll(SelectedUseOption, SelectedColor, IsStriped);
        }
    }
}
