/*
 * A text box that records a pressed key chord as a `Modifiers` flag set plus one `Key`, instead of
 * accepting typed text. Preview key-down and key-up overrides track the held keys in
 * `_allPressed`, add or remove modifier flags, and set the main key. Each change to either
 * property rebuilds `Text` through `UniformShortcut.ConcatenateModifiersAndKey`. Releasing the
 * main key freezes the chord by clearing `_editable` until the next new key press, and a short
 * list of system chords is erased at that point.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using JetBrains.Annotations;

namespace Quaneren.Presentation.Core.Controls;
public class UniformKeyEntryTextBox : TextBox
{
    /// <summary>
    /// Holds the keys currently down. When it is empty, a press starts a new chord; when it already
    /// contains the key, the press is an auto-repeat and is ignored.
    /// </summary>
    private readonly List<Key> _allPressed = new List<Key>();

    /// <summary>
    /// Restricted chords are stored in their formatted text, so the comparison is by string; for
    /// example, Control with Escape formats to "Control+Escape".
    /// </summary>
    private readonly List<string> _restrictedHotkeys = new List<string>
    {
        UniformShortcut.ConcatenateModifiersAndKey(ModifierKeys.Control, Key.Escape),
        UniformShortcut.ConcatenateModifiersAndKey(ModifierKeys.Alt, Key.Escape),
        UniformShortcut.ConcatenateModifiersAndKey(ModifierKeys.Alt, Key.F4)
    };

    /// <summary>
    /// These keys never become part of a chord. On key-down they also skip setting `Handled`, so
    /// the normal handling still sees them, for example Tab moving focus.
    /// </summary>
    private readonly IReadOnlyList<Key> _restrictedKeys = new List<Key>
    {
        Key.CapsLock, Key.Capital, Key.NumLock,
        Key.System, Key.Tab, Key.Apps,
        Key.LWin, Key.RWin
    };

    /// <summary>
    /// Cleared when the main key is released, after which releasing modifiers no longer strips
    /// flags. For example, Ctrl down, A down, A up, Ctrl up leaves "Control+A"; releasing Ctrl
    /// before A leaves only "A".
    /// </summary>
    private bool _editable = true;

    public static readonly DependencyProperty ModifiersProperty =
        DependencyProperty.Register(nameof(Modifiers), typeof(ModifierKeys), typeof(UniformKeyEntryTextBox),
            new FrameworkPropertyMetadata(ModifierKeys.None, OnModifiersPropertyChanged)
            {
                BindsTwoWayByDefault = true
            });

    /// <summary>
    /// Either property change rebuilds `Text` from both properties, so `Text` always mirrors the
    /// current chord.
    /// </summary>
    [UsedImplicitly]
    private static void OnModifiersPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        UniformKeyEntryTextBox us = (UniformKeyEntryTextBox) d;
        us.Text = UniformShortcut.ConcatenateModifiersAndKey(us.Modifiers, us.Key);
    }

    public ModifierKeys Modifiers
    {
        get => (ModifierKeys) GetValue(ModifiersProperty);
        set => SetValue(ModifiersProperty, value);
    }

    public static readonly DependencyProperty KeyProperty =
        DependencyProperty.Register(nameof(Key), typeof(Key), typeof(UniformKeyEntryTextBox),
            new FrameworkPropertyMetadata(Key.None, OnKeyPropertyChanged)
            {
                BindsTwoWayByDefault = true
            });

    [UsedImplicitly]
    private static void OnKeyPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        UniformKeyEntryTextBox us = (UniformKeyEntryTextBox) d;
        us.Text = UniformShortcut.ConcatenateModifiersAndKey(us.Modifiers, us.Key);
    }

    public Key Key
    {
        get => (Key) GetValue(KeyProperty);
        set => SetValue(KeyProperty, value);
    }

    static UniformKeyEntryTextBox()
    {
        DefaultStyleKeyProperty.OverrideMetadata(typeof(UniformKeyEntryTextBox), new FrameworkPropertyMetadata(typeof(UniformKeyEntryTextBox)));
    }

    private void PrintPressedKeysDebug()
    {
        foreach (Key key in _allPressed)
        {
        }
    }

    /// <summary>
    /// In read-only mode the method returns before `Handled` is set, so keys keep their default
    /// `TextBox` behavior.
    /// </summary>
    protected override void OnPreviewKeyDown(KeyEventArgs e)
    {
        if (IsReadOnly)
        {
            return;
        }

        Key k = e.Key;
        // Keys pressed with Alt arrive as `Key.System`, with the real key in `SystemKey`, so
        // Alt+F4 is seen as F4 here.
        if (k == Key.System)
        {
            k = e.SystemKey;
        }

        if (_restrictedKeys.Contains(k))
        {
            _editable = true;
            // A restricted key pressed mid-chord drops the main key. Tab also forgets every held
            // key and clears the modifiers, so the next press starts a new chord.
            if (_allPressed.Count != 0)
            {
                if (k == Key.Tab)
                {
                    _allPressed.Clear();
                    SetValue(ModifiersProperty, ModifierKeys.None);
                }
                SetValue(KeyProperty, Key.None);
            }

            PrintPressedKeysDebug();
            return;
        }
        else if (!_allPressed.Contains(k))
        {
            _editable = true;
            // The first key of a chord resets both properties and then sets one of them. Later
            // keys OR in their modifier flag or replace the main key, so the last non-modifier key
            // pressed wins.
            if (_allPressed.Count == 0)
            {
                SetValue(ModifiersProperty, ModifierKeys.None);
                SetValue(KeyProperty, Key.None);
                switch (k)
                {
                    case Key.LeftShift:
                    case Key.RightShift:
                        SetValue(ModifiersProperty, ModifierKeys.Shift);
                        break;
                    case Key.LeftAlt:
                    case Key.RightAlt:
                        SetValue(ModifiersProperty, ModifierKeys.Alt);
                        break;
                    case Key.LeftCtrl:
                    case Key.RightCtrl:
                        SetValue(ModifiersProperty, ModifierKeys.Control);
                        break;
                    default:
                        SetValue(KeyProperty, k);
                        break;
                }
            }
            else
            {
                switch (k)
                {
                    case Key.LeftShift:
                    case Key.RightShift:
                        SetValue(ModifiersProperty, Modifiers | ModifierKeys.Shift);
                        break;
                    case Key.LeftAlt:
                    case Key.RightAlt:
                        SetValue(ModifiersProperty, Modifiers | ModifierKeys.Alt);
                        break;
                    case Key.LeftCtrl:
                    case Key.RightCtrl:
                        SetValue(ModifiersProperty, Modifiers | ModifierKeys.Control);
                        break;
                    default:
                        SetValue(KeyProperty, k);
                        break;
                }
            }
            _allPressed.Add(k);
            PrintPressedKeysDebug();
        }
        // Marking the event handled keeps the `TextBox`'s own key processing from acting on chord
        // keys.
        e.Handled = true;
        base.OnPreviewKeyDown(e);
    }

    protected override void OnPreviewKeyUp(KeyEventArgs e)
    {
        if (IsReadOnly)
        {
            return;
        }

        Key k = e.Key;
        if (k == Key.System)
        {
            k = e.SystemKey;
        }

        // While the chord is still editable, releasing a modifier removes only its flag. Releasing
        // the current main key finalizes the chord; releasing any other key changes nothing here.
        if (_editable && !_restrictedKeys.Contains(k))
        {
            switch (k)
            {
                case Key.LeftShift:
                case Key.RightShift:
                    SetValue(ModifiersProperty, Modifiers & ~ModifierKeys.Shift);
                    break;
                case Key.LeftAlt:
                case Key.RightAlt:
                    SetValue(ModifiersProperty, Modifiers & ~ModifierKeys.Alt);
                    break;
                case Key.LeftCtrl:
                case Key.RightCtrl:
                    SetValue(ModifiersProperty, Modifiers & ~ModifierKeys.Control);
                    break;
                default:
                    if (Key == k)
                    {
                        // A finished chord that matches a restricted hotkey is wiped. For example,
                        // Alt then F4 formats to "Alt+F4", so both properties reset and `Text`
                        // becomes empty.
                        if (_restrictedHotkeys.Contains(UniformShortcut.ConcatenateModifiersAndKey(Modifiers, Key)))
                        {
                            SetValue(KeyProperty, Key.None);
                            SetValue(ModifiersProperty, ModifierKeys.None);
                        }

                        _editable = false;
                    }
                    break;
            }
        }
        // Removal runs even for restricted or frozen keys so `_allPressed` matches the physical
        // keyboard; removing a key that is not in the list does nothing.
        _allPressed.Remove(k);
        PrintPressedKeysDebug();
        e.Handled = true;
        base.OnPreviewKeyUp(e);
    }
}
