/*
 * Pins the results a Context queues as objects change, events fire and players act, read through
 * ResultsHandler or the result receivers. Describe turns a value change into its component id and
 * name=value and any other result into its ResultType number, so whole sequences compare as
 * strings. Further tests cover trigger parameter filtering, player broadcast and surrender,
 * ContainerOf capacity and filters, and how Trigger wraps task failures.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Nest.Core.Components;
using Nest.Core.Domain;
using Nest.Core.Domain.Messages;
using Nest.Core.Logging;
using Xunit;
using ChangeType = Nest.Core.Domain.Data.ValueModifier.AttributeChangeType;

namespace Nest.Core.Tests
{
    public delegate void Hit(int damage, string by);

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
            // HP and hp are one attribute; the repeated 4 equals the current value, so it queues
            // no second result.
            unit.UpdateValue("HP", 5);
            unit.UpdateValue("hp", 4);
            unit.UpdateValue("hp", 4);
            unit.Shield.Modify(1, ChangeType.Add);
            context.Tick();
            unit.Destroy();

            var results = context.ResultsHandler.GetAndClearRecentResults();
            var id = unit.Id;
            // Expected order: the unit's NestObjectData, ownerid 0 then the owner's id, the two
            // distinct hp values, shield 2+1=3, and the destroy result; the tick queues nothing
            // here.
            Assert.Equal(new[]
            {
                "0", $"{id} ownerid=0", $"{id} ownerid={owner.Id}", $"{id} hp=5", $"{id} hp=4", $"{id} shield=3", "2"
            }, results.Select(Describe));
            Assert.Equal(id, ((NestObjectData) results[0].ResultData).Id);
            Assert.Equal(id, ((NestObjectDestroyedData) results.Last().ResultData).NestObjectId);
            Assert.Equal(owner.Id, unit.ValueOf<int>("OwnerId"));
            // Hooks run create, context, tick, destroy, and a destroyed object leaves
            // context.NestObjects.
            Assert.Equal(new[] {"create", "context", "tick", "destroy"}, unit.Calls);
            Assert.Empty(context.NestObjects);
        }

        [Fact]
        public void EventsReachListenersAndQueueTriggerResults()
        {
            var context = new Context();
            var heard = new List<string>();
            Hit listener = (damage, by) => heard.Add($"{by} {damage}");
            context.EventHandler.Subscribe(listener);
            var unit = new Unit();
            // Fired on a unit with no context, the event is held back: nothing hears it yet, but
            // heard later starts with "orc 3", so it is delivered once the context is assigned.
            unit.Trigger<Hit>(3, "orc");
            Assert.Empty(heard);

            unit.Context = context;
            // A null source gives a TriggerSourceEntityId of 0.
            context.Trigger<Hit>(null, 2, "elf");
            // Too few arguments for Hit are logged at level 2 instead of thrown, and a trigger
            // result is still queued.
            var log = LoggingTests.CaptureLog(() => context.Trigger<Hit>(null, "too few"));
            context.EventHandler.Unsubscribe(listener);
            // After Unsubscribe nobody hears imp, yet its trigger result is queued, giving four
            // trigger results in all.
            unit.Trigger(typeof(Hit), 1, "imp");

            Assert.Equal(new[] {"orc 3", "elf 2"}, heard);
            Assert.Contains(log, l => l.StartsWith("2 Could not call event"));
            var triggers = context.ResultsHandler.GetAndClearRecentResults()
                .Where(r => r.ResultType == (int) ResultType.Event).Select(r => (TriggerData) r.ResultData).ToList();
            Assert.Equal(new[] {unit.Id, 0, 0, unit.Id}, triggers.Select(t => t.TriggerSourceEntityId));
            Assert.Equal("Hit", triggers[0].TriggerType);
        }

        [Fact]
        public void TriggerParametersAreFilteredAndSerialized()
        {
            var context = new Context();
            var unit = new Unit(context);
            // The null and the plain object are dropped; the int and string pass through; the list
            // becomes an object array with its null dropped and the unit turned into
            // NestObjectData.
            context.Trigger<Hit>(unit, 5, null, "orc", new object(), new List<object> {1, null, unit});

            var parameters = ((TriggerData) context.ResultsHandler.GetAndClearRecentResults().Last().ResultData).Parameters;
            Assert.Equal(3, parameters.Length);
            Assert.Equal(5, parameters[0]);
            Assert.Equal("orc", parameters[1]);
            var list = (object[]) parameters[2];
            Assert.Equal(1, list[0]);
            Assert.Equal(unit.Id, ((NestObjectData) list[1]).Id);
        }

        [Fact]
        public void ReceiversGetTheQueuedResultsAndThePlayers()
        {
            var context = new Context();
            var ann = new TestActor(context, new Hero(context));
            var bob = new TestActor(context, new Hero(context));
            context.ResultReceivers.Add(new ResultsLogger());
            var unit = new Unit(context, ann);

            // UpdateResultReceivers gives the same queued results to every actor and to the
            // ResultsLogger, then empties the queue.
            var log = LoggingTests.CaptureLog(context.UpdateResultReceivers);
            Assert.Equal(new[] {"0", $"{unit.Id} ownerid=0", $"{unit.Id} ownerid={ann.Id}"}, ann.Received.Select(Describe));
            Assert.Equal(ann.Received, bob.Received);
            // ResultsLogger writes at level 1, each line opening with the result type.
            Assert.StartsWith($"1 0 | NestObject #{unit.Id} (unit)", log[0]);
            Assert.Empty(context.ResultsHandler.GetAndClearRecentResults());

            ann.Received.Clear();
            bob.Received.Clear();
            // Each actor gets its own PlayersData naming it as OwnPlayerId, with the list holding
            // ann then bob.
            context.BroadcastPlayers();
            var players = (PlayersData) bob.Received.Single().ResultData;
            Assert.Equal(bob.Id, players.OwnPlayerId);
            Assert.Equal(ann.Id, ((PlayersData) ann.Received.Single().ResultData).OwnPlayerId);
            Assert.Equal(new[] {ann.Id, bob.Id}, players.Players.Select(p => p.PlayerId));

            ((Hero) bob.Player).Health.Modify(4, ChangeType.Subtract);
            // A player's ModVar change is queued as a value change on the player's id, lower-cased
            // name, modified value 10-4=6.
            context.UpdateResultReceivers();
            Assert.Equal($"{bob.Id} health=6", Describe(ann.Received.Last()));
        }

        [Fact]
        public void SurrenderedPlayersAreNoLongerAlive()
        {
            var context = new Context();
            var ann = new TestActor(context, new Hero(context));
            var bob = new TestActor(context, new Hero(context));
            var sword = new Unit(context, ann);
            // An ownerless unit and one of bob's, so OwnedObjects has to filter by owner.
            new Unit(context);
            new Unit(context, bob);

            Assert.Same(sword, Assert.Single(ann.Player.OwnedObjects));
            Assert.Equal(2, context.AlivePlayers.Count);
            bob.Player.Surrender();
            Assert.False(bob.Player.IsAlive);
            Assert.Same(ann, Assert.Single(context.AlivePlayers));
        }

        [Fact]
        public void ContainerPlacesWithinItsCapacityAndFilters()
        {
            var context = new Context();
            // Capacity 2 and one filter that accepts only positive items; a rejected item makes
            // CanPlace false and Place throw, as does a third item when full.
            var bag = new ContainerOf<int>(2, new List<Func<Context, int, bool>> {(c, i) => i > 0});
            bag.Place(context, 1);
            Assert.False(bag.CanPlace(context, -1));
            Assert.Throws<InvalidOperationException>(() => bag.Place(context, -1));
            bag.Place(context, 2);
            Assert.Throws<InvalidOperationException>(() => bag.Place(context, 3));
            bag.Remove(1);
            Assert.Equal(1, bag.Count);
            bag.Clear();
            Assert.Equal(0, bag.Count);

            // Without arguments the container takes at least five items and accepts non-positive
            // ones.
            var pile = new ContainerOf<int>();
            for (var i = 0; i < 5; i++) pile.Place(context, -i);
            Assert.Equal(5, pile.Count);
        }

        [Fact]
        public void TriggerInvokesItsTaskOnlyWithAContext()
        {
            var trigger = new Trigger {Task = new Func<int, int>(x => x * 2)};
            // A Trigger without a context refuses to run its task.
            Assert.Throws<InvalidOperationException>(() => trigger.Invoke(2));

            trigger.Context = new Context();
            Assert.Equal(4, trigger.Invoke(2));
            // Task failures come back as a plain Exception starting "Task failed to execute"; a
            // thrown exception is kept as InnerException with its message in brackets.
            Assert.StartsWith("Task failed to execute", Assert.Throws<Exception>(() => trigger.Invoke("two")).Message);
            trigger.Task = new Action(() => throw new InvalidOperationException("no target"));
            var failure = Assert.Throws<Exception>(() => trigger.Invoke());
            Assert.IsType<InvalidOperationException>(failure.InnerException);
            Assert.StartsWith("Task failed to execute [no target,", failure.Message);
        }
    }
}
