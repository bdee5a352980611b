/*
 * Holds the state of one game session: the registered objects, the player actors, the running
 * coroutines and the receivers that results go to. Objects enter through RegisterNestObject, which
 * queues a creation result. Trigger queues an event result and then runs the event handlers, and
 * Tick advances the objects and then the coroutines. Queued results wait in the ResultsHandler
 * until UpdateResultReceivers drains them, so a caller drives Tick and UpdateResultReceivers in
 * turn.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Nest.Core.Domain.Messages;
using Nest.Core.Util;

namespace Nest.Core.Domain {
    [Serializable]
    public class Context {
        public readonly int Id;

        public readonly List<NestObject> NestObjects;
        public readonly List<PlayerActor> Players;
        public readonly EventHandler EventHandler;
        public readonly ResultsHandler ResultsHandler;

        public readonly List<Coroutine> Coroutines;

        public APIHandler ApiHandler;

        /// <summary>
        /// Builds a new list on each read, so adding to or removing from it leaves Players
        /// unchanged.
        /// </summary>
        public List<PlayerActor> AlivePlayers => Players.Where(p => p.Player.IsAlive).ToList();

        public List<IResultReceiver> ResultReceivers = new List<IResultReceiver>();

        public Context() {
            Id = RNG.NextId;
            EventHandler = new EventHandler();
            ResultsHandler = new ResultsHandler();
            NestObjects = new List<NestObject>();
            Coroutines = new List<Coroutine>();
            Players = new List<PlayerActor>();
        }

        public void AddPlayerActor(PlayerActor actor) {
            // Keeps a repeated add from putting the same actor into Players or ResultReceivers a
            // second time.
            if (Players.Contains(actor)) return;
            Players.Add(actor);
            ResultReceivers.Add(actor);
        }

        public void SetPlayerActors(List<PlayerActor> actors) {
            actors.ForEach(AddPlayerActor);
        }

        public void Trigger(Type type, NestObject triggerSource = null, params object[] parameters) {
            // A source with no context yet is bound to this one before its result is built; a
            // source that already has a context keeps it.
            if (triggerSource != null && triggerSource.Context == null) {
                triggerSource.Context = this;
            }
            
            // The event result is queued before the handlers run, so any results produced during
            // the handlers come after it in the queue.
            ResultsHandler.Trigger(type.Name, triggerSource, parameters);
            EventHandler.Trigger(type, this, parameters);
        }
        
        public void Trigger<T>(NestObject triggerSource = null, params object[] parameters) {
            Trigger(typeof(T), triggerSource, parameters);
        }

        public void DestroyNestObject(NestObject e) {
            // The destroy result is queued even when the object was never registered here.
            ResultsHandler.DestroyObject(e);
            NestObjects.Remove(e);
            e.Remove();
        }

        public Coroutine StartCoroutine(IEnumerator<IFlowResponse> coroutine) {
            // The coroutine is not stepped here; its first step happens on the next Tick.
            Coroutine c = new Coroutine(coroutine) {Context = this};
            Coroutines.Add(c);
            return c;
        }
        
        public void StopCoroutine(Coroutine coroutine) {
            // Only drops the coroutine from the list; Coroutine.Stop also marks it done. Tick
            // walks a copy, so a coroutine may call this during its own step.
            if (Coroutines.Contains(coroutine)) Coroutines.Remove(coroutine);
        }
        
        /// <summary>
        /// Builds an object tied to this context; this method itself adds nothing to NestObjects.
        /// </summary>
        public NestObject SupplyObject(string name = "", PlayerActor owner = null) {
            return new NestObject(this, name, owner);
        }

        public void RegisterNestObject(NestObject nestObject) {
            // Duplicates are detected by Id, not by reference; a second object with a known Id is
            // ignored and queues no creation result.
            if (NestObjects.Any(e => e.Id == nestObject.Id)) return;
            NestObjects.Add(nestObject);
            nestObject.Context = this;
            ResultsHandler.CreateObject(nestObject);
            nestObject.Create();
        }

        /// <summary>
        /// Ticks the objects, then each coroutine over a copy, since a coroutine may stop itself,
        /// and drops the coroutines that are done.
        /// </summary>
        public void Tick() {
            NestObjects.ForEach(e => e.Tick());
            foreach (Coroutine coroutine in Coroutines.ToList()) {
                if (!coroutine.IsDone) coroutine.Tick();
            }
            Coroutines.RemoveAll(c => c.IsDone);
        }

        public void UpdateResultReceivers() {
            // The same list instance goes to every receiver, and receivers are still called when
            // it is empty.
            List<Result> results = ResultsHandler.GetAndClearRecentResults();
            
            ResultReceivers.ForEach(r => r.ReceiveResults(results));
        }

        public void BroadcastPlayers() {
            // The implicit conversion on Player builds a PlayerData, so the cast to PlayerData
            // succeeds for each player.
            List<PlayerData> playerData = Players.Select(p => (MessageData) p.Player as PlayerData).ToList();
            ResultReceivers.ForEach(r => {
                // Each receiver gets its own Result, carrying its own Id as OwnPlayerId, but all
                // of them share one player list; these results bypass the queue and are delivered
                // at once.
                Result result = new Result((int) ResultType.Players) {
                    ResultData = new PlayersData {
                        OwnPlayerId = r.Id,
                        Players = playerData,
                    }
                };

                r.ReceiveResults(new List<Result> {result});
            });

            // Subscribes to each player's value-wrapper fields, so later changes to those values
            // queue results.
            Players.ForEach(p => ResultsHandler.RegisterPlayer(p.Player));
        }
        
    }
}
