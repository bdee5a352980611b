/*
 * Drives Context.Tick by hand to pin how coroutines advance: how long each wait object holds a
 * flow, how a nested Coroutine is awaited, and how Stop ends one. Other tests cover PlayerActor's
 * action registry and callback handling, and WaitForPlayerResponse running the chosen action. The
 * last test covers how a PlayerAction picks its preferred target and converts to PlayerActionData.
 * Steps are recorded in local lists and checked after counted ticks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Nest.Core.Domain;
using Nest.Core.Domain.Messages;
using Nest.Core.Flows;
using Xunit;

namespace Nest.Core.Tests
{
    public class FlowTests
    {
        [Fact]
        public void ContextTickRunsTheGameFlowThroughEachWait()
        {
            var context = new Context();
            var steps = new List<string>();
            var ready = false;
            // Timer count taken first, so the end can check that WaitForSeconds left no timer
            // running.
            var timers = System.Threading.Timer.ActiveCount;

            IEnumerator<IFlowResponse> Inner()
            {
                yield return new WaitUntil(() => ready);
                steps.Add("ready");
            }

            IEnumerator<IFlowResponse> Flow()
            {
                steps.Add("start");
                yield return new WaitForTicks(2);
                steps.Add("waited");
                yield return new Coroutine(Inner());
                yield return new WaitForSeconds(TimeSpan.FromMilliseconds(1));
                steps.Add("done");
            }

            // Started through a Unit; the closing check on context.Coroutines shows the context
            // ticks and removes it.
            var flow = new Unit(context).StartCoroutine(Flow());
            // The first tick runs the body up to its first yield, so only "start" is recorded.
            context.Tick();
            Assert.Equal(new[] {"start"}, steps);
            context.Tick();
            // WaitForTicks(2) holds for two more ticks; after the third tick the flow has recorded
            // "waited" and entered the inner coroutine.
            context.Tick();
            Assert.Equal(new[] {"start", "waited"}, steps);
            context.Tick();
            // While ready is false, the nested WaitUntil keeps both flows parked however many
            // ticks pass.
            context.Tick();
            Assert.Equal(2, steps.Count);

            ready = true;
            // One tick after ready turns true, the inner coroutine finishes and the outer flow
            // moves on to WaitForSeconds.
            context.Tick();
            Assert.Equal(new[] {"start", "waited", "ready"}, steps);
            // Sleeping well past the 1 ms wait lets the next tick see it elapsed; the flow then
            // ends and leaves Coroutines.
            System.Threading.Thread.Sleep(50);
            context.Tick();
            Assert.True(flow.IsDone);
            Assert.Equal("done", steps[3]);
            Assert.Empty(context.Coroutines);
            Assert.Equal(timers, System.Threading.Timer.ActiveCount);
        }

        [Fact]
        public void StoppedCoroutineNoLongerMoves()
        {
            var context = new Context();
            var count = 0;
            Coroutine self = null;

            IEnumerator<IFlowResponse> Flow()
            {
                while (true)
                {
                    // Stopping itself on the second pass means the remaining ticks never advance
                    // it, so count stays 2.
                    if (++count == 2) self.Stop();
                    yield return null;
                }
            }

            self = context.StartCoroutine(Flow());
            for (var i = 0; i < 4; i++) context.Tick();

            Assert.Equal(2, count);
            Assert.True(self.IsDone);
            Assert.Empty(context.Coroutines);
        }

        [Fact]
        public void ActorRegistersActionsAndAnswersRequestsOnce()
        {
            var context = new Context();
            var actor = new TestActor(context, new Hero(context));
            var kept = new Strike(actor.Player, requiresTarget: false);
            var dropped = new Strike(actor.Player, requiresTarget: false);
            actor.RegisterActions(new List<PlayerAction> {kept, dropped});
            actor.RegisterAction(kept);
            actor.DeregisterAction(dropped.Id);
            // Registering kept a second time adds no enable call, so Calls holds exactly three
            // entries.
            Assert.Equal(new[] {$"enable {kept.Id}", $"enable {dropped.Id}", $"disable {dropped.Id}"}, actor.Calls);

            var chosen = new List<string>();
            actor.SetPermanentCallback((action, p) => chosen.Add($"permanent {action.Id}"));
            var offered = new Strike(actor.Player, requiresTarget: false);
            // A one-shot handler for this request; the permanent callback set above catches
            // choices of registered actions outside it.
            actor.RequestAction(new List<PlayerAction> {offered}, (action, p) => chosen.Add($"once {action.Id}"));
            // An unknown id adds nothing, a repeated answer to the already answered request adds
            // nothing, and kept goes to the permanent callback.
            actor.Callback(-1, null);
            actor.Callback(offered.Id, null);
            actor.Callback(offered.Id, null);
            actor.Callback(kept.Id, null);
            Assert.Equal(new[] {$"once {offered.Id}", $"permanent {kept.Id}"}, chosen);
            // After the three registry entries, OnRequestAction logged the number of actions
            // offered.
            Assert.Equal("request 1", actor.Calls[3]);

            var next = new Strike(actor.Player, requiresTarget: false);
            // A handler that opens a new request while answering the previous one; the follow-up
            // choice is expected to reach the new request's handler.
            actor.RequestAction(new List<PlayerAction> {offered}, (action, p) =>
                actor.RequestAction(new List<PlayerAction> {next}, (a, q) => chosen.Add($"next {a.Id}")));
            actor.Callback(offered.Id, null);
            actor.Callback(next.Id, null);
            Assert.Equal($"next {next.Id}", chosen.Last());

            // Actions only offered in answered requests are not in CurrentAvailableActions, so
            // removing kept empties it.
            actor.DeregisterActions(new List<PlayerAction> {kept});
            Assert.Empty(actor.CurrentAvailableActions);
        }

        [Fact]
        public void WaitForPlayerResponseRunsTheChosenAction()
        {
            var context = new Context();
            var actor = new TestActor(context, new Hero(context)) {AnswerAtOnce = true};
            var target = new Unit(context, hp: 10);

            IEnumerator<IFlowResponse> Turn()
            {
                var strike = new Strike(actor.Player, new List<NestObject> {target});
                yield return new WaitForPlayerResponse(new List<PlayerAction> {strike}, actor);
            }

            var turn = context.StartCoroutine(Turn());
            // AnswerAtOnce picks the strike at once, but Strike.Use waits two ticks and a null
            // yield, so hp falls from 10 to 7 (Damage 3) only on the fifth tick.
            for (var i = 0; i < 4; i++) context.Tick();
            Assert.Equal(10, target.ValueOf<int>("hp"));
            context.Tick();

            Assert.Equal(7, target.ValueOf<int>("hp"));
            Assert.True(turn.IsDone);
        }

        [Fact]
        public void ActionPrefersTheHeaviestTargetAndBecomesData()
        {
            var context = new Context();
            var hero = new Hero(context);
            var weak = new Unit(context, hp: 3);
            var strong = new Unit(context, hp: 5);
            var tie = new Unit(context, hp: 5);
            var strike = new Strike(hero, new List<NestObject> {weak, strong, tie});

            // strong and tie both weigh 5; the earlier of them in the target list wins.
            Assert.Same(strong, strike.PreferableTarget);
            Assert.Equal(5, strike.MaxWeight);
            // With no targets, a target-requiring action has no preferred target and MaxWeight is
            // negative infinity; without that requirement Weight is called with no parameters and
            // gives 1.
            Assert.Null(new Strike(hero).PreferableTarget);
            Assert.Equal(double.NegativeInfinity, new Strike(hero).MaxWeight);
            Assert.Equal(1, new Strike(hero, requiresTarget: false).MaxWeight);

            // The conversion to PlayerActionData keeps target ids in list order and exposes the
            // Damage ModVar as "damage".
            PlayerActionData data = strike;
            Assert.Equal(new[] {weak.Id, strong.Id, tie.Id}, data.AvailableTargetsIds);
            Assert.Equal(3, data.GetValue<int>("damage"));
            Assert.StartsWith($"Action #{strike.Id} (Strike). Available targets: 3\n\t| Entity #{weak.Id}\n", data.ToString());
        }
    }
}
