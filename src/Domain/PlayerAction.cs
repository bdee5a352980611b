/*
 * Base for something a player can do. Subclasses say whether the action needs a target, how to
 * score a choice (Weight) and what Use runs as a coroutine. MaxWeight scores the whole action for
 * comparison with other actions: targeted actions use their best target, untargeted ones use
 * Weight() with no arguments. The implicit conversion gives the PlayerActionData sent to a
 * controlling side.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Nest.Core.Domain.Data;
using Nest.Core.Domain.Messages;
using Attribute = Nest.Core.Domain.Data.Attribute;

namespace Nest.Core.Domain {
    public abstract class PlayerAction {
        public Player Player;
        public readonly int Id;
        public readonly string Type;

        public abstract bool RequiresTarget { get; }

        public abstract double Weight(params object[] parameters);
        public abstract IEnumerator<IFlowResponse> Use(params object[] parameters);
        
        public readonly List<NestObject> AvailableTargets = new List<NestObject>();

        public double MaxWeight {
            get {
                if (RequiresTarget) {
                    // With no targets, a targeted action scores negative infinity, which ranks
                    // below any finite weight.
                    return !AvailableTargets.Any() ? double.NegativeInfinity : Weight(PreferableTarget);
                }
                return Weight();
            }
        }

        /// <summary>
        /// Once computed, the chosen target is kept and returned on later reads, even if
        /// AvailableTargets or the weights change.
        /// </summary>
        private NestObject preferableTarget = null;
        public NestObject PreferableTarget {
            get {
                if (!RequiresTarget || !AvailableTargets.Any()) return null;
                if (preferableTarget != null) return preferableTarget;
                preferableTarget = AvailableTargets[0];
                double prefWeight = Weight(preferableTarget);
                for (int i = 1; i < AvailableTargets.Count; i++) {
                    var target = AvailableTargets[i];
                    var weight = Weight(target);
                    // Ties keep the earlier target: weights 3, 5, 5 choose the target at index 1.
                    if (weight <= prefWeight) continue;
                    prefWeight = weight;
                    preferableTarget = target;
                }

                return preferableTarget;
            }
        }
        
        
        protected PlayerAction(string type, Player player, List<NestObject> availableTargets = null) {
            Player = player;
            Id = Util.RNG.NextId;
            Type = type;
            // Copies the given targets into this action's own list, so later changes to the
            // caller's list do not reach it.
            if (availableTargets != null) AvailableTargets.AddRange(availableTargets);
            
        }
        
        public static implicit operator PlayerActionData(PlayerAction action) {
            return new PlayerActionData {
                AbilityId = action.Id,
                ActionType = action.Type,
                AvailableTargetsIds = action.AvailableTargets?.Select(e => e.Id).ToArray(),
                RequiresTarget = action.RequiresTarget,
                Attributes = Attribute.ConstructAttributes(action)
            };
        }
        
    }
}
