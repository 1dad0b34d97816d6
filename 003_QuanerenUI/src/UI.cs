/*
 * Declares the shared contracts of the UI layer: delegates, enums for shape creation modes,
 * property pages, plotting and task changes, and interfaces through which tools, drawers, help
 * items and scripts talk to their hosts. Nothing here runs; these types only fix signatures and
 * value sets that other code implements or switches on. The assembly attribute silences the CC0001
 * analyzer rule for the whole module.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using System.ComponentModel;
using System.Collections.Generic;

using Quaneren;
using Quaneren.Core;
using Quaneren.Mathematics;

// NOTE: FxCop rule exclusions must be applied at the assembly
// level, so they are stored in either this assembly level
// source file, or GlobalSuppressions.cs
[assembly: System.Diagnostics.CodeAnalysis.SuppressMessage
    ( "Style", "CC0001:AssignedButNeverUsed",
      Justification = "Assigned variables may be used in debugging or calls without return value", Scope = "module" )]

namespace Quaneren.UI
{
    /// <summary>
    /// A log sink takes one message string and returns nothing, so any method with that shape can
    /// be passed in.
    /// </summary>
    public delegate void LogWriter( string message );

    #region IHasTheme

    public interface IHasTheme
    {
        void InvalidateTheme();
    }

    #endregion

    #region RectangleCreationMode

    /// <summary>
    /// Explicit values keep each mode's integer fixed even if members are reordered, so stored or
    /// compared numbers keep their meaning.
    /// </summary>
    public enum RectangleCreationMode
    {
        CenterCorner      = 0,
        CornerCorner      = 1
    }

    #endregion

    #region PolygonCreationMode

    /// <summary>
    /// Values run 0 to 2 explicitly, with CenterCorner as the default a new field gets.
    /// </summary>
    public enum PolygonCreationMode
    {
        CenterCorner      = 0,
        CenterEdge        = 1,
        CornerCorner      = 2
    }

    #endregion

    #region EllipseCreationMode

    /// <summary>
    /// As with the other creation modes, explicit values pin each member's integer.
    /// </summary>
    public enum EllipseCreationMode
    {
        CenterCorner         = 0,
        CenterCornerRotation = 1,
        CenterAAxisBRadius   = 2
    }
    #endregion

    #region PatternPropertyPage

    /// <summary>
    /// With no explicit values, members number from 0 in declaration order, so General is 0 and
    /// RevisionHistory is 4.
    /// </summary>
    public enum PatternPropertyPage
    {
        General,
        Rotation,
        FillColors,
        Quotas,
        RevisionHistory
    }

    #endregion

    #region PatternFillStyle

    public enum PatternFillStyle
    {
        /// <summary>
        /// None comes first, so an unset field of this type reads as None.
        /// </summary>
        None, Filled, Flipped
    }

    /// <summary>
    /// A callback that decides, per Pattern, which of the three fill styles applies.
    /// </summary>
    public delegate PatternFillStyle GetFillStyleHandler( Pattern pat );

    #endregion

    #region PerimDrawOrder

    public enum PerimDrawOrder
    {
        Bottom,
        Top
    }

    #endregion

    #region PlotterSetupPropertyPage

    public enum PlotterSetupPropertyPage
    {
        Configuration
    }

    #endregion

    #region IToolHost

    /// <summary>
    /// Everything a tool may use from the view that hosts it: the transform, mouse capture, cursor,
    /// document, selection area, view changes by zoom or pan, a prompt string and a drop entry
    /// point.
    /// </summary>
    public interface IToolHost
    {
        GdiTransform2d Transform { get; }
        Boolean Capture { get; set; }
        System.Windows.Forms.Cursor Cursor { get; set; }
        Document Document { get; }
        Rectangle ClientRectangle { get; }
        Poly2d SelectionArea { get; set; }
        void Invalidate();
        void ZoomAll();
        void ZoomTo( MinMax mm );
        void Pan( System.Drawing.Point v );
        String PointPrompt { get; set; }
        void DropData( Object data );
    }

    #endregion

    #region PanMode

    public enum PanMode
    {
        PanOn, PanOff
    }
    #endregion

    #region Plotting

    public enum PrintSource
    {
        ProjectView,
        ProjectViewSelection,
        Editor,
        EditorSelection,
        Table,
        Material
    }

    public enum PlotStartAtThisCopy
    {
        Plotting,
        Cutting
    }

    public enum PlotStartSelection
    {
        LocalOrigin,
        ActualPosition
    }

    /// <summary>
    /// None is 0, so a fresh field of this type starts in None.
    /// </summary>
    public enum PlotState
    {
        None,
        Initializing,
        InProgress,
        Canceled,
        Paused,
        Finished
    }

    #endregion

    /// <summary>
    /// Values 0 to 9 are explicit, and None at 0 is the default.
    /// </summary>
    public enum TaskChangedCause
    {
        None        = 0,

        Undo        = 1,
        Redo        = 2,
        ClearUndo   = 3,
        ClearRedo   = 4,
        PopContext  = 5,
        PushContext = 6,
        AddTask     = 7,
        FinishTask  = 8,
        Cancel      = 9
    }

    #region IHelpItem

    /// <summary>
    /// Keywords and Title can only be read, while Html can also be set.
    /// </summary>
    public interface IHelpItem
    {
        IEnumerable<String> Keywords { get; }
        String Title { get; }
        String Html { get; set; }
    }

    #endregion

    #region IDrawerHost

    public interface IDrawerHost
    {
        void UpdateSettings( DrawerOptions opts );
    }

    #endregion

    #region NonClientPaintEvent

    public delegate void NonClientPaintEvent( object sender, NonClientPaintEventArgs e );

    #endregion

    #region ScriptFunction

    /// <summary>
    /// A script receives the IScriptablePS8 instance it acts on.
    /// </summary>
    public delegate void ScriptFunction(IScriptablePS8 PS8);

    #region IScriptablePS8

    /// <summary>
    /// The surface a script can drive: opening the editor, the title, highlighting and adding or
    /// clearing messages.
    /// </summary>
    public interface IScriptablePS8
    {
        void OpenEditor();
        IScriptableEditor Editor { get; }
        String Title { get; set; }
        void Highlight(String name);
        void AddMessage(String name, String message);
        void ClearMessages();
        void Message(String message);
        void NamedMessage(String name);
    }
    #endregion

    #region IScriptableEditor
    public interface IScriptableEditor
    {
        IScriptableTool GetTool( String name );
    }
    #endregion

    #region IScriptableTool
    public interface IScriptableTool
    {
        void WaitForFinish();
    }

    #endregion

    #endregion
}
