/*
 * A `TextBlock` that displays a key chord. Changes to either the `Modifiers` or the `Key`
 * dependency property rebuild `Text` with the static `ConcatenateModifiersAndKey`, which
 * `UniformKeyEntryTextBox` also uses to format its text and to compare chords.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using JetBrains.Annotations;

namespace Quaneren.Presentation.Core.Controls;

public class UniformShortcut : TextBlock
{
    /// <summary>
    /// Two-way by default, matching `UniformKeyEntryTextBox`, so the same chord source can be bound
    /// to either control.
    /// </summary>
    public static readonly DependencyProperty ModifiersProperty =
        DependencyProperty.Register(nameof(Modifiers), typeof(ModifierKeys), typeof(UniformShortcut),
            new FrameworkPropertyMetadata(ModifierKeys.None, OnModifiersPropertyChanged)
            {
                BindsTwoWayByDefault = true
            });

    [UsedImplicitly]
    private static void OnModifiersPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        UniformShortcut us = (UniformShortcut) d;
        us.Text = ConcatenateModifiersAndKey(us.Modifiers, us.Key);
    }

    public ModifierKeys Modifiers
    {
        get => (ModifierKeys) GetValue(ModifiersProperty);
        set => SetValue(ModifiersProperty, value);
    }

    public static readonly DependencyProperty KeyProperty =
        DependencyProperty.Register(nameof(Key), typeof(Key), typeof(UniformShortcut),
            new FrameworkPropertyMetadata(Key.None, OnKeyPropertyChanged)
            {
                BindsTwoWayByDefault = true
            });

    [UsedImplicitly]
    private static void OnKeyPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        UniformShortcut us = (UniformShortcut) d;
        us.Text = ConcatenateModifiersAndKey(us.Modifiers, us.Key);
    }

    public Key Key
    {
        get => (Key) GetValue(KeyProperty);
        set => SetValue(KeyProperty, value);
    }

    static UniformShortcut()
    {
        DefaultStyleKeyProperty.OverrideMetadata(typeof(UniformShortcut), new FrameworkPropertyMetadata(typeof(UniformShortcut)));
    }

    /// <summary>
    /// Only the Control, Alt and Shift flags are written, always in that order. Each piece carries
    /// spaces, so neighbouring pieces meet at a double space, which becomes "+", and `Trim` removes
    /// the leftover single spaces. For example, Control with Shift and `Key.S` gives "Control
    /// Shift  S", then "Control+Shift+S". Alt with `Key.None` gives " Alt ", then "Alt", and no
    /// flags with `Key.None` give "".
    /// </summary>
    public static string ConcatenateModifiersAndKey(ModifierKeys modifiers, Key key)
    {
        string output = "";
        if (modifiers.HasFlag(ModifierKeys.Control))
        {
            output += "Control ";
        }
        if (modifiers.HasFlag(ModifierKeys.Alt))
        {
            output += " Alt ";
        }
        if (modifiers.HasFlag(ModifierKeys.Shift))
        {
            output += " Shift ";
        }

        return $"{output}{(key == Key.None ? "" : $" {key}")}".Replace("  ", "+").Trim();
    }
}
