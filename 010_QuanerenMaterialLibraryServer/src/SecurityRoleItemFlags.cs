using System;

namespace Quaneren.MaterialLibrary.Server
{
    /// <summary>
    /// Defines the permitted actions on a security role item.
    /// </summary>
    [Flags]
    public enum SecurityRoleItemFlags
    {
        /// <summary>
        /// Not permitted.
        /// </summary>
        None             = 0x00,

        /// <summary>
        /// Permits editing the role.
        /// </summary>
        CanEditRole       = 0x01,

        /// <summary>
        /// Permits removing the role.
        /// </summary>
        CanRemoveRole     = 0x02,

        /// <summary>
        /// Permits dragging the role.
        /// </summary>
        CanDragRole       = 0x04,

        /// <summary>
        /// Permits all actions.
        /// </summary>
        All              = 0x07
    }
}
