/*
 * Keeps a serializable list of named attributes, each wrapping its value in a ModVar, and lets
 * callers read, set, remove and observe them by key. Keys are lower-cased on entry and matched
 * against each attribute's Name, so "Score" and "score" reach the same attribute. Reading with
 * ValueOf or subscribing with Listen creates a missing attribute holding the default of the
 * requested type. UpdateValue creates a missing attribute typed from the value it is given.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Nest.Core.Domain.Data;
using Attribute = Nest.Core.Domain.Data.Attribute;

namespace Nest.Core.Domain
{
    [Serializable]
    public class MessageData
    {
        public List<Attribute> Attributes = new List<Attribute>();

        #region AttributeHandling

        /// <summary>
        /// An existing key returns the stored attribute and ignores val. A new attribute records
        /// typeof(T) as its type and holds val or default(T), so AddAttribute&lt;int&gt;("hp")
        /// stores 0.
        /// </summary>
        private Attribute AddAttribute<T>(string key, object val = null)
        {
            key = key.ToLower();
            if (HasAttribute(key)) return Attr(key);
            var attr = new Attribute()
            {
                Type = typeof(T).ToString(),
                Value = new ModVar<object>(val ?? default(T), key)
            };
            Attributes.Add(attr);
            return attr;
        }

        /// <summary>
        /// The type label comes from the runtime value, so a null value gets the "Unknown (NULL)"
        /// label instead of a type name.
        /// </summary>
        private Attribute AddAttribute(string key, object val)
        {
            key = key.ToLower();
            if (HasAttribute(key)) return Attr(key);
            var attr = new Attribute()
            {
                Type = val?.GetType().ToString() ?? "Unknown (NULL)",
                Value = new ModVar<object>(val, key)
            };
            Attributes.Add(attr);
            return attr;
        }

        public void ClearValue(string key)
        {
            key = key.ToLower();
            if (!HasAttribute(key)) return;
            // RemoveAll drops every attribute with that name, not only the first.
            Attributes.RemoveAll(a => a.Name == key);
        }

        /// <summary>
        /// A missing key is created and left in the list, so ValueOf&lt;int&gt;("hp") on an empty
        /// bucket returns 0 and adds "hp". The unboxing cast throws InvalidCastException if the
        /// stored value is not exactly T, for example a stored int read as long.
        /// </summary>
        public T ValueOf<T>(string key)
        {
            key = key.ToLower();
            if (!HasAttribute(key))
                return (T) AddAttribute<T>(key).Value.Value;
            return (T) Attr(key).Value.Value;
        }
        /// <summary>
        /// Unlike ValueOf, this never creates an attribute: First throws InvalidOperationException
        /// when the key is missing.
        /// </summary>
        public T GetValue<T>(string key)
        {
            return (T)Attr(key.ToLower()).Value.Value;
        }

        public bool HasAttribute(string key)
        {
            return Attributes.Any(a => a.Name == key.ToLower());
        }

        private Attribute Attr(string key)
        {
            return Attributes.First(a => a.Name == key.ToLower());
        }

        public Attribute AttributeOf(string key)
        {
            key = key.ToLower();
            if (!HasAttribute(key))
                throw new InvalidOperationException("Data bucket does not contain a " + key + " attribute.");
            return Attr(key);
        }

        /// <summary>
        /// Overridable so subclasses can act on newly created attributes. A new key goes to the
        /// untyped AddAttribute. An existing key is changed in place through its ModVar.
        /// </summary>
        public virtual Attribute UpdateValue(string key, object value)
        {
            key = key.ToLower();
            if (!HasAttribute(key))
            {
                return AddAttribute(key, value);
            }

            var attr = Attr(key);
            attr.Value.Value = value;
            return attr;
        }

        /// <summary>
        /// Adds a listener to the ModVar of the attribute with the given key.
        /// When it does not exist yet, an attribute with the key will be created,
        /// type will be determined from <see cref="T"/>.
        /// </summary>
        public void Listen<T>(string key, Action<T> listener)
        {
            key = key.ToLower();
            if (!HasAttribute(key))
            {
                AddAttribute<T>(key);
            }
            // Every call adds another handler that casts the value to T, and this class never
            // removes it. The cast throws if the stored value is not a T.
            var val = Attr(key).Value;
            val.OnValueChange += (o) =>
            {
                listener?.Invoke((T) o);
            };
            // Runs after the handler is attached, so any change notification it raises also
            // reaches this new listener.
            Attr(key).Value.TriggerUpdate();
        }
        #endregion
    }
}
