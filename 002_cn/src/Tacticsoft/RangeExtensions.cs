/*
 * Treats a Range as the half-open span from..from+count. Last gives the final index; for example,
 * from 3 with count 4 gives 6. Last throws on an empty range.
 */
using System;
using UnityEngine.SocialPlatforms;
using Range = UnityEngine.SocialPlatforms.Range;

namespace Tacticsoft
{
    internal static class RangeExtensions
    {
        public static int Last(this Range range)
        {
            if (range.count == 0)
            {
                throw new InvalidOperationException("Empty range has no to()");
            }
            return range.from + range.count - 1;
        }

        public static bool Contains(this Range range, int num)
        {
            return num >= range.from && num < range.from + range.count;
        }
    }
}
