/*
 * Holds a named set of four grid colors (lines, origin, labels and alternate labels) plus link and
 * lock options, exposed as bindable properties with matching brushes, rename and remove commands,
 * and a conversion to GridColorPresetSettings. A preset built from resource keys is a fixed
 * built-in: each color read resolves from application resources, and it cannot be renamed or
 * removed. A preset built from colors or from settings keeps its own colors. Renaming and removing
 * are not done here; the commands only raise RenameRequested or RemoveRequested for whatever owns
 * the preset to act on.
 */
using System;
using System.Windows;
using System.Windows.Media;
using Quaneren.Core;
using Quaneren.Presentation.Core.Data;
using GalaSoft.MvvmLight.CommandWpf;

namespace Quaneren.PatternSmith.PatternEditing;

public class GridColorPreset : ObservableObject
{
    /// <summary>
    /// The four resource keys are set only by the resource-key constructor; when a key is set,
    /// GetColor ignores the matching stored color field.
    /// </summary>
    private readonly ResourceKey _lineColorResourceKey;

    private readonly ResourceKey _originColorResourceKey;

    private readonly ResourceKey _labelColorResourceKey;

    private readonly ResourceKey _alternateLabelColorResourceKey;

    private string _name;

    private Color _lineColor;

    private Color _originColor;

    private Color _labelColor;

    private Color _alternateLabelColor;

    private bool _isLinkingFontColorSelections;

    private bool _isLockingAllColorSelections;

    private RelayCommand _renameCommand;
    private RelayCommand _removeCommand;

    /// <summary>
    /// Both flags start true, and only the resource-key constructor sets them to false, so they are
    /// either both true or both false.
    /// </summary>
    public bool AllowChanges { get; } = true;

    public bool AllowRemoval { get; } = true;

    public GridColorPreset(string name, ResourceKey lineColorResourceKey, ResourceKey originColorResourceKey, ResourceKey labelColorResourceKey, ResourceKey alternateLabelColorResourceKey)
    {
        _name = name;
        _lineColorResourceKey = lineColorResourceKey;
        _originColorResourceKey = originColorResourceKey;
        _labelColorResourceKey = labelColorResourceKey;
        _alternateLabelColorResourceKey = alternateLabelColorResourceKey;
        // Built-in presets start locked, which makes LockIconVisibility Visible.
        _isLockingAllColorSelections = true;
        AllowChanges = false;
        AllowRemoval = false;
    }

    public GridColorPreset(string name, Color lineColor, Color originColor, Color labelColor, Color alternateLabelColor, GridColorPresetFlags flags)
    {
        _name = name;
        _lineColor = lineColor;
        _originColor = originColor;
        _labelColor = labelColor;
        _alternateLabelColor = alternateLabelColor;
        // Each option is decoded from its own bit, the reverse of GetColorPresetFlags.
        _isLinkingFontColorSelections = flags.HasFlag(GridColorPresetFlags.LinkFontColorSelections);
        _isLockingAllColorSelections = flags.HasFlag(GridColorPresetFlags.LockAllColorSelections);
    }

    public GridColorPreset(GridColorPresetSettings settings)
    {
        _name = settings.Name;
        _lineColor = settings.LineColor;
        _originColor = settings.OriginColor;
        _labelColor = settings.LabelColor;
        _alternateLabelColor = settings.AlternateLabelColor;
        _isLinkingFontColorSelections = settings.Flags.HasFlag(GridColorPresetFlags.LinkFontColorSelections);
        _isLockingAllColorSelections = settings.Flags.HasFlag(GridColorPresetFlags.LockAllColorSelections);
    }


    public string Name
    {
        get
        {
            return _name;
        }
        set
        {
            // Set raises PropertyChanged only when the value actually differs.
            Set(() => Name, ref _name, value);
        }
    }

    public override string ToString()
    {
        return _name;
    }

    /// <summary>
    /// With a null key, the stored color is returned. Otherwise the key is looked up in application
    /// resources, and only a SolidColorBrush yields its color. A missing resource or any other
    /// brush type gives Gray.
    /// </summary>
    private static Color GetColor(ResourceKey resourceKey, Color color)
    {
        if (resourceKey is null)
        {
            return color;
        }

        if (Application.Current.TryFindResource(resourceKey) is SolidColorBrush brush)
        {
            return brush.Color;
        }

        return Colors.Gray;
    }

    public Color LineColor
    {
        get
        {
            return GetColor(_lineColorResourceKey, _lineColor);
        }
        set
        {
            // This writes the stored field; for a resource-key preset the getter still returns the
            // resource color, so the assignment has no visible effect there.
            Set(() => LineColor, ref _lineColor, value);
            // LineBrush is derived from LineColor, so it must be re-announced whenever LineColor
            // changes; the other three setters follow the same pattern.
            RaisePropertyChanged(() => LineBrush);
        }
    }

