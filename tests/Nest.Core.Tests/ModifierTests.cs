/*
 * Unit tests for the data layer's value modifiers. DataBucket looks up keys without regard to
 * case. ModVar keeps an original value, a list of modifiers, and listeners that hear each new
 * value. ValueModifier.Evaluate applies one change to one original value, and the change it makes
 * depends on the runtime types involved.
 */
using System.Collections.Generic;
using Nest.Core.Domain.Data;
using Xunit;
using ChangeType = Nest.Core.Domain.Data.ValueModifier.AttributeChangeType;

namespace Nest.Core.Tests
{
    public class ModifierTests
    {
        [Fact]
        public void BucketModifiersChangeTheValueUntilRemoved()
        {
            var bucket = new DataBucket();
            bucket.UpdateValue("hp", 10);
            // Modifiers with no priority given run after the priority-0 Multiply. The "HP" and
            // "Hp" keys land on the same "hp" entry.
            bucket.ModifyValue("HP", 5, ChangeType.Add, 1);
            bucket.AddModifiers(new List<ValueModifier>
            {
                new ValueModifier("hp", 2, ChangeType.Multiply, 2, 0),
                new ValueModifier("Hp", 1, ChangeType.Subtract, 2)
            });
            // Multiply has priority 0 and runs first: (10 * 2) + 5 - 1.
            Assert.Equal(24, bucket.ValueOf<int>("hp"));

            // Removes both id-2 modifiers, the Multiply and the Subtract, so only the Add is left:
            // 10 + 5 = 15.
            bucket.RemoveModifiersWithId(2);
            Assert.Equal(15, bucket.ValueOf<int>("hp"));
            // The Add modifier is still present, yet the result is 3, so Replace wins over it.
            bucket.AddModifier(new ValueModifier("hp", 3, ChangeType.Replace));
            Assert.Equal(3, bucket.ValueOf<int>("hp"));
        }

        [Fact]
        public void ModVarModifiesResetsAndStaysUnsigned()
        {
            var hp = new ModVar<int>(10, "HP");
            var heard = new List<object>();
            // The expected list at the end records every value the listener heard, in order.
            hp.AddListener(heard.Add);

            hp.Modify(4, ChangeType.Subtract);
            hp.Modify(2, ChangeType.Subtract);
            Assert.Equal(4, hp.Value);
            Assert.Equal(10, hp.OriginalValue);
            hp.RemoveAllModifiers();
            Assert.Equal(10, hp.Value);

            hp.Modify(15, ChangeType.Subtract);
            Assert.Equal(-5, hp.Value);
            // The expected list has no 0, so clamping the value to 0 here notifies no listener.
            // Reset then brings back the original 10, and that change is heard.
            hp.MakeUnsigned();
            Assert.Equal(0, hp.Value);
            hp.Reset();
            hp.SetOriginalValue(20);
            Assert.Equal(20, hp.Value);
            hp.Modify(1, ChangeType.Add);
            // ResetTo sets a new original value and drops the remaining +1 modifier, so the value
            // is 6, not 7.
            hp.ResetTo(6);
            Assert.Equal(6, hp.Value);
            Assert.Empty(hp.Modifiers);
            Assert.Equal(new object[] {6, 4, 10, -5, 10, 20, 21, 6}, heard);
            // The name was given as "HP" but is stored in lower case.
            Assert.Equal("hp", hp.Name);
        }

        [Fact]
        public void SettingValueReplacesTheOriginalOnlyWhenItDiffers()
        {
            var hp = new ModVar<int>(10);
            hp.Modify(3, ChangeType.Add);
            var heard = new List<object>();
            hp.AddListener(heard.Add);

            // The current value is already 10 + 3 = 13, so this assignment changes nothing and
            // notifies no one.
            hp.Value = 13;
            Assert.Equal(10, hp.OriginalValue);
            Assert.Empty(heard);

            // The original becomes 20 and the +3 modifier is applied again, so the listener hears
            // 23.
            hp.Value = 20;
            Assert.Equal(20, hp.OriginalValue);
            Assert.Equal(23, hp.Value);
            Assert.Equal(new object[] {23}, heard);
        }

        [Fact]
        public void ModVarsCompareAndEqualByValue()
        {
            var sorted = new List<ModVar<int>> {new ModVar<int>(10, "a"), new ModVar<int>(5, "a"), new ModVar<int>(7, "a")};
            sorted.Sort();
            Assert.Equal(new[] {5, 7, 10}, sorted.ConvertAll(m => m.Value));
            // CompareTo also accepts a raw value, and == compares a ModVar with a plain int.
            Assert.True(new ModVar<int>(10).CompareTo(5) > 0);

            // Equality holds even when the values are null.
            var empty = new ModVar<string>(null, "name");
            Assert.True(empty.Equals(empty));
            Assert.True(empty == new ModVar<string>(null, "name"));
            Assert.False(new ModVar<string>("x", "name") == empty);
            Assert.True(new ModVar<int>(7, "a") == 7);
        }

        /// <summary>
        /// The cases check several rules. Integer Divide truncates (7 / 2 = 3). AddPercentage gives
        /// 200 + 15% = 230, and RemovePercentage gives 10 - 80% = 2. A float divided by zero gives
        /// infinity. A non-numeric modifier value replaces the original. A null original yields the
        /// modifier value, and a non-numeric original is returned unchanged.
        /// </summary>
        [Theory]
        [InlineData(5, ChangeType.Add, 10, 15)]
        [InlineData(5, ChangeType.Subtract, 10, 5)]
        [InlineData(3, ChangeType.Multiply, 10, 30)]
        [InlineData(15, ChangeType.AddPercentage, 200, 230)]
        [InlineData(80, ChangeType.RemovePercentage, 10, 2)]
        [InlineData(2, ChangeType.Divide, 7, 3)]
        [InlineData(4, ChangeType.MakeLessThan, 10, 4)]
        [InlineData(40, ChangeType.MakeMoreThan, 10, 40)]
        [InlineData(7, ChangeType.Replace, 10, 7)]
        [InlineData(2.5f, ChangeType.Add, 1, 3.5f)]
        [InlineData(10f, ChangeType.AddPercentage, 20f, 22f)]
        [InlineData(0f, ChangeType.Divide, 1f, float.PositiveInfinity)]
        [InlineData(4f, ChangeType.MakeMoreThan, 3f, 4f)]
        [InlineData(0.5, ChangeType.Multiply, 3.0, 1.5)]
        [InlineData(25.0, ChangeType.RemovePercentage, 8.0, 6.0)]
        [InlineData(2.0, ChangeType.Subtract, 3.0, 1.0)]
        [InlineData(1.0, ChangeType.MakeLessThan, 3.0, 1.0)]
        [InlineData("sword", ChangeType.Add, "axe", "sword")]
        [InlineData(true, ChangeType.Multiply, false, true)]
        [InlineData(5, ChangeType.Add, null, 5)]
        [InlineData(5, ChangeType.Add, "not a number", "not a number")]
        public void EvaluateAppliesTheChangeForItsType(object value, ChangeType change, object original, object expected)
        {
            Assert.Equal(expected, new ValueModifier("x", value, change).Evaluate(original));
        }
    }
}
