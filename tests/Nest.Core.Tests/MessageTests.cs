using System;
using System.IO;
using Nest.Core.Domain;
using Nest.Core.Domain.Data;
using Nest.Core.Domain.Messages;
using Nest.Core.Util;
using Xunit;
using ChangeType = Nest.Core.Domain.Data.ValueModifier.AttributeChangeType;

namespace Nest.Core.Tests
{
    public class MessageTests
    {
        [Fact]
        public void BucketDataKeepsItsIdAndClonesEachValueByName()
        {
            var bucket = new DataBucket(5, "chest");
            bucket.UpdateValue("hp", 10);
            bucket.UpdateValue("attack", 3);

            var clone = ((DataBucketData) bucket.MessageData).Clone;

            Assert.Equal(5, clone.Id);
            Assert.Equal("chest", clone.Name);
            Assert.Equal(10, clone.GetValue<int>("hp"));
            Assert.Equal(3, clone.GetValue<int>("attack"));
            Assert.Equal(2, clone.Attributes.Count);
        }

        [Fact]
        public void SerializerRoundTripsKeepModifiedValues()
        {
            var bucket = new DataBucket(5, "chest");
            bucket.UpdateValue("hp", 10);
            bucket.ModifyValue("hp", 3, ChangeType.Add);
            var result = new Result((int) ResultType.Event)
            {
                ResultData = new TriggerData {TriggerType = "Hit", TriggerSourceEntityId = 5, Parameters = new object[] {2, "orc"}}
            };
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".bin");

            var fromBytes = (DataBucket) Serializer.Deserialize(Serializer.Serialize(bucket));
            var fromString = (Result) Serializer.DeserializeFromString(Serializer.SerializeToString(result));
            Serializer.SerializeToFile(file, bucket);
            var fromFile = (DataBucket) Serializer.DeserializeFromFile(file);
            File.Delete(file);

            Assert.Equal(13, fromBytes.ValueOf<int>("hp"));
            Assert.Equal(10, fromBytes.AttributeOf("hp").Value.OriginalValue);
            Assert.Equal(13, fromFile.ValueOf<int>("hp"));
            Assert.Equal("chest", fromFile.Name);
            Assert.Equal(result.ToString(), fromString.ToString());
        }
    }
}
