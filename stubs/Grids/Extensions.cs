// Stand-in for the grid library's helper extensions (ListToString, TakeHalf, FloorMod) and its
// Version and Experimental marker attributes.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Gamelogic.Extensions
{
    public static class GridHelperExtensions
    {
        public static string ListToString<T>(this IEnumerable<T> list)
        {
            return "[" + string.Join(", ", list) + "]";
        }

        /// <summary>The remainder of m / n taken towards minus infinity: (-3).FloorMod(2) is 1.</summary>
        public static int FloorMod(this int m, int n)
        {
            return (m % n + n) % n;
        }
    }
}

namespace Gamelogic.Extensions.Algorithms
{
    public static class SequenceAlgorithms
    {
        /// <summary>The first half of the sequence (rounded down).</summary>
        public static IEnumerable<T> TakeHalf<T>(this IEnumerable<T> list)
        {
            return list.Take(list.Count() / 2);
        }
    }
}

namespace Gamelogic.Extensions.Internal
{
    /// <summary>Marks the library version that added a type or member.</summary>
    public class VersionAttribute : Attribute
    {
        public VersionAttribute(int major, int minor, int patch)
        {
        }
    }

    /// <summary>Marks a type or member whose behaviour may still change.</summary>
    public class ExperimentalAttribute : Attribute
    {
    }
}
