/*
 * Supplies the shared subclasses: a player with a Health ModVar, an actor that records requests,
 * enables and disables and can answer at once, a strike with a ModVar damage and a built-in delay,
 * and a unit that logs its lifecycle hooks. Tests read these recordings to pin when Context and
 * PlayerActor call into game code.
 */
using System.Collections.Generic;
using Nest.Core.Domain;
using Nest.Core.Domain.Data;
using Nest.Core.Flows;

namespace Nest.Core.Tests
{
    // The caller's part: the small subclasses that a game built on Nest.Core writes.

    internal class Hero : Player
    {
        public readonly ModVar<int> Health = new ModVar<int>(10, "Health");

        public Hero(Context context, string name = "hero") : base(context, name) { }
    }

    internal class TestActor : PlayerActor
    {
        public readonly List<Result> Received = new List<Result>();
        public readonly List<string> Calls = new List<string>();
        /// <summary>
        /// When set, a request is answered at once with the first action and its preferred target;
        /// otherwise it stays open until a test calls Callback.
        /// </summary>
        public bool AnswerAtOnce;

        public TestActor(Context context, Player player) : base(context, player) { }

        public override void ReceiveResults(List<Result> results) => Received.AddRange(results);

        public override void OnRequestAction(List<PlayerAction> actions)
        {
            Calls.Add("request " + actions.Count);
            if (AnswerAtOnce) Callback(actions[0].Id, new object[] {actions[0].PreferableTarget});
        }

        public override void OnEnableAction(PlayerAction action) => Calls.Add("enable " + action.Id);

        public override void OnDisableAction(PlayerAction action) => Calls.Add("disable " + action.Id);
    }

    /// <summary>
    /// Prefers the target with the most hp, and takes its Damage off the target's hp.
    /// </summary>
    internal class Strike : PlayerAction
    {
        public readonly ModVar<int> Damage = new ModVar<int>(3, "Damage");
        private readonly bool requiresTarget;

        public Strike(Player player, List<NestObject> targets = null, bool requiresTarget = true)
            : base("Strike", player, targets)
        {
            this.requiresTarget = requiresTarget;
        }

        public override bool RequiresTarget => requiresTarget;

        /// <summary>
        /// Without a target parameter the weight is 1, which is what MaxWeight reports for an
        /// action that needs no target.
        /// </summary>
        public override double Weight(params object[] parameters) =>
            parameters.Length > 0 ? ((NestObject) parameters[0]).ValueOf<int>("hp") : 1;

        public override IEnumerator<IFlowResponse> Use(params object[] parameters)
        {
            // The two-tick wait and the extra null yield delay the damage, so a chosen strike
            // leaves hp unchanged for four ticks and cuts it on the fifth.
            yield return new WaitForTicks(2);
            yield return null;
            ((NestObject) parameters[0]).ModifyValue("hp", Damage.Value, ValueModifier.AttributeChangeType.Subtract);
        }
    }

    internal class Unit : NestObject
    {
        public readonly ModVar<int> Shield = new ModVar<int>(2, "Shield");
        public readonly List<string> Calls = new List<string>();

        public Unit(Context context = null, PlayerActor owner = null, int hp = 0) : base(context, "unit", owner)
        {
            // An hp of zero or less writes nothing, so such units have no hp attribute until a
            // test sets one.
            if (hp > 0) UpdateValue("hp", hp);
        }

        protected override void OnReceiveContext() => Calls.Add("context");
        protected override void OnCreate() => Calls.Add("create");
        protected override void OnTick() => Calls.Add("tick");
        protected override void OnDestroy() => Calls.Add("destroy");
    }
}
