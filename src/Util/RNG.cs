/*
 * Wraps one shared random generator and an id counter. It offers ranges, shuffles, random
 * letter-and-digit ids and list rotation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Nest.Core.Util
{
    public static class RNG
    {
        private static readonly System.Random Generator;
        private static int idCount;

        static RNG()
        {
            Generator = new System.Random(new System.Random().Next());
            idCount = 1;
        }

        /// <summary>
        /// Starts at 1 and rises by one on each read.
        /// </summary>
        public static int NextId => idCount++;

        public static int NextRandom => Generator.Next();

        public static double Range(double min, double max)
        {
            // NextDouble lies in [0, 1), so the result lies in [min, max).
            return min + (max - min) * Generator.NextDouble();
        }

        public static int Range(int minInclusive, int maxExclusive)
        {
            // Reversed bounds are swapped: Range(5, 2) returns 2, 3 or 4.
            if (maxExclusive < minInclusive)
            {
                int temp = minInclusive;
                minInclusive = maxExclusive;
                maxExclusive = temp;
            }
            return Generator.Next(minInclusive, maxExclusive);
        }

        public static IEnumerable<T> Randomize<T>(this IEnumerable<T> source)
        {
            // OrderBy is deferred, so each enumeration of the result shuffles again.
            return source.OrderBy((item) => Generator.Next());
        }

        public static string NextRandomId => RandomId(11);
        public static string RandomId(int characterCount = 11)
        {
            var builder = new StringBuilder();
            // Picks from 62 distinct characters (A–Z, a–z, 0–9) shuffled by random Guid keys, so
            // no character repeats. Asking for more than 62 yields only 62.
            Enumerable
                .Range(65, 26)
                .Select(e => ((char)e).ToString())
                .Concat(Enumerable.Range(97, 26).Select(e => ((char)e).ToString()))
                .Concat(Enumerable.Range(0, 10).Select(e => e.ToString()))
                .OrderBy(e => Guid.NewGuid())
                .Take(characterCount)
                .ToList().ForEach(e => builder.Append(e));
            return builder.ToString();
        }

        public static List<T> ShiftLeft<T>(this List<T> list, int shiftBy)
        {
            // A shift at or above Count returns the same list. Otherwise a new list is built:
            // [a,b,c,d] shifted by 1 gives [b,c,d,a].
            if (list.Count <= shiftBy) return list;
            List<T> l = list.GetRange(shiftBy, list.Count - shiftBy);
            l.AddRange(list.GetRange(0, shiftBy));
            return l;
        }

        public static List<T> ShiftRight<T>(this List<T> list, int shiftBy)
        {
            if (list.Count <= shiftBy) return list;
            // [a,b,c,d] shifted right by 1 takes [d], then appends [a,b,c].
            List<T> l = list.GetRange(list.Count - shiftBy, shiftBy);
            l.AddRange(list.GetRange(0, list.Count - shiftBy));
            return l;
        }
    }
}
