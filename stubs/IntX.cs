// Stand-in for Oyster.Math.IntX (the big integer library), which no registry here serves.
// Only the members the engine calls, over System.Numerics.BigInteger.
using System;
using System.Globalization;
using System.Numerics;

namespace Oyster.Math
{
    /// <summary>
    /// Arbitrary-precision integer, compared and hashed by value.
    /// </summary>
    public sealed class IntX : IComparable
    {
        private readonly BigInteger m_objValue;

        private IntX(BigInteger p_objValue)
        {
            m_objValue = p_objValue;
        }

        /// <summary>
        /// Parses a number written in base 16 (or 10).
        /// </summary>
        public static IntX Parse(string p_strValue, uint p_uiBase)
        {
            if (p_uiBase == 16)
            {
                // The leading 0 keeps a first digit of 8 or more from reading as a sign.
                return new IntX(BigInteger.Parse("0" + p_strValue, NumberStyles.AllowHexSpecifier));
            }
            if (p_uiBase == 10)
            {
                return new IntX(BigInteger.Parse(p_strValue, CultureInfo.InvariantCulture));
            }
            throw new ArgumentOutOfRangeException("p_uiBase");
        }

        public static implicit operator IntX(int p_intValue)
        {
            return new IntX(p_intValue);
        }

        public int CompareTo(object p_objOther)
        {
            if (p_objOther == null)
            {
                return 1;
            }
            return m_objValue.CompareTo(((IntX)p_objOther).m_objValue);
        }

        private static int Compare(IntX p_objLeft, IntX p_objRight)
        {
            if ((object)p_objLeft == null)
            {
                return (object)p_objRight == null ? 0 : -1;
            }
            return p_objLeft.CompareTo(p_objRight);
        }

        public static bool operator >(IntX p_objLeft, IntX p_objRight) { return Compare(p_objLeft, p_objRight) > 0; }
        public static bool operator <(IntX p_objLeft, IntX p_objRight) { return Compare(p_objLeft, p_objRight) < 0; }
        public static bool operator >=(IntX p_objLeft, IntX p_objRight) { return Compare(p_objLeft, p_objRight) >= 0; }
        public static bool operator <=(IntX p_objLeft, IntX p_objRight) { return Compare(p_objLeft, p_objRight) <= 0; }
        public static bool operator ==(IntX p_objLeft, IntX p_objRight) { return Compare(p_objLeft, p_objRight) == 0; }
        public static bool operator !=(IntX p_objLeft, IntX p_objRight) { return Compare(p_objLeft, p_objRight) != 0; }

        public override bool Equals(object p_objOther)
        {
            IntX l_objOther = p_objOther as IntX;
            return (object)l_objOther != null && m_objValue == l_objOther.m_objValue;
        }

        public override int GetHashCode()
        {
            return m_objValue.GetHashCode();
        }

        /// <summary>
        /// Decimal text, as the library writes it.
        /// </summary>
        public override string ToString()
        {
            return m_objValue.ToString(CultureInfo.InvariantCulture);
        }
    }
}
