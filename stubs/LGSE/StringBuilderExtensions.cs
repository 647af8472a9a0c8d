// Stand-in for the studio engine's StringBuilder helper (LGSE): appends numbers without allocating.
using System.Text;

namespace LGSE
{
    public static class StringBuilderExtensions
    {
        /// <summary>Appends the decimal digits of number (with a minus sign when negative) without a string.</summary>
        public static StringBuilder AppendWithoutGarbage(this StringBuilder builder, int number)
        {
            long value = number;
            if (value < 0)
            {
                builder.Append('-');
                value = -value;
            }
            long divisor = 1;
            while (divisor * 10 <= value) { divisor *= 10; }
            for (; divisor > 0; divisor /= 10)
            {
                builder.Append((char)('0' + value / divisor % 10));
            }
            return builder;
        }
    }
}
