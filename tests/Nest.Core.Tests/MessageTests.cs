/*
 * Checks how domain objects become message data and back: NestObject, Player and DataBucket data
 * with ModVar fields listed as values, the text of each result message, description placeholders,
 * cloning, and Serializer round trips through bytes, strings and files. The expected strings are
 * exact, so their tab and newline layout is pinned too.
 */
using System;
using System.Collections.Generic;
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
        private class Chest : DataBucket
        {
            /// <summary>
            /// A ModVar field holding null; the clone still lists it under its lower-cased name.
            /// </summary>
            public readonly ModVar<string> Label = new ModVar<string>(null, "Label");

            public Chest() : base(5, "chest") { }
        }

        [Fact]
        public void ObjectsAndPlayersBecomeMessagesWithTheirModVarFields()
        {
            var context = new Context();
            var hero = new Hero(context, "Ann");
            hero.UpdateValue("gold", 4);
            var unit = new Unit(context, hp: 7);
            unit.Shield.Modify(1, ChangeType.Add);
            unit.ModifyValue("hp", 2, ChangeType.Subtract);
            // Setup results are drained so the later check shows that reading MessageData queues
            // none.
            context.ResultsHandler.GetAndClearRecentResults();

            var unitData = (NestObjectData) unit.MessageData;
            var heroData = (PlayerData) (MessageData) hero;
            var bucketData = (DataBucketData) new DataBucket(9, "chest").MessageData;

            Assert.Empty(context.ResultsHandler.GetAndClearRecentResults());
            // The attribute keeps its original 7 while the message reports the modified 7-2=5.
            Assert.Equal(7, unit.AttributeOf("hp").Value.OriginalValue);
            // Layout: header, then one tab-and-pipe line per value, ModVar fields before
            // attributes, modifiers applied (shield 2+1=3).
            Assert.Equal($"NestObject #{unit.Id} (unit)\n\t| shield : 3\n\t| ownerid : 0\n\t| hp : 5", unitData.ToString());
            Assert.Equal($"Player #{hero.Id} (Ann)\n\t| health : 10\n\t| gold : 4", heroData.ToString());
            // A bucket with no values gives only its header, with id and name from the
            // constructor.
            Assert.Equal("Data Bucket #9 (chest)", bucketData.ToString());
        }

        [Fact]
        public void ResultMessagesDescribeThemselves()
        {
            var players = new PlayersData {Players = new List<PlayerData> {new PlayerData {PlayerId = 4, PlayerName = "Ann"}}};
            var trigger = new TriggerData {TriggerType = "Hit", TriggerSourceEntityId = 2, Parameters = new object[] {3}};
            var change = new ValueChangeResultData {ComponentId = 2, ValueName = "hp", Value = 6};

            Assert.Equal("Players connected: 1\n 1 | Player #4 (Ann)\n", players.ToString());
            Assert.Equal("[Trigger] Hit triggered by Entity #2 (Parameters count:1)\n\t| 3", trigger.ToString());
            Assert.Equal("[Value Update] hp changed to 6 on NestObject #2", change.ToString());
            Assert.Equal("NestObject #8 destroyed.", new NestObjectDestroyedData {NestObjectId = 8}.ToString());
            Assert.Equal("Action #5 (Heal). Available targets: 0", new PlayerActionData {AbilityId = 5, ActionType = "Heal"}.ToString());
            Assert.Equal("[Result#1 (4)] " + trigger, new Result(4) {Id = 1, ResultData = trigger}.ToString());
        }

        [Fact]
        public void DescriptionFillsItsPlaceholders()
        {
            var bucket = new DataBucket();
            bucket.UpdateValue("Description", "Deals {Damage} to {target}.");
            bucket.UpdateValue("damage", 4);
            var data = (DataBucketData) bucket.MessageData;

            // Placeholders match value names regardless of case, and the unknown {target} is
            // removed.
            Assert.Equal("Deals 4 to .", data.GetFormattedDescription());
            // Data with no description returns null.
            Assert.Null(new DataBucketData().GetFormattedDescription());
        }

        [Fact]
        public void BucketDataKeepsItsIdAndClonesEachValueByName()
        {
            var bucket = new Chest();
            bucket.UpdateValue("hp", 10);
            bucket.UpdateValue("attack", 3);
            bucket.UpdateValue("note", null);

            // Clone rebuilds a DataBucket keeping id and name, with four values: hp, attack, note
            // and the Label field, nulls included.
            var clone = ((DataBucketData) bucket.MessageData).Clone;

            Assert.Equal(5, clone.Id);
            Assert.Equal("chest", clone.Name);
            Assert.Equal(10, clone.GetValue<int>("hp"));
            Assert.Equal(3, clone.GetValue<int>("attack"));
            Assert.Null(clone.GetValue<string>("note"));
            Assert.Null(clone.GetValue<string>("label"));
            Assert.Equal(4, clone.Attributes.Count);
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

            // Each route keeps the hp modifier: 10 plus 3 reads back as 13, with original value
            // 10.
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
            // A serialized StringBuilder is refused by Deserialize with SerializationException.
            var foreign = Serializer.Serialize(new System.Text.StringBuilder("not a result"));
            Assert.Throws<System.Runtime.Serialization.SerializationException>(() => Serializer.Deserialize(foreign));
        }
    }
}
