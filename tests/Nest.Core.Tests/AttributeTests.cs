/*
 * Checks that DataBucket and MessageData match attribute keys regardless of case, and pins how the
 * read calls differ on a missing key. On a missing key, ValueOf creates the attribute with a
 * default value, GetValue throws KeyNotFoundException, and MessageData's AttributeOf throws
 * InvalidOperationException. Each test writes with one casing and listens or reads with another.
 */
using System.Collections.Generic;
using Nest.Core.Domain;
using Nest.Core.Domain.Data;
using Xunit;

namespace Nest.Core.Tests
{
    public class AttributeTests
    {
        [Fact]
        public void BucketStoresAttributesUnderCaseInsensitiveKeys()
        {
            var bucket = new DataBucket();
            bucket.UpdateValue("Health", 10);
            bucket.AddAttribute<int>("Armor", 2);
            // The later AddAttribute under the same key in other case replaces the first, so armor
            // reads 3, not 2.
            bucket.AddAttribute<int>("ARMOR", 3);
            var heard = new List<int>();
            // The listener is added after health was already 10 and still ends with {10, 7}, so
            // Listen hands over the current value at once and then each change.
            bucket.Listen<int>("health", heard.Add);
            bucket.UpdateValue("HEALTH", 7);

            Assert.Equal(7, bucket.ValueOf<int>("health"));
            Assert.Equal(3, bucket.GetValue<int>("armor"));
            Assert.True(bucket.HasAttribute("hEaLtH"));
            // Stored names are lower-cased: the attribute added as "Armor" reports "armor".
            Assert.Equal("armor", bucket.AttributeOf("Armor").Name);
            Assert.Equal(new[] {10, 7}, heard);

            bucket.ClearValue("Armor");
            Assert.False(bucket.HasAttribute("armor"));
        }

        [Fact]
        public void ValueOfCreatesAMissingKeyAndGetValueThrows()
        {
            var bucket = new DataBucket();
            Assert.Throws<KeyNotFoundException>(() => bucket.GetValue<int>("mana"));
            Assert.Equal(0, bucket.ValueOf<int>("mana"));
            Assert.True(bucket.HasAttribute("mana"));
            Assert.Equal("", bucket.AttributeOf("name").Value.Value);
        }

        [Fact]
        public void MessageDataHasTheSameCalls()
        {
            var message = new MessageData();
            message.UpdateValue("Gold", 5);
            var heard = new List<int>();
            message.Listen<int>("GOLD", heard.Add);
            message.UpdateValue("gold", 8);

            Assert.Equal(8, message.GetValue<int>("Gold"));
            Assert.Equal(8, message.AttributeOf("gold").Value.Value);
            Assert.Equal(new[] {5, 8}, heard);
            Assert.Equal(0, message.ValueOf<int>("silver"));
            Assert.True(message.HasAttribute("Silver"));
            // Unlike DataBucket, MessageData's AttributeOf throws InvalidOperationException for a
            // key it never held, while ValueOf still creates silver on first read.
            Assert.Throws<System.InvalidOperationException>(() => message.AttributeOf("copper"));

            message.ClearValue("GOLD");
            Assert.False(message.HasAttribute("gold"));
        }
    }
}
