/*
 * Base for a game participant: a data bucket with its own random Id, the context it plays in, the
 * actor that controls it, and a surrender flag that decides IsAlive unless a subclass overrides
 * it. Its implicit conversion to MessageData produces the PlayerData that Context.BroadcastPlayers
 * sends out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Nest.Core.Domain.Data;
using Nest.Core.Domain.Messages;
using Attribute = Nest.Core.Domain.Data.Attribute;

namespace Nest.Core.Domain {
    public abstract class Player : DataBucket {
        public readonly Context Context;

        /// <summary>
        /// Rebuilt on each read by scanning every object in the context; objects without an owner
        /// are left out.
        /// </summary>
        public List<NestObject> OwnedObjects => Context.NestObjects.Where(o => o.Owner?.Player.Id == Id).ToList();

        public PlayerActor Actor { get; internal set; }

        public virtual bool IsAlive => !HasSurrendered;
        
        public bool HasSurrendered { get; protected set; }

        protected Player(Context context, string name = "") : base(-1, name) {
            // The base constructor receives -1, which is then replaced by a fresh random Id.
            Id = Util.RNG.NextId;
            Context = context;
        }

        public void Surrender() {
            HasSurrendered = true;
        }
        
        public static implicit operator MessageData(Player player) {
            return new PlayerData {
                PlayerId = player.Id,
                PlayerName = player.Name,
                Attributes = Attribute.ConstructAttributes(player).Union(player.Attributes.Values).ToList()
            };
        }
    }
}
