/*
 * Links a player to whatever controls it, with subclasses supplying how results and action
 * requests are delivered. It registers itself with the context as a result receiver, holds
 * permanent registered actions plus temporary ones from a request, and routes a chosen action id
 * back to a callback. RequestAction adds temporary actions and sets a one-shot callback. Callback
 * prefers that one-shot callback over the permanent one, clears it, and then drops the answered
 * temporary actions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Nest.Core.Domain.Data;
using Nest.Core.Domain.Messages;

namespace Nest.Core.Domain {
    public abstract class PlayerActor: IResultReceiver {
        
        /// <summary>
        /// Both callbacks take an action id and resolve the action from CurrentAvailableActions
        /// only at call time.
        /// </summary>
        protected Action<int, object[]> PermanentCallback;
        protected Action<int, object[]> RecentCallback;

        public readonly Player Player;
        public readonly Context Context;

        public abstract void ReceiveResults(List<Result> results);
        public abstract void OnRequestAction(List<PlayerAction> actions);

        /// <summary>
        /// Union removes duplicates; a new list is built on each read.
        /// </summary>
        public List<PlayerAction> CurrentAvailableActions => RegisteredActions.Union(TemporaryActions).ToList();

        public int Id => Player.Id;
        
        protected readonly List<PlayerAction> RegisteredActions = new List<PlayerAction>();
        protected readonly List<PlayerAction> TemporaryActions = new List<PlayerAction>();
        
        protected PlayerActor(Context context, Player player) {
            Player = player;
            Player.Actor = this;
            Context = context;
            // Links player and actor in both directions and joins the context, so constructing an
            // actor is enough to start receiving results.
            Context.AddPlayerActor(this);
        }

        public void RequestAction(List<PlayerAction> actions, Action<PlayerAction, object[]> callback) {
            // Temporary actions accumulate if a second request comes before an answer; all of them
            // are cleared by the next accepted Callback.
            TemporaryActions.AddRange(actions);
            // Replaces any earlier one-shot callback, so only the latest request's callback runs.
            RecentCallback = (i, p) => callback.Invoke(CurrentAvailableActions.First(a => a.Id == i), p);
            OnRequestAction(actions);
        }

        public virtual void OnEnableAction(PlayerAction action) {
            
        }
        
        public virtual void OnDisableAction(PlayerAction action) {
            
        }

        public void SetPermanentCallback(Action<PlayerAction, object[]> callback) {
            // Callback checks the id first, so First finds a match when invoked from there.
            PermanentCallback = (i, p) => callback.Invoke(CurrentAvailableActions.First(a => a.Id == i), p);
        }
        
        public void Callback(int actionId, object[] parameters) {

            // An unknown id is ignored and leaves both callbacks and the temporary actions as they
            // were.
            if (RegisteredActions.Union(TemporaryActions).All(a => a.Id != actionId)) return;
            var callback = PermanentCallback;
            if (RecentCallback != null) callback = RecentCallback;
            
            // Cleared before the invoke, so a new request made inside the callback keeps its own
            // one-shot callback.
            RecentCallback = null;
            var answered = TemporaryActions.ToList();
            
            callback?.Invoke(actionId, parameters);
            
            // The answered temporary actions are removed after the callback, so the callback can
            // still resolve the chosen action, and the actions of a request it makes stay.
            answered.ForEach(a => TemporaryActions.Remove(a));

        }

        public void RegisterActions(List<PlayerAction> actions) {
            actions.ForEach(RegisterAction);
        }
        
        public void DeregisterActions(List<PlayerAction> actions) {
            actions.ForEach(DeregisterAction);
        }
        
        public void RegisterAction(PlayerAction action) {
            // An action whose Id is already registered is ignored, and OnEnableAction is not
            // called again.
            if (RegisteredActions.Any(a => a.Id == action.Id)) return;
            RegisteredActions.Add(action);
            OnEnableAction(action);
        }

        public void DeregisterAction(int action) {
            // ToList takes a copy, because DeregisterAction removes from the list being filtered.
            RegisteredActions.Where(a => a.Id == action).ToList().ForEach(DeregisterAction);
        }
        
        public void DeregisterActions<T>() {
            RegisteredActions.Where(a => a is T).ToList().ForEach(DeregisterAction);
        }

        public void DeregisterAction(PlayerAction action) {
            // OnDisableAction runs even when the action was not registered.
            RegisteredActions.Remove(action);
            OnDisableAction(action);
        }

    }
}
