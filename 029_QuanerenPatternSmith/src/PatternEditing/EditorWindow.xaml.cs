/*
 * Code-behind for the pattern editor window, whose DataContext is an EditorWindowContext holding
 * the pattern editor and the current editing tool. The constructor binds the Help command to web
 * help and initializes the element view cache, which OnClosed cleans up again. The key overrides
 * route keyboard input to the editor, and activating the window returns focus to the editor's
 * view.
 */
using System;
using System.Windows.Input;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Core.Help;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Pattern.Actions;
using Quaneren.Presentation.Pattern.Elements;
using Quaneren.Presentation.Pattern.Tools.Creating;

namespace Quaneren.PatternSmith.PatternEditing;

public partial class EditorWindow
{
    public EditorWindow()
    {
        InitializeComponent();
        CommandBindings.Add(new CommandBinding(ApplicationCommands.Help, OnApplicationHelp));
        ElementViewCacheHelper.Initialize();
    }

    private static void OnApplicationHelp(object sender, ExecutedRoutedEventArgs e)
    {
        WebHelpManager.OpenCurrentFeatureHelpAddress();
    }

    protected override void OnKeyDown(KeyEventArgs e)
    {
        var editor = (DataContext as EditorWindowContext)?.PatternEditor;
        // While the editor is in any state other than None, system (Alt) keystrokes are marked
        // handled and are not passed to the base handler; only F4 stays unhandled, so Alt+F4 is
        // not suppressed.
        if (editor is not null && e.Key == Key.System && editor.CurrentState is not None)
        {
            if (e.SystemKey != Key.F4)
            {
                e.Handled = true;
            }
        }
        else
        {
            base.OnKeyDown(e);
        }
    }

    protected override void OnKeyUp(KeyEventArgs e)
    {
        // The Apps (context menu) key opens the editor's own context menu and marks the event
        // handled.
        if (e.Key == Key.Apps)
        {
            (DataContext as EditorWindowContext)?.PatternEditor.OpenContextMenu();
            e.Handled = true;
        }

        base.OnKeyUp(e);
    }

    protected override void OnPreviewKeyUp(KeyEventArgs e)
    {
        if (e.Key == Key.System && e.SystemKey == Key.LeftAlt)
        {
            // This is a direct cast, so this handler requires DataContext to be an
            // EditorWindowContext.
            var context = (EditorWindowContext)DataContext;
            if (context.PatternEditor.CurrentModifierFlags.HasFlag(ModifierFlags.Alt))
            {
                context.PatternEditor.Run<DisableModifierFlagAlt>();
            }

            // The Alt release is consumed only while a creation tool is in the middle of creating.
            e.Handled = context.EditingTool is CreationTool { IsCreating: true };
        }

        base.OnPreviewKeyUp(e);
    }

    protected override void OnActivated(EventArgs e)
    {
        base.OnActivated(e);
        ((EditorWindowContext)DataContext).PatternEditor.View?.Focus();
    }

    protected override void OnClosed(EventArgs e)
    {
        ElementViewCacheHelper.Cleanup();
        base.OnClosed(e);
    }
}
