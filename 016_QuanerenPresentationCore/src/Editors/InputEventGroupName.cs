namespace Quaneren.Presentation.Core.Editors
{
    /// <summary>
    /// Defines lists of names for logical input event groups.
    /// </summary>
    /// <remarks>
    /// Input event groups can be initialized using this source before adding profiles.
    /// </remarks>
    public enum InputEventGroupName
    {
        RepeatKeyDown,
        RepeatlessKeyDown,
        KeyUp,

        LeftMouseDown,
        LeftRightMouseDown,
        RightMouseDown,
        MiddleMouseDown,

        LeftMouseUp,
        LeftRightMouseUp,
        RightMouseUp,
        MiddleMouseUp,

        MouseMove,
        LeftMouseMove,
        LeftRightMouseMove,
        RightMouseMove,
        MiddleMouseMove,

        MouseWheelDeltaMinus,
        MouseWheelDeltaPlus,
    }
}
