/*
 * Stores named attributes whose values change through stacked modifiers and tells listeners when
 * the modifiers or the base change. DataBucket keeps a dictionary from lower-cased key to
 * Attribute, and each Attribute wraps a ModVar<object>. A ModVar holds a base value, a list of
 * ValueModifier entries and a change callback. Modifiers enter through DataBucket or ModVar, are
 * copied into the list and trigger an update that passes the current Value to every listener.
 * ValueModifier.Evaluate applies one change, such as add, percentage or clamp, to a given
 * original. A bucket converts to MessageData by joining wrapper fields found by reflection with
 * its dictionary attributes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Nest.Core.Domain.Messages;
using Nest.Core.Logging;
using Nest.Core.Util;

namespace Nest.Core.Domain.Data
{
    /// <summary>
    /// Describes one change to a named attribute: a change type plus an operand, kept both in Value
    /// and in the typed field the constructor picks. Type selects which field DefaultValue reads,
    /// so a modifier filled in by hand must set Type and the matching field together, as
    /// ModVar.AddModifier does.
    /// </summary>
    [Serializable]
    public class ValueModifier
    {
        public string AttributeName;
        public AttributeChangeType ChangeType;
        public AttributeType Type;
        public object Value;

        // Workaround for the lack of unions
        public int IntValue;
        public bool BoolValue;
        public double DoubleValue;
        public string StringValue;
        public float FloatValue;

        /// <summary>
        /// Groups modifiers: RemoveModifiersWithId drops every modifier carrying this number, from
        /// one attribute or from a whole bucket.
        /// </summary>
        public int Identifier;
        public int Priority;

        /// <summary>
        /// Builds an Int modifier with value 0 and Replace; ModVar.AddModifier then overwrites
        /// every field through its initializer.
        /// </summary>
        public ValueModifier() : this("", 0) {}

        /// <summary>
        /// Picks Type from the runtime type of value and copies the value into the matching field.
        /// Only int, float and double keep the requested change type; strings, bools and anything
        /// else, null included, are forced to Replace, and unmatched values keep Type Object. For
        /// example, ("speed", 2.5f, Multiply) gives Type Float, FloatValue 2.5 and Multiply, while
        /// ("name", "x", Add) stores Replace.
        /// </summary>
        public ValueModifier(string name, object value, AttributeChangeType changeType = AttributeChangeType.Replace, 
            int identifier = 0, int priority = 1)
        {
            AttributeName = name;
            Priority = priority;
            Value = value;
            if (value is int i)
            {
                IntValue = i;
                Type = AttributeType.Int;
            }
            else if (value is float f)
            {
                FloatValue = f;
                Type = AttributeType.Float;
            }
            else if (value is string s)
            {
                StringValue = s;
                Type = AttributeType.String;
                changeType = AttributeChangeType.Replace;
            }
            else if (value is double d)
            {
                DoubleValue = d;
                Type = AttributeType.Double;
            }
            else if (value is bool b)
            {
                BoolValue = b;
                Type = AttributeType.Bool;
                changeType = AttributeChangeType.Replace;
            }
            else
            {
                changeType = AttributeChangeType.Replace;
            }

            ChangeType = changeType;
            Identifier = identifier;
        }

        /// <summary>
        /// For Add with IntValue 5 on "hp" under identifier 3 this reads "Add 5 (hp) #3".
        /// </summary>
        public override string ToString() =>  $"{ChangeType} {DefaultValue()} ({AttributeName}) #{Identifier}";
        
        /// <summary>
        /// Reads the operand from the field that Type names, so for numbers Evaluate uses the typed
        /// field rather than Value; an Object modifier returns Value itself.
        /// </summary>
        private object DefaultValue()
        {
            switch (Type)
            {
                case AttributeType.Object:
                    return Value;
                case AttributeType.Float:
                    return FloatValue;
                case AttributeType.Int:
                    return IntValue;
                case AttributeType.Double:
                    return DoubleValue;
                case AttributeType.String:
                    return StringValue;
                case AttributeType.Bool:
                    return BoolValue;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        public Type DefaultType()
        {
            switch (Type)
            {
                case AttributeType.Object:
                    return Value.GetType();
                case AttributeType.Float:
                    return FloatValue.GetType();
                case AttributeType.Int:
                    return IntValue.GetType();
                case AttributeType.Double:
                    return DoubleValue.GetType();
                case AttributeType.String:
                    return StringValue.GetType();
                case AttributeType.Bool:
                    return BoolValue.GetType();
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
        
        /// <summary>
        /// Object is the first member, so it is the Type of any modifier whose value matched none
        /// of the typed cases.
        /// </summary>
        public enum AttributeType
        {
            Object,
            Float,
            Int,
            Double,
            String,
            Bool
        }
        
        /// <summary>
        /// Only Int, Float and Double modifiers apply anything but Replace; percentages take whole
        /// numbers, so 15 means fifteen percent.
        /// </summary>
        public enum AttributeChangeType
        {
            Replace,
            Add,
            Subtract,
            Multiply,
            AddPercentage,
            RemovePercentage,
            Divide,
            MakeLessThan,
            MakeMoreThan
        }
        
        /// <summary>
        /// A second guard on top of the constructor: a change type set directly on the public field
        /// of a non-numeric modifier still acts as Replace here.
        /// </summary>
        private AttributeChangeType DefaultChangeType()
        {
            switch (DefaultValue())
            {
                case int _:
                case float _:
                case double _:
                    return ChangeType;
                default:
                    return AttributeChangeType.Replace;
            }
        }

        /// <summary>
        /// Applies this modifier to original and returns the result. The original is first
        /// converted to the modifier's numeric type, so an Int modifier on a base of 2.7 works on 3
        /// and returns an int. Any exception, such as a string that Convert can't parse, is logged
        /// as a warning, and the original comes back unchanged.
        /// </summary>
        public object Evaluate(object original)
        {
            try
            {
                var defaultValue = DefaultValue();
                var defaultChangeType = DefaultChangeType();
                // Replace, or having nothing to modify, yields the operand itself; with a null
                // original even an Add modifier acts as a plain set.
                if (defaultChangeType == AttributeChangeType.Replace || original == null) {
                    return defaultValue;
                }
                if (defaultValue == null)
                    throw new ArgumentNullException(
                        $"[{nameof(ValueModifier)}] Given value is null on {this}. This is only supported with 'Replace' Change Type.");

                switch (Type)
                {
                    case AttributeType.String:
                        return StringValue;
                    case AttributeType.Int:
                    {
                        int a = Convert.ToInt32(original);
                        int b = IntValue;
                        switch (defaultChangeType)
                        {
                            case AttributeChangeType.Add:
                                return b + a;
                            case AttributeChangeType.Subtract:
                                return a - b;
                            case AttributeChangeType.Multiply:
                                return (b * a);
                            // Percentages are whole numbers: a=200, b=15 gives 200*115/100=230, and
                            // RemovePercentage gives 170. Only the exact result is truncated toward zero.
                            case AttributeChangeType.AddPercentage:
                                return (int) (a * (100 + b) / 100.0);
                            case AttributeChangeType.RemovePercentage:
                                return (int) (a * (100 - b) / 100.0);
                            // Division runs in double and is then truncated: a=7 and b=2 give 3.5,
                            // which returns 3.
                            case AttributeChangeType.Divide:
                                return (int) (a / (double) b);
                            // MakeLessThan caps and MakeMoreThan floors: a=120 and b=100 give 100
                            // and 120 respectively.
                            case AttributeChangeType.MakeLessThan:
                                return Math.Min(a, b);
                            case AttributeChangeType.MakeMoreThan:
                                return Math.Max(a, b);
                            default:
                                throw new InvalidOperationException($"[{nameof(ValueModifier)}] Operation {ChangeType} is not supported for type {original.GetType()}");
                        }
                    }
                    case AttributeType.Float:
                    {
                        float a = Convert.ToSingle(original);
                        float b = FloatValue;
                        switch (defaultChangeType)
                        {
                            case AttributeChangeType.Add:
                                return b + a;
                            case AttributeChangeType.Subtract:
                                return a - b;
                            case AttributeChangeType.Multiply:
                                return a * b;
                            // Here b is a share of 100 applied in float: a=10 and b=50 give 15,
                            // and RemovePercentage gives 5.
                            case AttributeChangeType.AddPercentage:
                                return a * (1 + b / 100.0f);
                            case AttributeChangeType.RemovePercentage:
                                return a * (1 - b / 100.0f);
                            case AttributeChangeType.Divide:
                                // Float division by zero gives infinity or NaN instead of
                                // throwing, so the catch below does not hand back the original.
                                return a / b;
                            case AttributeChangeType.MakeLessThan:
                                return Math.Min(a, b);
                            case AttributeChangeType.MakeMoreThan:
                                return Math.Max(a, b);
                            default:
                                throw new InvalidOperationException($"[{nameof(ValueModifier)}] Operation {defaultChangeType} is not supported for type {original.GetType()}");
                        }
                    }
                    case AttributeType.Double:
                    {
                        double a = Convert.ToDouble(original);
                        double b = DoubleValue;
                        switch (defaultChangeType)
                        {
                            case AttributeChangeType.Add:
                                return b + a;
                            case AttributeChangeType.Subtract:
                                return a - b;
                            case AttributeChangeType.Multiply:
                                return a * b;
                            case AttributeChangeType.AddPercentage:
                                // Same formula in double with no truncation: a=80 and b=25 give
                                // 100, and RemovePercentage gives 60.
                                return a * (1 + b / 100);
                            case AttributeChangeType.RemovePercentage:
                                return a * (1 - b / 100);
                            case AttributeChangeType.Divide:
                                return a / b;
                            case AttributeChangeType.MakeLessThan:
                                return Math.Min(a, b);
                            case AttributeChangeType.MakeMoreThan:
                                return Math.Max(a, b);
                            default:
                                throw new InvalidOperationException($"[{nameof(ValueModifier)}] Operation {ChangeType} is not supported for type {original.GetType()}");
                        }
                    }
                    default:
                        throw new InvalidOperationException($"[{nameof(ValueModifier)}] Only Int Float and Double can be used with a change type other than Replace");
                }
            }
            catch(Exception e)
            {
                Logger.LogWarning($"[{nameof(ValueModifier)}] Evaluate failed. Error: {e}");
                return original;
            }
        }
    }
    
    /// <summary>
    /// A named, numbered set of attributes keyed by lower-cased name; each method that takes a key
    /// lower-cases it first, so "HP" and "hp" reach the same entry.
    /// </summary>
    [Serializable]
    public class DataBucket : INestSerializable
    {
        public string Name;
        public int Id;

        /// <summary>
        /// Only a negative id draws a new one; any other id is kept.
        /// </summary>
        public DataBucket(int id = -1, string name = "")
        {
            if (id < 0)
                Id = RNG.NextId;
            else
                Id = id;
            // With no name given, id 7 gives "Nest Data Bucket #7 [Instance]".
            Name = string.IsNullOrEmpty(name) ? $"Nest Data Bucket #{Id} [Instance]" : name;

        }

        /// <summary>
        /// Public, so entries added here directly skip the lower-casing the methods apply.
        /// </summary>
        public Dictionary<string, Attribute> Attributes = new Dictionary<string, Attribute>();

        /// <summary>
        /// Adds a priority-1 modifier. A new key is first created with an empty-string base, and
        /// the modifier's AttributeName is the lower-cased key.
        /// </summary>
        public void ModifyValue(string key, object value, ValueModifier.AttributeChangeType changeType = 
            ValueModifier.AttributeChangeType.Replace, int identifier = 0)
        {
            key = key.ToLower();
            AttributeOf(key).Value.AddModifier(new ValueModifier(key, value, changeType, identifier, 1));
        }

        /// <summary>
        /// Routes by the modifier's own AttributeName; a missing attribute is created as in
        /// ModifyValue, and the stored entry is a copy.
        /// </summary>
        public void AddModifier(ValueModifier modifier)
        {
            var key = modifier.AttributeName.ToLower();
            AttributeOf(key).Value.AddModifier(modifier);
        }

        public void AddModifiers(List<ValueModifier> modifiers)
        {
            modifiers.ForEach(AddModifier);
        }

        /// <summary>
        /// Visits every attribute and logs each one; attributes without a match log again from
        /// ModVar and send no update.
        /// </summary>
        public void RemoveModifiersWithId(int identifier)
        {
            Logger.Log($"[DataBucket] Removing modifiers with ID {identifier}");
            foreach (Attribute attribute in Attributes.Values)
            {
                Logger.Log($"[DataBucket] Removing modifiers with ID {identifier} from attribute {attribute.Name}");
                attribute.Value.RemoveModifiersWithId(identifier);
            }
        }
        
        /// <summary>
        /// For a new key the base is val, or default(T) when val is null, so
        /// AddAttribute&lt;int&gt;("hp") starts at 0 with Type "System.Int32". An existing key is
        /// not replaced: its value is set through UpdateValue, and the same Attribute is returned.
        /// </summary>
        public Attribute AddAttribute<T>(string key, object val = null)
        {
            key = key.ToLower();
            if (Attributes.ContainsKey(key)) return UpdateValue(key, val);
            var attribute = new Attribute
            {
                Type = typeof(T).ToString(),
                Value = new ModVar<object>(val ?? default(T), key)
            };

            Attributes.Add(key, attribute);

            return attribute;
        }

        /// <summary>
        /// Unlike the generic overload, this returns an existing key untouched, and Type records
        /// the runtime type of val, or "Unknown (NULL)".
        /// </summary>
        private Attribute AddAttribute(string key, object val)
        {
            key = key.ToLower();
            if (Attributes.ContainsKey(key))
                return Attributes[key];
            var attribute = new Attribute
            {
                Type = val?.GetType().ToString() ?? "Unknown (NULL)",
                Value = new ModVar<object>(val, key)
            };

            Attributes.Add(key, attribute);
            
            return attribute;
        }
        /// <summary>
        /// Drops the whole entry, with its modifiers and listeners; a later AttributeOf or ValueOf
        /// starts a fresh one that has no listeners.
        /// </summary>
        public void ClearValue(string key)
        {
            key = key.ToLower();
            if(!Attributes.ContainsKey(key)) return;
            Attributes.Remove(key);
        }

        public T ValueOf<T>(string key)
        {
            key = key.ToLower();
            // A missing key is added first with base default(T), so this lookup does not fail for
            // want of an entry.
            if (!Attributes.ContainsKey(key))
                return (T) AddAttribute<T>(key).Value.Value;
            return (T) Attributes[key].Value;
        }

        /// <summary>
        /// Unlike ValueOf, this throws KeyNotFoundException for a missing key instead of adding it.
        /// </summary>
        public T GetValue<T>(string key)
        {
            return (T) Attributes[key.ToLower()].Value;
        }

        public bool HasAttribute(string key)
        {
            return Attributes.ContainsKey(key.ToLower());
        }
        /// <summary>
        /// Always returns an entry: a missing key is added with an empty-string base, so its Type
        /// reads System.String whatever is stored later.
        /// </summary>
        public Attribute AttributeOf(string key)
        {
            key = key.ToLower();
            if (!HasAttribute(key))
            {
                AddAttribute(key, "");
            }
            return Attributes[key];
        }

        /// <summary>
        /// Sets the ModVar's Value on an existing entry and leaves its Type string as it was; a new
        /// key goes through the private AddAttribute instead.
        /// </summary>
        public virtual Attribute UpdateValue(string key, object value)
        {
            key = key.ToLower();
            if (!Attributes.ContainsKey(key))
                return AddAttribute(key, value);
            Attributes[key].Value.Value = value;
            return Attributes[key];
        }

        /// <summary>
        /// Creates the key with default(T) if needed, then subscribes a wrapper that casts each
        /// value to T, so a value of another type throws inside the update. Because the wrapper is
        /// a new lambda, the listener can't be removed by passing it back. TriggerUpdate then sends
        /// the current value at once, to this listener and to every other listener of the key.
        /// </summary>
        public void Listen<T>(string key, Action<T> listener)
        {
            key = key.ToLower();
            if (!HasAttribute(key))
            {
                AddAttribute<T>(key);
            }
            Attributes[key].Value.OnValueChange += o => listener?.Invoke((T) o);
            Attributes[key].Value.TriggerUpdate();
        }

        /// <summary>
        /// Attributes found by field reflection come first, then the dictionary's. Union compares
        /// Attribute objects by reference, because Attribute keeps default equality, so only the
        /// same instance appearing twice is dropped.
        /// </summary>
        public static implicit operator MessageData(DataBucket db)
        {
            return new DataBucketData
            {
                Name = db.Name,
                Id = db.Id,
                Attributes = Attribute.ConstructAttributes(db).Union(db.Attributes.Values).ToList()
            };
        }

        /// <summary>
        /// Satisfies INestSerializable through the implicit conversion above.
        /// </summary>
        public MessageData MessageData => this;
    }
    
    
    /// <summary>
    /// Pairs a ModVar with a type name set when the entry is created; later value updates leave
    /// Type unchanged.
    /// </summary>
    [Serializable]
    public class Attribute
    {
        public ModVar<object> Value;

        public string Type;

        /// <summary>
        /// The ModVar's lower-cased name, which for bucket entries is the dictionary key.
        /// </summary>
        public string Name => Value.Name;

        /// <summary>
        /// Scans every instance field, public or not, and keeps those holding an
        /// IEventValueWrapper. A null wrapper value gets the type "Unknown (NULL)", as in AddAttribute.
        /// </summary>
        public static List<Attribute> ConstructAttributes(object o)
        {
            // Each wrapper's current Value becomes the base of a fresh ModVar, so the result is a
            // snapshot with none of the source's modifiers or listeners.
            return o.GetType().GetFields(System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public)
                .Select(f => f.GetValue(o))
                .OfType<IEventValueWrapper>()
                .Select(wrapper =>
                {
                    var obj = wrapper.Value;
                    return new Attribute
                    {
                        Value = new ModVar<object>(obj, wrapper.Name),
                        Type = obj?.GetType().ToString() ?? "Unknown (NULL)"
                    };
                }).ToList();
        }
    }
    
    [Serializable]
    public partial class ModVar<T> : IEquatable<T>, IEquatable<ModVar<T>>, IEventValueWrapper, IComparable, 
        IComparable<ModVar<T>>, IComparable<T>, System.Runtime.Serialization.ISerializable
    {
        /// <summary>
        /// Lower-cased by the regular constructor and read back as stored on deserialization.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Appends to OnValueChange; the public setter on OnValueChange can also replace every
        /// listener at once.
        /// </summary>
        public void AddListener(Action<object> listener) => OnValueChange += listener;

        /// <summary>
        /// Boxes Value for IEventValueWrapper, which Attribute.ConstructAttributes reads through
        /// reflection.
        /// </summary>
        object IEventValueWrapper.Value => Value;

        public Action<object> OnValueChange { get; set; }
        /// <summary>
        /// The base that modifiers act on. Only the constructors, SetOriginalValue and ResetTo
        /// change it, and the latter two notify listeners.
        /// </summary>
        public T OriginalValue { get; private set; }
        
        /// <summary>
        /// Set only by MakeUnsigned; Value then reads a negative number as zero.
        /// </summary>
        private bool unsigned;
        /// <summary>
        /// Public, so adding or removing entries here directly sends no update; AddModifier and the
        /// remove methods do notify.
        /// </summary>
        public List<ValueModifier> Modifiers = new List<ValueModifier>();

        /// <summary>
        /// Restores the base value from the "Value" entry, which GetObjectData writes from
        /// OriginalValue, and the modifiers beside it.
        /// </summary>
        public ModVar(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            // GetObjectData writes neither the unsigned flag nor listeners, so a restored ModVar
            // is signed and has no listeners.
            OriginalValue = (T) info.GetValue("Value", typeof(object));
            Modifiers = (List<ValueModifier>) info.GetValue("Modifiers", typeof(List<ValueModifier>));
            Name = info.GetString("Name");
        }

        public ModVar(T originalValue, string name = "")
        {
            if (originalValue == null)
            {
                originalValue = default(T);
            }

            OriginalValue = originalValue;
            // A null name becomes empty and any other is lower-cased, matching the bucket's keys.
            Name = name?.ToLower() ?? "";
        }

        public void MakeUnsigned()
        {
            unsigned = true;
        }

        /// <summary>
        /// When no modifier carries the identifier, this only logs and sends no update; otherwise
        /// every match is removed and listeners hear once.
        /// </summary>
        public void RemoveModifiersWithId(int identifier)
        {
            if (Modifiers.All(m => m.Identifier != identifier))
            {
                Logger.Log(
                    $"[ModVar] ModVar {Name} (Original {OriginalValue}, Value {Value}) has no modifiers from {identifier}");
                return;
            }

            Modifiers.RemoveAll(m => m.Identifier == identifier);
            TriggerUpdate();
        }

        /// <summary>
        /// Clears and notifies even when the list was already empty.
        /// </summary>
        public void RemoveAllModifiers()
        {
            Modifiers.Clear();
            TriggerUpdate();
        }

        /// <summary>
        /// Stores a field-by-field copy, so later changes to the caller's modifier don't alter this
        /// list, though a reference-type Value is shared.
        /// </summary>
        public void AddModifier(ValueModifier modifier)
        {
            Modifiers.Add(new ValueModifier {
                AttributeName = modifier.AttributeName,
                BoolValue = modifier.BoolValue,
                DoubleValue = modifier.DoubleValue,
                ChangeType = modifier.ChangeType,
                FloatValue = modifier.FloatValue,
                IntValue = modifier.IntValue,
                StringValue = modifier.StringValue,
                Type = modifier.Type,
                Value = modifier.Value,
                Identifier = modifier.Identifier,
                Priority = modifier.Priority
            });
            TriggerUpdate();
        }
        /// <summary>
        /// Builds the modifier with this ModVar's name and priority 1; the ValueModifier
        /// constructor forces strings and bools to Replace.
        /// </summary>
        public void Modify(object value, ValueModifier.AttributeChangeType changeType = ValueModifier.AttributeChangeType.Replace, int identifier = 0)
        {
            AddModifier(new ValueModifier(this.Name, value, changeType, identifier));
        }

        /// <summary>
        /// Sends the current Value, not OriginalValue, to every subscriber, and does nothing when
        /// none are attached.
        /// </summary>
        public void TriggerUpdate()
        {
            OnValueChange?.Invoke(Value);
        }

        /// <summary>
        /// Replaces the base but keeps every modifier, unlike ResetTo.
        /// </summary>
        public void SetOriginalValue(T originalValue)
        {
            OriginalValue = originalValue;
            TriggerUpdate();
        }

        /// <summary>
        /// Same effect as RemoveAllModifiers; OriginalValue stays.
        /// </summary>
        public void Reset()
        {
            Modifiers.Clear();
            TriggerUpdate();
        }

        public void ResetTo(T value)
        {
            OriginalValue = value;
            Modifiers.Clear();
            TriggerUpdate();
        }

        public override string ToString() => Value?.ToString() ?? "NULL";

        public static bool operator ==(ModVar<T> value1, ModVar<T> value2) => value1?.Equals(value2) ?? false;

        public static bool operator !=(ModVar<T> value1, ModVar<T> value2) => !(value1 == value2);
        public static bool operator ==(ModVar<T> value1, T value2) => value1?.Equals(value2) ?? false;

        public static bool operator !=(ModVar<T> value1, T value2) => !(value1 == value2);

        /// <summary>
        /// Two null values are equal; otherwise the names and values must match.
        /// </summary>
        public bool Equals(ModVar<T> other)
        {
            if (ReferenceEquals(other, null)) return false;
            if (Value == null) return other.Value == null;

            // Compares current Values only; OriginalValue and Modifiers play no part.
            return other.Name == Name && Value.Equals(other.Value);
        }

        public override int GetHashCode()
        {
            // Hashes Value alone, which agrees with Equals because equal ModVars share a Value;
            // the hash moves whenever Value does, so a ModVar makes a poor dictionary key while it
            // changes.
            return EqualityComparer<T>.Default.GetHashCode(Value);
        }

        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand,
            SerializationFormatter = true)]
        public void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            // Writes the base, not the modified Value, so a round trip keeps the base and the
            // modifiers apart.
            info.AddValue("Value", OriginalValue);
            info.AddValue("Name", Name);
            info.AddValue("Modifiers", Modifiers);
        }

        public int CompareTo(object obj)
        {
            // Anything that isn't a ModVar<T>, null included, ranks as equal.
            return obj is ModVar<T> modvar ? CompareTo(modvar) : 0;
        }

        public int CompareTo(ModVar<T> other)
        {
            return CompareTo(other.Value);
        }

        /// <summary>
        /// Compares Value against other. Values that can't be compared count as equal.
        /// </summary>
        public int CompareTo(T other)
        {
            if (Value is IComparable comparable)
            {
                return comparable.CompareTo(other);
            }
            
            if (Value is IComparable<T> comparableT)
            {
                return comparableT.CompareTo(other);
            }

            return 0;
        }

        /// <summary>
        /// Yields the current Value; v must not be null.
        /// </summary>
        public static implicit operator T(ModVar<T> v)
        {
            return v.Value;
        }
    }
}
