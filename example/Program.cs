using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Nest.Core.Domain;
using Nest.Core.Domain.Data;
using Nest.Core.Flows;
using Nest.Core.Logging;

namespace Nest.Core.Example
{
    /// <summary>
    /// A duel between two players on Nest.Core. Each player owns a knight and an archer; each turn
    /// the player strikes an enemy with one of them. A fallen guard costs its owner 5 health, and a
    /// player at 0 health surrenders.
    /// </summary>
    public static class Program
    {
        public delegate void Struck(string attacker, string target, int damage);

        public static void Main()
        {
            Logger.OnLog += (log, level) => Console.WriteLine(log);
            var fileLogger = new FileLogger("logs/duel");

            var context = new Context();
            context.ResultReceivers.Add(new ResultsLogger());
            context.EventHandler.Subscribe<Struck>((attacker, target, damage) =>
                Console.WriteLine($">>> {attacker} strikes {target} for {damage}"));

            foreach (var name in new[] {"Ann", "Bob"})
            {
                var actor = new GreedyActor(context, new Duelist(context, name));
                AddGuard(context, actor, name + "'s knight", 6, 3);
                AddGuard(context, actor, name + "'s archer", 4, 2);
            }
            context.BroadcastPlayers();

            var game = context.StartCoroutine(Duel(context));
            while (!game.IsDone)
            {
                context.Tick();
                context.UpdateResultReceivers();
            }

            Logger.Log($"{context.AlivePlayers.Single().Player.Name} wins.");
            fileLogger.OnStopLogging();
            Console.WriteLine($"The log is in {Path.GetFullPath(fileLogger.Filename)}");
        }

        private static void AddGuard(Context context, PlayerActor owner, string name, int hp, int damage)
        {
            var guard = context.SupplyObject(name, owner);
            guard.UpdateValue("hp", hp);
            guard.UpdateValue("damage", damage);
        }

        /// <summary>
        /// The players take turns until one has surrendered; each turn waits for the player's
        /// choice, then for one tick.
        /// </summary>
        private static IEnumerator<IFlowResponse> Duel(Context context)
        {
            for (var turn = 0; context.AlivePlayers.Count > 1; turn++)
            {
                var actor = context.Players[turn % 2];
                var enemy = (Duelist) context.Players[(turn + 1) % 2].Player;
                var strikes = actor.Player.OwnedObjects
                    .Select(guard => (PlayerAction) new Strike(actor.Player, guard, enemy.OwnedObjects))
                    .ToList();
                yield return new WaitForPlayerResponse(strikes, actor);
                if (enemy.Health.Value <= 0) enemy.Surrender();
                yield return new WaitForTicks(1);
            }
        }
    }

    public class Duelist : Player
    {
        public readonly ModVar<int> Health = new ModVar<int>(10, "Health");

        public Duelist(Context context, string name) : base(context, name) { }
    }

    /// <summary>
    /// Always takes the action with the highest weight, on its preferable target.
    /// </summary>
    public class GreedyActor : PlayerActor
    {
        public GreedyActor(Context context, Player player) : base(context, player) { }

        // A networked game would send the results to this player's client; the ResultsLogger
        // prints them here.
        public override void ReceiveResults(List<Result> results) { }

        public override void OnRequestAction(List<PlayerAction> actions)
        {
            var best = actions.OrderByDescending(a => a.MaxWeight).First();
            Callback(best.Id, new object[] {best.PreferableTarget});
        }
    }

    /// <summary>
    /// One guard strikes an enemy guard. The strongest hit on the weakest target weighs most.
    /// </summary>
    public class Strike : PlayerAction
    {
        private readonly NestObject attacker;

        public Strike(Player player, NestObject attacker, List<NestObject> targets) : base("Strike", player, targets)
        {
            this.attacker = attacker;
        }

        public override bool RequiresTarget => true;

        public override double Weight(params object[] parameters) =>
            attacker.ValueOf<int>("damage") * 10 - ((NestObject) parameters[0]).ValueOf<int>("hp");

        public override IEnumerator<IFlowResponse> Use(params object[] parameters)
        {
            var target = (NestObject) parameters[0];
            var damage = attacker.ValueOf<int>("damage");
            target.ModifyValue("hp", damage, ValueModifier.AttributeChangeType.Subtract, attacker.Id);
            attacker.Trigger<Program.Struck>(attacker.Name, target.Name, damage);
            if (target.ValueOf<int>("hp") <= 0)
            {
                target.Destroy();
                ((Duelist) target.Owner.Player).Health.Modify(5, ValueModifier.AttributeChangeType.Subtract);
            }
            yield break;
        }
    }
}
