using System.Collections.Generic;
using System.Linq;
using Nest.Core.Domain;
using Nest.Core.Domain.Messages;
using Xunit;
using ChangeType = Nest.Core.Domain.Data.ValueModifier.AttributeChangeType;

namespace Nest.Core.Tests
{
    public class GameTests
    {
        private static string Describe(Result r) =>
            r.ResultData is ValueChangeResultData v ? $"{v.ComponentId} {v.ValueName}={v.Value}" : $"{r.ResultType}";

        [Fact]
        public void ObjectLivesThroughItsContext()
        {
            var context = new Context();
            var owner = new TestActor(context, new Hero(context));
            var unit = new Unit(context, owner);
            unit.UpdateValue("HP", 5);
            unit.UpdateValue("hp", 4);
            unit.UpdateValue("hp", 4);
            unit.Shield.Modify(1, ChangeType.Add);
            context.Tick();
            unit.Destroy();

            var results = context.ResultsHandler.GetAndClearRecentResults();
            var id = unit.Id;
            Assert.Equal(new[]
            {
                "0", $"{id} ownerid=0", $"{id} ownerid={owner.Id}", $"{id} hp=5", $"{id} hp=4", $"{id} shield=3", "2"
            }, results.Select(Describe));
            Assert.Equal(id, ((NestObjectData) results[0].ResultData).Id);
            Assert.Equal(id, ((NestObjectDestroyedData) results.Last().ResultData).NestObjectId);
            Assert.Equal(owner.Id, unit.ValueOf<int>("OwnerId"));
            Assert.Equal(new[] {"create", "context", "tick", "destroy"}, unit.Calls);
            Assert.Empty(context.NestObjects);
        }
    }
}
