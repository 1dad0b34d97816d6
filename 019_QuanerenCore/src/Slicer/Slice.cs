using System.Diagnostics;
using System.Reflection;
using System.Runtime.CompilerServices;
using GalaSoft.MvvmLight;

namespace Quaneren.Core.Slicer
{
    /// <summary>
    /// Model to contain slices when writing the Batch Plot xmls.
    /// </summary>
    [DebuggerDisplay("Slice position={_position}, isLocked: {_isLocked}, selected: {_isSelected}, readOnly: {_isReadOnly}")]
    [Obfuscation(Exclude = true)]
    public class Slice : ObservableObject
    {
        /// <summary>
        /// The fields are set directly in the constructor, so construction raises no change
        /// notifications.
        /// </summary>
        private double _position;
        private bool _isLocked;
        private bool _isSelected;
        private bool _isReadOnly;


        #region Constructor
        /// <summary>
        /// Constructor to set the position and read only flag. This is assuming the slice IS NOT locked by default.
        /// </summary>
        /// <param name="position"></param>
        /// <param name="isReadOnly"></param>
        public Slice(double position, bool isReadOnly = false)
        {
            _position = position;
            _isLocked = false;
            _isReadOnly = isReadOnly;
            _isSelected = false;
        } 
        #endregion

        /// <summary>
        /// The starting string location
        /// </summary>
        public double Position
        {
            get { return _position; }
            set { Set(() => Position, ref _position, value); }
        }

        /// <summary>
        /// Is the slice locked in place
        /// </summary>
        public bool IsLocked
        {
            get { return _isLocked; }
            // While read only, any set is ignored with no notification, so the lock state stays as
            // it was.
            set { 
                if(!_isReadOnly)
                { 
                    Set(() => IsLocked,ref _isLocked, value);
                }
            }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set { Set(() => IsSelected,ref _isSelected, value); }
        }
        /// <summary>
        /// Is the slice has been defined by the current plot definition and thusly
        /// is read only as it may not, under any circumstances, be unlocked.
        /// </summary>
        public bool IsReadOnly
        {
            get { return _isReadOnly; }
            // Raises no change notification, and turning it on does not change IsLocked.
            set { _isReadOnly = value; }
        }
    } 
}
