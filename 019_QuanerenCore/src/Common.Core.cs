/*
 * Shared enums, delegates and interfaces for the core entity model. The enums fix the value sets
 * for plotting, selection, constraints, handles, nesting, seams and fills. The delegates and
 * interfaces fix the signatures for list-change events, entity tests and conversion, handle
 * building and rights choosing. None of them holds state or logic.
 */
using System;
using System.Collections.Generic;

using Quaneren.Mathematics;
using Quaneren.Psxml;

namespace Quaneren.Core
{
    /// <summary>
    /// Handlers get both the collection that changed and the item involved.
    /// </summary>
    public delegate void EntityListChangeEventHandler<T>(EntityCollection list, T value);

    public enum PlotType
    {
        Plot, Cut, Ref, Cut2, DxfText, Stitches
    }

    public interface ILocation2d
    {
        Point2d Position
        {
            get;
            set;
        }
        double Rotation
        {
            get;
            set;
        }
    }

    public interface ISelectable
    {
        bool IsSelected
        {
            get;
            set;
        }
    }

    public enum SelectionStyle
    {
        Single, Toggle, Add, First
    }

    public enum Constraint
    {
        None, Angle45, Angle90, Angle180, RotationNotAllowed
    }

    public delegate bool EntityTest(Entity ent);

    [Flags]
    public enum PerimOptions
    {
        /// <summary>
        /// Flags values combine bitwise: NoRef | NoPlot gives 0x3, and None (0) means no option is
        /// set.
        /// </summary>
        None = 0x0, NoRef = 0x1, NoPlot = 0x2
    }

    internal delegate bool SetHandleLocation(Point2d pt);
    internal delegate Point2d GetHandleLocation();

    public delegate Handle MakeHandleHandler(int i);

    public enum HandleStyle
    {
        Through, Control, Start, End, Close, OffTmpt, OffTpmt, Inactive, Square, Rectangle, Circle, SnapStart, SnapMiddle, SnapEnd
    }

    public interface IEntityConverter
    {
        /// <summary>
        /// Returns a sequence, so one entity may convert into none, one or several entities.
        /// </summary>
        IEnumerable<Entity> Convert(Entity ent);
        bool CanConvert(Entity ent);
    }

    public enum NestingMode
    {
        Free, Nest, Lengthwise
    }

    public enum SeamStyle
    {
        Extend, Slant, Square, Mirror, Return
    }

    public enum FillStyle
    {
        None, Selected, Material,
    }

    public enum PskLockInStatus
    {
        None, Single, Double, LockInRw
    }

    /// <summary>
    /// The nullable result lets a chooser return no Guid at all.
    /// </summary>
    public delegate Guid? RightsChooser(Guid op, string msg);

    public enum RegistrationDisplayMode
    {
        Invalid, Valid
    }

    public delegate void RegistrationDisplay(string strID, RegistrationDisplayMode mode);
}
