using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using SharpDX.WIC;

namespace Quaneren.SharpProbe
{
    /// <summary>
    /// Associates a <see cref="PixelFormat"/> GUID with a string as a name.
    /// </summary>
    public class WicPixelFormatIdentity
    {
        readonly string _name;
        readonly Guid _guid;

        public WicPixelFormatIdentity(string name, Guid guid)
        {
            _name = name;
            _guid = guid;
        }

        #region Properties

        /// <summary>
        /// Gets the name of this identity. This name is effectively a Pixel Format.
        /// </summary>
        public string Name => _name;
        /// <summary>
        /// Gets the pixel format GUID associated with this identity.
        /// </summary>
        public Guid Guid => _guid;

        #endregion

        /// <summary>
        /// Gets a collection of all standard WIC pixel formats identified by name.
        /// </summary>
        /// <returns>Enumerates all standard WIC pixel formats identified by name.</returns>
        public static IEnumerable<WicPixelFormatIdentity> GetFormats()
        {
            // Every public static field of PixelFormat becomes one entry, named after the field,
            // and each must hold a Guid or the cast throws. The query is lazy, so each enumeration
            // reflects again; callers that need a count should materialise it.
            return typeof(PixelFormat).GetFields(BindingFlags.Static | BindingFlags.Public).Select(f => new WicPixelFormatIdentity(f.Name, (Guid) f.GetValue(null)));
        }
    }
}
