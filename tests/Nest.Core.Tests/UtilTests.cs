/*
 * Tests for the RNG helpers, the list rotation extensions and Mathf.Clamp, checked on int, double
 * and decimal.
 */
using System.Collections.Generic;
using System.Linq;
using Nest.Core.Util;
using Xunit;

namespace Nest.Core.Tests
{
    public class UtilTests
    {
        [Fact]
        public void RandomValuesStayInTheirBounds()
        {
            // Each read of NextId returns a larger id than the read before it.
            Assert.True(RNG.NextId < RNG.NextId);
            for (var i = 0; i < 50; i++)
            {
                // The bounds are given in reverse order, and the int range still lands between 1
                // and 4, so the upper bound is excluded.
                Assert.InRange(RNG.Range(5, 1), 1, 4);
                Assert.InRange(RNG.Range(3.0, 2.0), 2.0, 3.0);
            }
            Assert.Equal(new[] {1, 2, 3}, new[] {3, 1, 2}.Randomize().OrderBy(x => x));
            var id = RNG.RandomId(8);
            // Eight distinct characters means the id has length 8 and no character repeats.
            Assert.Equal(8, id.Distinct().Count());
            Assert.All(id, c => Assert.True(char.IsLetterOrDigit(c)));
        }

        [Fact]
        public void ListsShiftAndValuesClamp()
        {
            var list = new List<int> {1, 2, 3, 4};
            Assert.Equal(new[] {3, 4, 1, 2}, list.ShiftLeft(2));
            // This expects a rotation of the original list, so ShiftLeft left the list unchanged.
            // A full rotation by its length returns the same instance.
            Assert.Equal(new[] {4, 1, 2, 3}, list.ShiftRight(1));
            Assert.Same(list, list.ShiftLeft(4));

            Assert.Equal(5, Mathf.Clamp(9, 0, 5));
            Assert.Equal(0.0, Mathf.Clamp(-1.5, 0.0, 1.0));
            Assert.Equal(0.5m, Mathf.Clamp(0.5m, 0m, 1m));
        }
    }
}
