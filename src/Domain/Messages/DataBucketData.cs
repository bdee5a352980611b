/*
 * Defines the serializable message types that carry game state to result receivers: data buckets,
 * players, player lists, actions, triggers, objects and value changes. Each type adds its own
 * fields to those of MessageData. Most ToString methods write a header line followed by one
 * tab-indented line per attribute or entry. DataBucketData can also fill "{name}" placeholders in
 * its Description value from its own values, and can copy itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Nest.Core.Domain.Data;

namespace Nest.Core.Domain.Messages {
    [Serializable]
    public class DataBucketData : MessageData {
        public string Name;
        public int Id;

        public override string ToString() {
            string result = $"Data Bucket #{Id} ({Name})";
            
            // Attributes must not be null; each attribute's value is printed through its own
            // ToString.
            Attributes.ForEach(a=> result += $"\n\t| {a.Name} : {a.Value}");
            
            return result;
        }

        public string GetFormattedDescription() {
            string desc = this.ValueOf<string>("Description");
            // A null or empty description is returned unchanged.
            if (string.IsNullOrEmpty(desc)) return desc;

            List<string> keys = ConstructKeys(desc);
            // Example: with "Deals {Damage} damage" and Damage = 5, the key "{Damage}" is stripped
            // to "Damage" and replaced, giving "Deals 5 damage". Replace rewrites every
            // occurrence, and a null value removes the placeholder.
            keys.ForEach(k => {
                var key = k.Replace("{", "").Replace("}","");
                desc = desc.Replace(k, this.ValueOf<object>(key)?.ToString());
            });
            
            
            return desc;
        }

        /// <summary>
        /// Gathers each "{key}" in order. A second '{' before the closing brace restarts the key, so
        /// "{a{b}" yields "{b}" and keeps "{a" in place; an unclosed brace adds nothing.
        /// </summary>
        private static List<string> ConstructKeys(string desc) {
            List<string> keys = new List<string>();
            
            for (int i = 0; i < desc.Length; i++) {
                if (desc[i] != '{') continue;
                string key = "";

                // Steps past the '{'; after the break, the outer loop's i++ steps past the '}'.
                i++;
                // If the text ends before a '}', nothing is added and the outer loop ends too.
                while (i < desc.Length) {
                    if (desc[i] == '}') {
                        keys.Add("{" + key+"}");
                        break;
                    }

                    if (desc[i] == '{') {
                        key = "";
                    }
                    else key += desc[i];
                    i++;
                }
            }

            return keys;
        }

        /// <summary>
        /// Copies each value under its name through UpdateValue, and builds a plain DataBucketData
        /// even for a subclass.
        /// </summary>
        public virtual DataBucketData Clone {
            get {
                DataBucketData clone = new DataBucketData {
                    Name = Name,
                    Id = Id,
                };
                foreach (var a in Attributes) {
                    // Each value goes through UpdateValue, so the clone gets its own attribute
                    // entries rather than the original's Attributes list.
                    clone.UpdateValue(a.Name, a.Value.Value);
                }

                return clone;
            }
        }
        
        
    }
    
    [Serializable]
    public class PlayerData : MessageData {
        /// <summary>
        /// Identifies the player the attributes belong to; set from Player.Id by the implicit
        /// conversion on Player.
        /// </summary>
        public int PlayerId;
        public string PlayerName;

        public override string ToString() {
            string result = $"Player #{PlayerId} ({PlayerName})";
            
            Attributes.ForEach(a=> result += $"\n\t| {a.Name} : {a.Value}");
            
            return result;
        }
    }

    [Serializable]
    public class PlayersData : MessageData {
        public List<PlayerData> Players;
        /// <summary>
        /// Holds the receiving actor's Id, so a receiver can find itself in Players.
        /// </summary>
        public int OwnPlayerId;

        public override string ToString() {
            // Players must not be null.
            string result = $"Players connected: {Players.Count}\n";
            var count = 1;
            // Entries are numbered from 1, and each player's own multi-line ToString follows its
            // number.
            Players.ForEach(p => result += $" {count++} | {p}\n");
            return result;
        }
    }

    [Serializable]
    public class NestObjectDestroyedData : MessageData {
        public int NestObjectId;

        public override string ToString() {
            return $"NestObject #{NestObjectId} destroyed.";
        }
    }

    [Serializable]
    public class PlayerActionData : MessageData {
        public string ActionType;
        public int AbilityId;
        /// <summary>
        /// May be null; ToString then reports 0 targets and lists none.
        /// </summary>
        public int[] AvailableTargetsIds;
        public bool RequiresTarget;

        public override string ToString() {
            string result = $"Action #{AbilityId} ({ActionType}). Available targets: {(AvailableTargetsIds?.Length)??0}";
            AvailableTargetsIds?.ToList().ForEach(t=> result += $"\n\t| Entity #{t}");
            return result;
        }
    }

    [Serializable]
    public class TriggerData : MessageData {
        public int TriggerSourceEntityId;
        public string TriggerType;
        public object[] Parameters;

        public override string ToString() {
            // Parameters must not be null; GenerateTriggerResult always sets it to an array.
            string result = $"[Trigger] {TriggerType} triggered by Entity #{TriggerSourceEntityId} (Parameters count:{Parameters.Length})";
            
            Parameters.ToList().ForEach(p=> result += $"\n\t| {p}");
            return result;
        }
    }

    [Serializable]
    public class NestObjectData : MessageData {
        public int Id;
        public string Name;
        
        public override string ToString() {
            string result = $"NestObject #{Id} ({Name})";
            
            Attributes.ForEach(a=> result += $"\n\t| {a.Name} : {a.Value}");
            
            return result;
        }
    }

    [Serializable]
    public class ValueChangeResultData : MessageData {
        public int ComponentId;
        public string ValueName;
        /// <summary>
        /// The new value as reported by the wrapper or attribute that changed; printed through its
        /// ToString.
        /// </summary>
        public object Value;

        public override string ToString() {
            return $"[Value Update] {ValueName} changed to {Value} on NestObject #{ComponentId}";
        }
    }
}
