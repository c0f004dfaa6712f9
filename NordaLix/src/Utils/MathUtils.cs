/*
 * Type tests behind the loose numeric equality used by JsonUtils.Equal. Equal compares as double
 * when either side is a floating type, and as long when both are integers. A ulong above
 * long.MaxValue is treated separately, and any other pair falls back to object.Equals.
 */
using System;

namespace NordaLix.Utils
{
    public class MathUtils
    {
        public static int Compare(object o1, object o2)
        {
            return 0;
        }

        public static bool IsFloat(object o)
        {
            Type type = o.GetType();
            return type == typeof(double) || type == typeof(decimal) ||
                   type == typeof(float);
        }

        public static bool IsInteger(object o)
        {
            Type type = o.GetType();
            return type == typeof(long) || type == typeof(int) || type == typeof(short) ||
                   type == typeof(byte) || type == typeof(ulong) || type == typeof(uint) ||
                   type == typeof(ushort);
        }

        public static bool IsLarge(object o)
        {
            // Only a ulong above long.MaxValue counts as large, since Convert.ToInt64 would
            // overflow on it.
            return o.GetType() == typeof(ulong) &&
                   ((ulong) o).CompareTo(long.MaxValue) == +1;
        }

        public static bool Equal(object o1, object o2)
        {
            if (IsFloat(o1) || IsFloat(o2))
                return Convert.ToDouble(o1).Equals(Convert.ToDouble(o2));

            if (IsInteger(o1) && IsInteger(o2))
            {
                if (IsLarge(o1) && IsLarge(o2))
                    return o1.Equals(o2);
                // A large ulong lies outside the long range, so it cannot equal any smaller
                // integer.
                if (IsLarge(o1) || IsLarge(o2))
                    return false;
                // A byte 5 and a long 5 both become the long 5 and are equal.
                return Convert.ToInt64(o1).Equals(Convert.ToInt64(o2));
            }

            // Non-numeric pairs use object.Equals, so a string "5" and an int 5 are not equal.
            return o1.Equals(o2);
        }

        public static bool HasValue(double value)
        {
            // Finite numbers only, so NaN and both infinities give false.
            return !double.IsNaN(value) && !double.IsInfinity(value);
        }
    }
}