    public Brush LineBrush
    {
        get
        {
            // Each read creates a new brush from the current color.
            return new SolidColorBrush(LineColor);
        }
    }

    public Color OriginColor
    {
        get
        {
            return GetColor(_originColorResourceKey, _originColor);
        }
        set
        {
            Set(() => OriginColor, ref _originColor, value);
            RaisePropertyChanged(() => OriginBrush);
        }
    }

    public Brush OriginBrush
    {
        get
        {
            return new SolidColorBrush(OriginColor);
        }
    }

    public Color LabelColor
    {
        get
        {
            return GetColor(_labelColorResourceKey, _labelColor);
        }
        set
        {
            Set(() => LabelColor, ref _labelColor, value);
            RaisePropertyChanged(() => LabelBrush);
        }
    }

    public Brush LabelBrush
    {
        get
        {
            return new SolidColorBrush(LabelColor);
        }
    }

    public Color AlternateLabelColor
    {
        get
        {
            return GetColor(_alternateLabelColorResourceKey, _alternateLabelColor);
        }
        set
        {
            Set(() => AlternateLabelColor, ref _alternateLabelColor, value);
            RaisePropertyChanged(() => AlternateLabelBrush);
        }
    }

    public Brush AlternateLabelBrush
    {
        get
        {
            return new SolidColorBrush(AlternateLabelColor);
        }
    }

    public Visibility RemoveButtonVisibility
    {
        get
        {
            // Hidden rather than Collapsed keeps the button's layout space, so rows stay aligned.
            if (!AllowRemoval)
                return Visibility.Hidden;
            return Visibility.Visible;
        }
    }

    public bool IsLinkingFontColorSelections
    {
        get
        {
            return _isLinkingFontColorSelections;
        }
        set
        {
            Set(() => IsLinkingFontColorSelections, ref _isLinkingFontColorSelections, value);
        }
    }

    public bool IsLockingAllColorSelections
    {
        get
        {
            return _isLockingAllColorSelections;
        }
        set
        {
            Set(() => IsLockingAllColorSelections, ref _isLockingAllColorSelections, value);
            RaisePropertyChanged(() => LockIconVisibility);
            // The event fires on every assignment, even when Set found no change.
            IsLockingAllColorSelectionsChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    public event EventHandler IsLockingAllColorSelectionsChanged;

    public Visibility LockIconVisibility
    {
        get
        {
            if (!_isLockingAllColorSelections)
                return Visibility.Hidden;
            return Visibility.Visible;
        }
    }

    public event EventHandler RenameRequested;

    private void Rename()
    {
        // This repeats the command's CanExecute check, so calling Execute directly cannot bypass
        // it.
        if (CanRename() is false)
            return;
        RenameRequested?.Invoke(this, EventArgs.Empty);
    }

    private bool CanRename()
    {
        return AllowChanges;
    }

    public RelayCommand RenameCommand
    {
        get
        {
            // The command is created on first access and reused after that.
            return _renameCommand ?? (_renameCommand = new RelayCommand(new Action(Rename), new Func<bool>(CanRename), false));
        }
    }

    public event EventHandler RemoveRequested;

    private void Remove()
    {
        if (CanRemove() is false)
            return;
        RemoveRequested?.Invoke(this, EventArgs.Empty);
    }

    private bool CanRemove()
    {
        // Removal needs both flags. With the current constructors, only built-in presets fail this
        // check.
        return AllowChanges && AllowRemoval;
    }

    public RelayCommand RemoveCommand
    {
        get
        {
            return _removeCommand ?? (_removeCommand = new RelayCommand(new Action(Remove), new Func<bool>(CanRemove), false));
        }
    }

    private GridColorPresetFlags GetColorPresetFlags()
    {
        // Starts from Default and ORs in one bit for each enabled option, so settings saved here
        // decode back to the same flags in the settings constructor.
        GridColorPresetFlags flags = GridColorPresetFlags.Default;
        if (_isLinkingFontColorSelections)
            flags |= GridColorPresetFlags.LinkFontColorSelections;
        if (_isLockingAllColorSelections)
            flags |= GridColorPresetFlags.LockAllColorSelections;
        return flags;
    }

    public GridColorPresetSettings GetSettings()
    {
        // Uses the stored color fields rather than the property getters, so a resource-key
        // preset's snapshot does not contain its resolved resource colors.
        return new GridColorPresetSettings
        {
            Name = this._name,
            LineColor = _lineColor,
            OriginColor = _originColor,
            LabelColor = _labelColor,
            AlternateLabelColor = _alternateLabelColor,
            Flags = GetColorPresetFlags()
        };
    }
}
