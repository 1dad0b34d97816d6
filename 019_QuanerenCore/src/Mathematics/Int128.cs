/*
 * A signed 128-bit integer in two's complement, held as a signed high half and an unsigned low
 * half.
 */
namespace Quaneren.Core.Mathematics
{
	/// <summary>
	/// 128-bit integers. Used for scaling with fixed point mathematics.
	/// </summary>
	public struct Int128
	{
		private readonly long _high;

		private readonly ulong _low;

		public Int128(long low)
		{
			_low = (ulong)low;
			// Sign-extends, so -1 becomes high -1 with every low bit set.
			_high = low < 0 ? -1 : 0;
		}

		public Int128(long high, ulong low)
		{
			_low = low;
			_high = high;
		}

		public bool IsNegative()
		{
			return _high < 0;
		}

		public static bool operator ==(Int128 val1, Int128 val2)
		{
			return val1._high == val2._high && val1._low == val2._low;
		}

		public static bool operator !=(Int128 val1, Int128 val2)
		{
			return !(val1 == val2);
		}

		public override bool Equals(object obj)
		{
			if (obj is Int128 i128)
			{
				return i128._high == _high && i128._low == _low;
			}
			return false;
		}

		public override int GetHashCode()
		{
			return _high.GetHashCode() ^ _low.GetHashCode();
		}

		/// <summary>
		/// The signed high halves decide first, and only equal highs compare the unsigned lows.
		/// </summary>
		public static bool operator >(Int128 val1, Int128 val2)
		{
			if (val1._high == val2._high)
			{
				return val1._low > val2._low;
			}
			return val1._high > val2._high;
		}

		public static bool operator <(Int128 val1, Int128 val2)
		{
			if (val1._high == val2._high)
			{
				return val1._low < val2._low;
			}
			return val1._high < val2._high;
		}

		public static Int128 operator +(Int128 lhs, Int128 rhs)
		{
			long high = lhs._high + rhs._high;
			ulong low = lhs._low + rhs._low;
			// An unsigned low sum that wraps ends up smaller than an operand, which signals the
			// carry.
			if (low < lhs._low)
			{
				high++;
			}
			return new Int128(high, low);
		}

		public static Int128 operator -(Int128 lhs, Int128 rhs)
		{
			return lhs + -rhs;
		}

		public static Int128 operator -(Int128 val)
		{
			// Inverting both halves and adding 1 negates the value. The +1 carries into the high
			// half only when the low half is 0, and then the negation is just -high.
			if (val._low != 0)
			{
				return new Int128(~val._high, ~val._low + 1uL);
			}
			return new Int128(-val._high, 0uL);
		}

		public static explicit operator double(Int128 val)
		{
			// Computes high × 2^64 + low, where 1.8446744073709552E+19 is 2^64; a negative value
			// with a nonzero low is built from its negated halves and then negated.
			if (val._high < 0)
			{
				if (val._low == 0)
				{
					return val._high * 1.8446744073709552E+19;
				}
				return -((~val._low + 1uL) + ~val._high * 1.8446744073709552E+19);
			}
			return val._low + val._high * 1.8446744073709552E+19;
		}

		public static Int128 Int128Mul(long left, long right)
		{
			bool negative = (left < 0) != (right < 0);
			if (left < 0)
				left = -left;
			if (right < 0)
				right = -right;
			// Multiplies the magnitudes by 32-bit halves as upper·2^64 + mid·2^32 + lower, then
			// restores the sign. For example, 2^32 × 2^32 gives upper 1, mid 0 and lower 0, so
			// high 1 and low 0.
			var leftUpper = (ulong)(left >> 32);
			var leftLower = (ulong)(left & 0xFFFFFFFF);
			var rightUpper = (ulong)((ulong)right >> 32);
			var rightLower = (ulong)(right & 0xFFFFFFFF);

			ulong upperProduct = leftUpper * rightUpper;
			ulong lowerProduct = leftLower * rightLower;
			ulong midProduct = (leftUpper * rightLower) + (leftLower * rightUpper);

			var high = (long)upperProduct + (long)(midProduct >> 32);
			var low = (midProduct << 32) + lowerProduct;
			if (low < lowerProduct)
				high++;//Carry
			var ret = new Int128(high, low);
			if (negative)
				return -ret;
			return ret;
		}
	}
}
