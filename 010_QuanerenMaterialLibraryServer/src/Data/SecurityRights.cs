using System;

namespace Quaneren.MaterialLibrary.Server.Data
{
    /// <summary>
    /// Defines the security rights/permissions on an object.
    /// </summary>
    [Flags]
    public enum SecurityRights
    {
        /// <summary>
        /// The subject has no rights to the object.
        /// </summary>
        None                       = 0x0000,

        /// <summary>
        /// The subject has the right to create the object.
        /// </summary>
        AllowCreating              = 0x0001,

        /// <summary>
        /// The subject has the right to remove the object.
        /// </summary>
        AllowRemoving              = 0x0002,

        /// <summary>
        /// The subject has the right to edit the object.
        /// </summary>
        AllowEditing               = 0x0004,

        /// <summary>
        /// The subject has the right to add project materials.
        /// </summary>
        AllowAddingProjectMaterials = 0x0008,

        /// <summary>
        /// The subject has all rights to the object.
        /// </summary>
        All                        = 0x000F
    }
}
