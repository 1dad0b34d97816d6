/*
 * Holds an immutable color as four byte channels (alpha, red, green and blue), with value equality
 * and a hexadecimal text form. Both equality operators and Equals(object) route to the typed
 * Equals, which compares all four channels.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using System.Globalization;

namespace Quaneren.CadShot {
    public struct ByteColor {
        #region Fields
        private byte _alpha;
        private byte _red;
        private byte _green;
        private byte _blue;
        #endregion
    
        #region Constructor
        /// <summary>
        /// Alpha defaults to 0xFF here, while default(ByteColor) has all four channels at zero, so
        /// it does not equal Black.
        /// </summary>
        public ByteColor( byte red, byte green, byte blue ) {
            _alpha = 0xFF;
            _red = red;
            _green = green;
            _blue = blue;
        }
        /// <summary>
        /// Runs the three-channel constructor first, then overwrites the 0xFF alpha it set.
        /// </summary>
        public ByteColor( byte alpha, byte red, byte green, byte blue ) : this( red, green, blue) { _alpha = alpha;  }
        #endregion
    
        #region Properties
        public byte Alpha { get { return _alpha; } }
        public byte Red { get { return _red; } }
        public byte Green { get { return _green; } }
        public byte Blue { get { return _blue; } }
    
        // Static Properties
        public static ByteColor Black { get { return new ByteColor( 0xFF, 0x00, 0x00, 0x00 ); } }
        public static ByteColor White { get { return new ByteColor( 0xFF, 0xFF, 0xFF, 0xFF ); } }
        #endregion
    
        #region Overrides
        /// <summary>
        /// Sums the channels, so equal colors get equal hashes; Black gives 255 and White 1020, and
        /// different colors with the same sum share a hash.
        /// </summary>
        public override int GetHashCode() { return Alpha + Red + Green + Blue; }
        public override Boolean Equals(Object obj) {
            if(!(obj is ByteColor)) return false;
    
            return (this == (ByteColor)obj);
        }
    
        public Boolean Equals(ByteColor color) { return color.Alpha == Alpha && color.Red == Red && color.Blue == Blue && color.Green == Green; }
        public static Boolean operator ==(ByteColor obj1, ByteColor obj2) {
            if(Object.ReferenceEquals(obj1, obj2)) return true;
    
            if((((Object)obj1) == null) || (((Object)obj2) == null)) return false;
    
            return obj1.Equals( obj2 );
        }
        public static Boolean operator !=(ByteColor obj1, ByteColor obj2) { return !obj1.Equals( obj2 ); }
    
        /// <summary>
        /// Writes alpha, red, green, then blue, each as two uppercase hex digits, so Black yields
        /// 0xFF000000.
        /// </summary>
        public override string ToString() {
            return "0x" + Alpha.ToString("X2", CultureInfo.InvariantCulture)
                + Red.ToString("X2", CultureInfo.InvariantCulture)
                + Green.ToString("X2", CultureInfo.InvariantCulture)
                + Blue.ToString("X2", CultureInfo.InvariantCulture);
        }
        #endregion
    }
}
