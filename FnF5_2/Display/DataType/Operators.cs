/*
 * Gives Luid, Rational, Rect and Region2D field-by-field equality through ==. Equals and
 * GetHashCode are built on the same fields, so equal values hash alike. Region2D also gets an
 * order, with X first and Y breaking ties, which CompareTo builds from == and >.
 */
using System;

namespace Solvimex.Display.DataType
{
    // The equality and ordering halves of the partial value types.

    public partial struct Luid
    {
        public static bool operator ==(Luid a, Luid b)
        {
            return a._highPart == b._highPart && a._lowPart == b._lowPart;
        }

        public override bool Equals(object obj)
        {
            // Equals is false for null or any other type, and the is test runs before the unboxing
            // cast, so the cast cannot throw.
            return obj is Luid && this == (Luid)obj;
        }

        public override int GetHashCode()
        {
            return (int)_highPart ^ _lowPart;
        }
    }

    public partial struct Rational
    {
        public static bool operator ==(Rational a, Rational b)
        {
            return a._numerator == b._numerator && a._denominator == b._denominator;
        }

        public override bool Equals(object obj)
        {
            return obj is Rational && this == (Rational)obj;
        }

        public override int GetHashCode()
        {
            // The denominator is shifted into the upper bits: 60/1 gives 60 ^ 65536 = 65596, while
            // 1/60 gives 3932161, so swapped fractions hash apart.
            return (int)(_numerator ^ (_denominator << 16));
        }
    }

    public partial struct Rect
    {
        public static bool operator ==(Rect a, Rect b)
        {
            return a._left == b._left && a._top == b._top && a._right == b._right && a._bottom == b._bottom;
        }

        public override bool Equals(object obj)
        {
            return obj is Rect && this == (Rect)obj;
        }

        public override int GetHashCode()
        {
            // Each edge moves 8 bits further: left 1, top 1, right 0, bottom 0 gives 1 ^ 256 =
            // 257.
            return _left ^ (_top << 8) ^ (_right << 16) ^ (_bottom << 24);
        }
    }

    /// <summary>Ordered by X, then by Y.</summary>
    public partial struct Region2D
    {
        public static bool operator ==(Region2D a, Region2D b)
        {
            return a._x == b._x && a._y == b._y;
        }

        public static bool operator >(Region2D a, Region2D b)
        {
            return a._x > b._x || (a._x == b._x && a._y > b._y);
        }

        public int CompareTo(object obj)
        {
            // This is an unboxing cast, so a null or non-Region2D argument throws instead of
            // giving a result.
            Region2D other = (Region2D)obj;
            if (this == other) return 0;
            // Only -1, 0 or 1 come back; (1,9) against (2,0) gives -1 because X decides before Y.
            return (this > other) ? 1 : -1;
        }

        public override bool Equals(object obj)
        {
            return obj is Region2D && this == (Region2D)obj;
        }

        public override int GetHashCode()
        {
            return (int)(_x ^ (_y << 16));
        }
    }
}
